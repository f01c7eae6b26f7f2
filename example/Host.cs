// The example host: does Unity's part for this project. It builds each scene's objects in code, steps the
// stand-in engine's frames and passes typed input on, one command a line on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;

public static class Host {

	const string usage = "commands: level N [shootout] | press X Y | drag X Y | release | pinch D | wait S | hit A B | enter A B | click NAME | pref KEY N | show";
	static bool shootout;

	/// <summary>
	/// The static constructor runs before Main or the first Command call, so Build is subscribed to
	/// sceneLoaded before any scene loads; after that, every load gets its objects from Build.
	/// </summary>
	static Host () {
		SceneManager.sceneLoaded += (scene, mode) => Build (scene.name);
	}

	static void Main () {
		Console.WriteLine (usage);
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Command (line);
		}
	}

	/// <summary>
	/// Splits the line on spaces and dispatches on the first word. Commands that only set input or
	/// start a load break out of the switch and get two frames at the end. Commands that only read
	/// or write state (wait, pref, show), and every failure, return before those frames.
	/// </summary>
	public static void Command (string line) {
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (w.Length > 0 ? w[0] : "") {
			case "level":
				int level = int.Parse (w[1]);
				// Read by BuildLevel during the load that this same command's closing frames
				// finish, so it must be set before LoadScene.
				shootout = w.Length > 2 && w[2] == "shootout";
				// Stored before the load, which only takes effect at the end of the next frame.
				PlayerPrefs.SetInt ("CurrentLevel", level);
				SceneManager.LoadScene ("Level" + level);
				break;
			case "press":
			case "drag":
				// Press and drag both set the pointer and hold the button. The stub tells them
				// apart through the previous frame's button state, so a press after a release
				// counts as a button-down once. Example: "press 320 280" with camera size 6 gives
				// 12 / 960 = 0.0125 units a pixel. That maps to (0, (280 - 480) * 0.0125) = (0,
				// -2.5), the spawn.
				Input.mousePosition = new Vector3 (Number (w[1]), Number (w[2]));
				Input.mouse = true;
				break;
			case "release":
				Input.mouse = false;
				break;
			case "pinch":
				// Two fingers at the screen's edges move D pixels further apart for one frame.
				float d = Number (w[1]) / 2f;
				// Example: "pinch 200" gives d = 100. The touches sit at x -100 and 740 and moved
				// 100 outward, so they were 640 apart before and are 840 apart now. CameraMove
				// then adds (640 - 840) * 0.01 = -2 to the size.
				Input.touches = new[] {
					new Touch { position = new Vector2 (-d, Screen.height / 2f), deltaPosition = new Vector2 (-d, 0f) },
					new Touch { position = new Vector2 (Screen.width + d, Screen.height / 2f), deltaPosition = new Vector2 (d, 0f) } };
				// Only this one frame sees the touches; they are cleared before the two closing
				// frames run.
				Frames (1);
				Input.touches = new Touch[0];
				break;
			case "wait":
				// Seconds become whole frames of 0.02 s each: "wait 0.5" runs 25 frames. These are
				// unscaled frames, so with timeScale 0 only Update runs.
				Frames ((int)Math.Round (Number (w[1]) / Engine.step));
				return;
			case "hit":
			case "enter":
				// Named prints the missing name, and the command then ends without running frames.
				GameObject a = Named (w[1]), b = Named (w[2]);
				if (a == null || b == null) {
					return;
				}
				if (w[0] == "enter") {
					// Each side gets the other's Collider2D; an object without one passes null.
					a.SendMessage ("OnTriggerEnter2D", b.GetComponent<Collider2D> ());
					b.SendMessage ("OnTriggerEnter2D", a.GetComponent<Collider2D> ());
				} else {
					// Enter and exit go out back to back, both ways, within this one call, so a
					// hit never stays in contact across frames.
					foreach (string message in new[] { "OnCollisionEnter2D", "OnCollisionExit2D" }) {
						a.SendMessage (message, new Collision2D { gameObject = b });
						b.SendMessage (message, new Collision2D { gameObject = a });
					}
				}
				break;
			case "click":
				// The stub's Find only sees active objects, so a button under an inactive parent
				// is reported as missing.
				Button button = GameObject.Find (w[1])?.GetComponent<Button> ();
				if (button == null) {
					Console.WriteLine ("no button " + w[1]);
					return;
				}
				button.onClick.Invoke ();
				break;
			case "pref":
				PlayerPrefs.SetInt (w[1], int.Parse (w[2]));
				return;
			case "show":
				Show ();
				return;
			default:
				Console.WriteLine (usage);
				return;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
			Console.WriteLine (usage);
			return;
		}
		// Two frames let a press register as a button-down in the first and as held in the second.
		// They also complete any load started above, since Frames runs the new scene's extra
		// frame.
		Frames (2);
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same in every locale.
	/// </summary>
	static float Number (string text) => float.Parse (text, CultureInfo.InvariantCulture);

	static GameObject Named (string name) {
		GameObject go = GameObject.Find (name);
		if (go == null) {
			Console.WriteLine ("no object " + name);
		}
		return go;
	}

	// After a scene load one more frame, so that the new scene's scripts start.
	static void Frames (int count) {
		for (int i = 0; i < count; i++) {
			while (Engine.Frame ()) {
			}
		}
	}

	/// <summary>
	/// Prints the scene and camera state, then one line per active object with only the parts it
	/// has. It then prints each drawn line and the prefs, which come out sorted by key because the
	/// store is a SortedDictionary.
	/// </summary>
	static void Show () {
		Camera cam = Camera.main;
		GameMode game = cam?.GetComponent<GameMode> ();
		Console.WriteLine ("scene " + SceneManager.GetActiveScene ().name + (game != null ? "  GameStatus " + game.GameStatus : "")
			+ "  timeScale " + Time.timeScale + (cam != null ? "  camera size " + cam.orthographicSize.ToString ("F2", CultureInfo.InvariantCulture) : ""));
		foreach (GameObject o in Engine.objects.Where (o => o.activeInHierarchy)) {
			string line = "  " + o.name + " " + (Vector2)o.transform.position;
			Rigidbody2D body = o.GetComponent<Rigidbody2D> ();
			line += body != null ? " v " + body.velocity : "";
			line += o.GetComponent<Text> () != null ? " \"" + o.GetComponent<Text> ().text + "\"" : "";
			line += o.GetComponent<Image> ()?.sprite != null ? " sprite " + o.GetComponent<Image> ().sprite.name : "";
			line += o.GetComponent<Canvas> ()?.enabled == false || o.GetComponent<SpriteRenderer> ()?.enabled == false ? " off" : "";
			AudioSource audio = o.GetComponent<AudioSource> ();
			line += audio == null ? "" : (audio.mute ? " muted" : "") + (audio.played > 0 ? " played " + audio.played : "");
			Console.WriteLine (line);
		}
		// A destroyed line object compares equal to null in the stub, so lines whose object is
		// gone are skipped here.
		foreach (VectorLine l in VectorLine.lines.Where (l => l.drawn && l.rectTransform != null && l.points3.Count > 0)) {
			// With more than two points, the middle one is also shown: for 3 points that is index
			// 3 / 2 = 1.
			Console.WriteLine ("  line " + l.name + " " +  (Vector2)l.points3[0] + (l.points3.Count > 2 ? " via " + (Vector2)l.points3[l.points3.Count / 2] : "")
				+ " to " + (Vector2)l.points3[l.points3.Count - 1] + " width " + l.width.ToString ("F2", CultureInfo.InvariantCulture));
		}
		Console.WriteLine ("  prefs " + string.Join (" ", PlayerPrefs.saved.Select (p => p.Key + "=" + p.Value)));
	}

	/// <summary>
	/// Positions are set directly on the transform and do not depend on the parent, which only
	/// links the two objects for Find and for activeInHierarchy.
	/// </summary>
	static GameObject Make (string name, float x = 0f, float y = 0f, string tag = "Untagged", GameObject parent = null) {
		GameObject go = new GameObject (name) { tag = tag };
		go.transform.position = new Vector3 (x, y);
		go.transform.parent = parent?.transform;
		return go;
	}

	static void Build (string scene) {
		if (scene == "SceneLoader") {
			// This object's script loads the scene named in the LoadScene pref on its first frame.
			Make ("SceneLoader").AddComponent<SceneLoader> ();
		} else if (scene == "GameOver") {
			Make ("ActionButton").AddComponent<Button> ();
			Make ("MainMenu").AddComponent<Button> ();
			Make ("GameOver").AddComponent<GameOver> ();
		} else if (scene.StartsWith ("Level")) {
			BuildLevel ();
		} else {
			// Scenes with no case here load empty, and tests check for this printed line.
			Console.WriteLine (scene + " loaded (a scene of the rest of the game)");
		}
	}

	// One level, seen through a 640 x 960 screen by a camera of size 6 at the origin: 80 pixels a unit.
	static void BuildLevel () {
		// The MainCamera tag is what Camera.main searches for.
		GameObject cam = Make ("Main Camera", 0f, 0f, "MainCamera");
		cam.AddComponent<Camera> ().orthographicSize = 6f;
		GameMode game = cam.AddComponent<GameMode> ();
		cam.AddComponent<CameraMove> ();
		game.ShootoutMode = shootout;
		game.blueice = new Texture { name = "blueice" };
		game.dashedLine = new Texture { name = "dashedLine" };
		game.trophyWon = new Sprite { name = "trophyWon" };
		game.stanley1 = new Sprite { name = "stanley1" };
		game.stanley2 = new Sprite { name = "stanley2" };
		game.stanley3 = new Sprite { name = "stanley3" };
		// Kept inactive so Find never returns the template. Its copies take only its name, tag and
		// position.
		game.CloudPrefab = Make ("cloud prefab");
		game.CloudPrefab.SetActive (false);

		// Starts on the spawn, which "press 320 280" maps to.
		GameObject player = Make ("Player", 0f, -2.5f);
		player.AddComponent<CircleCollider2D> ().radius = 0.5f;
		player.AddComponent<Rigidbody2D> ().drag = 1f;
		player.AddComponent<Animator> ();
		PullCircle pull = Make ("Pull-Circle", 0f, -2.5f).AddComponent<PullCircle> ();
		pull.spawn = Make ("Spawn", 0f, -2.5f).transform;
		pull.radius = 1.5f;
		pull.power = 4f;
		Make ("Blue Line", 0f, -3f).AddComponent<BoxCollider2D> ().size = new Vector2 (8f, 0.2f);
		Make ("Goal", 0f, 5f).AddComponent<BoxCollider2D> ().isTrigger = true;
		// A shootout has three pucks at x = 1.5 * i - 1.5, that is -1.5, 0 and 1.5, all at y 1.
		// Otherwise a single puck sits at (0, 2).
		string[] pucks = shootout ? new[] { "Puck", "Puck-2", "Puck-3" } : new[] { "Puck" };
		for (int i = 0; i < pucks.Length; i++) {
			GameObject puck = Make (pucks[i], shootout ? 1.5f * i - 1.5f : 0f, shootout ? 1f : 2f, "Puck");
			puck.AddComponent<CircleCollider2D> ().radius = 0.25f;
			puck.AddComponent<Rigidbody2D> ().drag = 1f;
			puck.AddComponent<PuckCollision> ();
		}
		// PuckCollision checks for the tag "Blade", not the name.
		Make ("Blade", 2f, 3f, "Blade").AddComponent<CircleCollider2D> ();
		GameObject opponent = Make ("Opponent", -1f, 3f);
		opponent.AddComponent<CircleCollider2D> ();
		opponent.AddComponent<Rigidbody2D> ().drag = 1f;
		HorzPlayer horz = opponent.AddComponent<HorzPlayer> ();
		horz.horzLimit = 2f;
		horz.speedMultiplier = 0.2f;

		GameObject hand = Make ("hand-pointer", 0f, -1f);
		// Both tutorial renderers start off; the tests expect them to come on after two seconds of
		// play.
		hand.AddComponent<SpriteRenderer> ().enabled = false;
		hand.AddComponent<HandPointerTutorial> ();
		Make ("New Sprite", 0f, -1f).AddComponent<SpriteRenderer> ().enabled = false;
		Make ("pinch tutorial").AddComponent<HandPinchTutorial> ().aniholder = Make ("pinch-hand");
		foreach (string sfx in new[] { "Whistle", "Cheer", "Saw" }) {
			Make (sfx, 0f, 0f, "SFX").AddComponent<AudioSource> ();
		}
		Make ("Music", 0f, 0f, "Music").AddComponent<AudioSource> ();

		// One label object with this fixed name serves every level; the tests read "LEVEL 4" from
		// it on level 4.
		Make ("Level1").AddComponent<Text> ();
		Make ("PauseBtn").AddComponent<Button> ();
		Make ("QuickRetryBtn").AddComponent<Button> ();
		GameObject pause = Make ("PauseScreen");
		// Only the canvas is disabled, so the buttons under it stay active and Find and click can
		// still reach them.
		pause.AddComponent<Canvas> ().enabled = false;
		foreach (string name in new[] { "ResumeButton", "Btn-Pause-Retry", "Btn-Pause-Levels", "Btn-Pause-Settings", "Btn-Pause-MoreGames" }) {
			Make (name, 0f, 0f, "Untagged", pause).AddComponent<Button> ();
		}
		GameObject message = Make ("GameMessage");
		message.AddComponent<Canvas> ();
		Make ("Trophy", 0f, 0f, "Untagged", message).AddComponent<Image> ();
		Make ("RedMessage", 0f, 0f, "Untagged", message).AddComponent<Text> ();
		Make ("SubMessage", 0f, 0f, "Untagged", message).AddComponent<Text> ();
		// Its child is named plain "Text", which is what the tests read for the button's caption.
		GameObject action = Make ("ActionButton", 0f, 0f, "Untagged", message);
		action.AddComponent<Button> ();
		Make ("Text", 0f, 0f, "Untagged", action).AddComponent<Text> ();
		foreach (string name in new[] { "Btn-Retry", "Btn-Levels", "Btn-Settings", "Btn-MoreGames" }) {
			Make (name, 0f, 0f, "Untagged", message).AddComponent<Button> ();
		}
	}
}
