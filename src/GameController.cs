using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

	private GhostManager ghostManager;
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown ("space")) {
			// Space reloads the active scene, resetting all ghosts, bullets and calibration.
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
		if (Input.GetKeyDown ("escape")) { 
			// Escape quits; this has no effect in the editor.
			Application.Quit();
		}
	}
}
