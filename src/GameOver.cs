/*
 * Final screen after the last level: one button opens an external games page in the browser, and
 * the other returns to TitleScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOver : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		GameObject.Find("ActionButton").GetComponent<Button>().onClick.AddListener(() => { LoadWebsite("https://games.example/moregames"); });
		GameObject.Find("MainMenu").GetComponent<Button>().onClick.AddListener(() => { SceneManager.LoadScene("TitleScreen"); });
		
	}
	
	void LoadWebsite(string URL) {
		Application.OpenURL(URL);
	}

}
