/*
 * Spawns a ghost at ghostSpawn each time more than spawnDelay seconds pass, hands it this
 * direction, and destroys it after twenty seconds.
 */
using UnityEngine;

public class GhostManager : MonoBehaviour {
	public GameObject ghostPrefab;
	public Transform ghostSpawn;
	public float direction;

	public float spawnDelay;
	private float elapsedTime;

	// Use this for initialization
	void Start () {
		elapsedTime = 0;		
	}
	
	// Update is called once per frame
	void Update () {
		elapsedTime += Time.deltaTime;
		if (elapsedTime > spawnDelay) {
			Spawn();
			// Resetting to zero drops any leftover time, so at most one ghost spawns per frame.
			elapsedTime = 0;
		}
	}

	void Spawn() {						
		GameObject ghost = (GameObject) Instantiate (ghostPrefab, ghostSpawn.position, ghostSpawn.rotation);
		ghost.GetComponent<EnemyBehaviour>().direction = direction;

		Destroy(ghost, 20.0f);
	}
}
