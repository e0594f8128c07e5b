// Stand-in for the Unity engine, which is not rebuilt: the objects and components that the game's
// scripts call. What a player would see is printed as plain lines instead of rendered.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {
		public string name;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject clone = Clone((GameObject) original);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			Console.WriteLine("Instantiate " + clone.name + " at " + position);
			return clone;
		}

		static GameObject Clone(GameObject original) {
			// Any tag string is accepted here, while Unity throws for a tag that is not defined in
			// the project.
			GameObject clone = new GameObject(original.name) { tag = original.tag };
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localRotation = original.transform.localRotation;
			clone.components.AddRange(original.components.Select(c => c.CopyTo(clone)));
			foreach (Transform child in original.transform.children) {
				Clone(child.gameObject).transform.SetParent(clone.transform);
			}
			return clone;
		}

		/// <summary>Removes a game object after t seconds of game time, at the end of that frame.</summary>
		public static void Destroy(Object obj, float t = 0) {
			GameObject gameObject = (GameObject) obj;
			gameObject.destroyAt = Math.Min(gameObject.destroyAt, Time.time + t);
		}
	}

	/// <summary>A new game object joins the live scene, as in the engine.</summary>
	public class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal float destroyAt = float.PositiveInfinity;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		internal Component CopyTo(GameObject owner) {
			Component copy = (Component) MemberwiseClone();
			copy.gameObject = owner;
			MonoBehaviour behaviour = copy as MonoBehaviour;
			if (behaviour != null) behaviour.started = false;
			return copy;
		}
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public Transform GetChild(int index) {
			return children[index];
		}

		/// <summary>
		/// Keeps localPosition, so the world position moves with the new parent, whereas Unity's
		/// SetParent keeps the world position. The old parent's children list is not updated, and a
		/// null parent throws here where Unity unparents.
		/// </summary>
		public void SetParent(Transform newParent) {
			parent = newParent;
			newParent.children.Add(this);
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public static void print(object message) {
			Console.WriteLine(message);
		}
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;

		public void SetColor(string property, Color value) {
			if (!value.Equals(color)) Console.WriteLine("SetColor " + property + " " + value);
			color = value;
		}
	}

	public class Shader : Object {
		/// <summary>
		/// Gives a new shader for any name, where Unity returns null for one it cannot find.
		/// </summary>
		public static Shader Find(string name) {
			return new Shader { name = name };
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {
		public void PlayOneShot(AudioClip clip, float volume) {
			Console.WriteLine("Sound " + clip.name + " volume " + volume);
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	/// <summary>A sphere of the given radius around its object's position.</summary>
	public class Collider : Component {
		public float radius = 0.5f;
	}
}
