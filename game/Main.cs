using System;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the game's scene in code, as the engine's scene file would, and runs the
/// frame loop at about 60 frames a second until Escape. Typed lines press keys: r, space, escape.
/// </summary>
public static class Game {

	public static void Begin() {
		Engine.scenes["Game"] = Build;
		Engine.Load("Game");
	}

	static void Build() {
		GameObject cube = new GameObject("Cube");
		Child(cube, "Button", new Vector3(0, 0.5f, 0)).AddComponent<Renderer>();
		Transform bulletSpawn = Child(cube, "BulletSpawn", new Vector3(0, -1, 0)).transform;
		cube.AddComponent<AudioSource>();
		CubeController controller = cube.AddComponent<CubeController>();
		controller.bulletSpawn = bulletSpawn;
		controller.bulletPrefab = Bullet("Blue");
		controller.redBulletPrefab = Bullet("Red");
		controller.greenBulletPrefab = Bullet("Green");
		controller.yellowBulletPrefab = Bullet("Yellow");
		controller.blueSound = new AudioClip { name = "blueSound" };
		controller.redSound = new AudioClip { name = "redSound" };
		controller.greenSound = new AudioClip { name = "greenSound" };
		controller.yellowSound = new AudioClip { name = "yellowSound" };

		// Ghosts cross below the cube, where its bullets go when it is held upright.
		Spawner("Blue", -10, 2, false, 3);
		Spawner("Red", 10, -2, true, 4);

		new GameObject("GameController").AddComponent<GameController>();
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>A prefab is kept out of the live scene; Instantiate copies it in.</summary>
	static GameObject Prefab(string name, float radius) {
		GameObject prefab = new GameObject(name);
		Engine.objects.Remove(prefab);
		prefab.AddComponent<Collider>().radius = radius;
		return prefab;
	}

	static GameObject Bullet(string colour) {
		GameObject bullet = Prefab(colour + "Bullet", 0.25f);
		bullet.tag = colour;
		bullet.AddComponent<Rigidbody>();
		return bullet;
	}

	static void Spawner(string colour, float x, float direction, bool wave, float spawnDelay) {
		GameObject ghost = Prefab(colour + "Ghost", 1);
		EnemyBehaviour enemy = ghost.AddComponent<EnemyBehaviour>();
		enemy.health = 1;
		enemy.bulletType = colour;
		enemy.waveMovement = wave;
		enemy.movementHeight = 1.2f;
		enemy.movementFrequency = 1;

		GhostManager manager = new GameObject(colour + "GhostManager").AddComponent<GhostManager>();
		manager.transform.position = new Vector3(x, -5, 0);
		manager.ghostSpawn = manager.transform;
		manager.ghostPrefab = ghost;
		manager.direction = direction;
		manager.spawnDelay = spawnDelay;
	}

	static void Main() {
		Thread keys = new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) Input.Press(line.Trim());
		});
		keys.IsBackground = true;
		keys.Start();

		Begin();
		string shown = null;
		float shownAt = float.NegativeInfinity;
		while (Engine.running) {
			Engine.Frame(1 / 60f);
			string rotation = Engine.objects.Find(o => o.name == "Cube").transform.rotation.ToString();
			if (rotation != shown && Time.time - shownAt >= 1) {
				Console.WriteLine("Cube rotation " + rotation);
				shown = rotation;
				shownAt = Time.time;
			}
			Thread.Sleep(16);
		}
	}
}
