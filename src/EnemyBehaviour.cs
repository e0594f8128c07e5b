using UnityEngine;

public class EnemyBehaviour : MonoBehaviour {

	public int health;
	public string bulletType;
	public float movementHeight;
	public float movementLength;
	public float movementFrequency;
	public float direction;
	public bool waveMovement;

	private Vector3 pos;
	public GameObject explosion;

	// Use this for initialization
	void Start () {
		pos = new Vector3(0,0,0);
	}
	
	// Update is called once per frame
	void Update () {
		// Starts from the current position each frame; the wave offset is scaled by deltaTime, so
		// the path is the same at any frame rate.
		pos = transform.position;

		if (waveMovement) {
			pos.x += direction * Time.deltaTime;
			// Vertical offset depends on x, not time, so faster direction values make the ghost
			// bob faster.
			pos.y += movementHeight * Mathf.Sin(pos.x * movementFrequency) * Time.deltaTime;
			transform.position = pos;			
		} else {
			pos.x += direction * Time.deltaTime;
			transform.position = pos;
		}
	}

	private void OnTriggerEnter(Collider other) {
		// Only a bullet whose tag equals bulletType kills the ghost.
		if (other.gameObject.tag == bulletType) {
			print("Collision of correct type");
			Destroy(gameObject);
		}
		
		// Any object entering the trigger is destroyed, wrong-coloured bullets included.
		Destroy(other.gameObject);
	}			        
}
