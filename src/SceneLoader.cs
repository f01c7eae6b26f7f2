using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the scene named in the "LoadScene" pref, which GameMode sets before loading this scene.
/// </summary>
public class SceneLoader : MonoBehaviour {

	void Start () {
		SceneManager.LoadScene (PlayerPrefs.GetString ("LoadScene"));
	}
}
