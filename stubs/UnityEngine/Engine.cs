// Stand-in for the Unity engine, which is not rebuilt: time, keys, scenes, quitting and the frame
// loop that calls the scripts' messages, moves rigidbodies and reports triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public static class Time {
		public static float time;
		public static float deltaTime;
	}

	public enum KeyCode { R }

	public static class Input {
		static readonly HashSet<string> pressed = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();

		/// <summary>Presses a key by name ("r", "space", "escape") for the next frame.</summary>
		public static void Press(string key) {
			lock (pressed) pressed.Add(key.ToLowerInvariant());
		}

		internal static void NextFrame() {
			lock (pressed) {
				down.Clear();
				down.UnionWith(pressed);
				pressed.Clear();
			}
		}

		public static bool GetKeyDown(string name) {
			return down.Contains(name);
		}

		public static bool GetKeyDown(KeyCode key) {
			return GetKeyDown(key.ToString().ToLowerInvariant());
		}
	}

	public static class Application {
		public static void Quit() {
			foreach (MonoBehaviour behaviour in Engine.Behaviours()) Engine.Send(behaviour, "OnApplicationQuit");
			Engine.running = false;
		}
	}

	/// <summary>The live scene and the frame loop.</summary>
	public static class Engine {
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static string activeScene;
		internal static string sceneToLoad;
		public static bool running;
		static HashSet<Tuple<GameObject, GameObject>> touching = new HashSet<Tuple<GameObject, GameObject>>();

		/// <summary>Removes every object and builds the named scene again.</summary>
		public static void Load(string scene) {
			objects.Clear();
			touching.Clear();
			activeScene = scene;
			sceneToLoad = null;
			running = true;
			scenes[scene]();
		}

		internal static List<MonoBehaviour> Behaviours() {
			return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		}

		/// <summary>Calls a message by name, private or not, as the engine does.</summary>
		internal static void Send(MonoBehaviour behaviour, string message, params object[] args) {
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) method.Invoke(behaviour, args);
		}

		public static void Frame(float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Input.NextFrame();
			// Only Start and Update are sent in the frame loop; unlike Unity, this stub never
			// calls Awake, OnEnable, FixedUpdate or LateUpdate.
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (!behaviour.started) {
					behaviour.started = true;
					Send(behaviour, "Start");
				}
				Send(behaviour, "Update");
			}
			foreach (GameObject gameObject in objects) {
				Rigidbody body = gameObject.GetComponent<Rigidbody>();
				if (body != null) gameObject.transform.position += body.velocity * deltaTime;
			}
			Trigger();
			foreach (GameObject gameObject in objects.ToArray()) {
				if (gameObject.destroyAt <= Time.time) Remove(gameObject);
			}
			if (sceneToLoad != null) Load(sceneToLoad);
		}

		/// <summary>Sends OnTriggerEnter once per meeting of a moving collider with another collider.</summary>
		static void Trigger() {
			var now = new HashSet<Tuple<GameObject, GameObject>>();
			GameObject[] all = objects.ToArray();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i].GetComponent<Collider>(), b = all[j].GetComponent<Collider>();
					// Any overlapping pair where either side has a rigidbody fires OnTriggerEnter
					// here, unlike Unity, which also needs one of the two colliders to be marked
					// as a trigger.
					if (a == null || b == null || a.GetComponent<Rigidbody>() == null && b.GetComponent<Rigidbody>() == null) continue;
					float reach = a.radius + b.radius;
					if (Vector3.SqrMagnitude(a.transform.position - b.transform.position) >= reach * reach) continue;
					var pair = Tuple.Create(all[i], all[j]);
					now.Add(pair);
					if (touching.Contains(pair)) continue;
					foreach (MonoBehaviour behaviour in all[i].components.OfType<MonoBehaviour>()) Send(behaviour, "OnTriggerEnter", b);
					foreach (MonoBehaviour behaviour in all[j].components.OfType<MonoBehaviour>()) Send(behaviour, "OnTriggerEnter", a);
				}
			}
			touching = now;
		}

		static void Remove(GameObject gameObject) {
			// Removal sends no OnDestroy, unlike Unity, which calls it on each behaviour of a
			// destroyed object.
			if (!objects.Remove(gameObject)) return;
			Console.WriteLine("Destroy " + gameObject.name + " at " + gameObject.transform.position);
			foreach (Transform child in gameObject.transform.children) Remove(child.gameObject);
		}
	}
}

namespace UnityEngine.SceneManagement {

	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		/// <summary>Loads the scene at the end of this frame.</summary>
		public static void LoadScene(string name) {
			Engine.sceneToLoad = name;
		}

		public static Scene GetActiveScene() {
			return new Scene { name = Engine.activeScene };
		}
	}
}
