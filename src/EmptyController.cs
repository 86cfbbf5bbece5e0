using UnityEngine;

public class EmptyController : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Loads the main menu right away, so this scene only passes control on and has no
		// behaviour of its own.
		Application.LoadLevel("MainMenu");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
