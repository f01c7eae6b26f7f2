using UnityEngine;

public class HandPointerTutorial : MonoBehaviour {

	private GameMode game;

	// Use this for initialization
	void Start () {
		game = Camera.main.GetComponent<GameMode> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Once disabled, Update stops running, so the hint never comes back in this scene.
		if (game.GameStatus > 1) {
			gameObject.SetActive(false);
		}
	}
}
