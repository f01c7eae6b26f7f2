using UnityEngine;

public class HandPinchTutorial : MonoBehaviour {

	private GameMode game;
	private CameraMove cam;

	public GameObject aniholder;
	
	// Use this for initialization
	void Start () {
		game = Camera.main.GetComponent<GameMode> ();
		cam = Camera.main.GetComponent<CameraMove> ();
	}

	void Update() {
		
		// Hides the pinch hint once aiming starts or the camera is more than one unit wider than
		// cm.orthoSize; shows it again at status 1 when zoomed in.
		if (game.GameStatus > 1 || cam.orthoSize+1 < Camera.main.orthographicSize) {			
			aniholder.SetActive(false);
		} else if (game.GameStatus == 1) {
			aniholder.SetActive(true);
		}
	}
	
}
