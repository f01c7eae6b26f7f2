/*
 * Plays the game through Host.Command as typed input would, then reads the results back. It checks
 * the current camera's GameMode, objects found by name, VectorLine.lines and the int prefs. Engine
 * objects, prefs, input and time scale are all static and shared, so tests run one at a time.
 * Start clears prefs, time scale and the button before the first command, and the level load
 * destroys the previous test's objects.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test drives the example host with its typed commands, as a player would.
public class JobTests {

	/// <summary>
	/// Looked up on every use, because each level load makes a new camera and GameMode.
	/// </summary>
	static GameMode game => Camera.main.GetComponent<GameMode> ();
	static GameObject Find (string name) => GameObject.Find (name);
	static string Text (string name) => Find (name).GetComponent<Text> ().text;
	static string Scene => SceneManager.GetActiveScene ().name;
	static int Pref (string key) => PlayerPrefs.GetInt (key);
	/// <summary>
	/// Takes the last match, as a redraw can create a new line under the same name while older ones
	/// stay listed.
	/// </summary>
	static VectorLine Line (string name) => VectorLine.lines.Last (l => l.name == name);

	static void Run (params string[] commands) {
		foreach (string c in commands) Host.Command (c);
	}

	/// <summary>
	/// Touches and pointer position are not reset; every test's commands set what they use.
	/// </summary>
	static void Start (params string[] commands) {
		PlayerPrefs.DeleteAll ();
		Time.timeScale = 1f;
		Input.mouse = false;
		Run (commands);
	}

	// Press on the player at the spawn, pull it one unit down, let go.
	static void Shoot () => Run ("press 320 280", "drag 320 200", "release");

	static string Printed (params string[] commands) {
		StringWriter output = new StringWriter ();
		TextWriter console = Console.Out;
		Console.SetOut (output);
		Run (commands);
		Console.SetOut (console);
		return output.ToString ();
	}

	[Fact]
	public void StartLevel () {
		Start ("pref musicmute 1", "level 4");
		Assert.Equal ("LEVEL 4", Text ("Level1"));
		Assert.Null (Find ("RedMessage"));
		Assert.True (Find ("Music").GetComponent<AudioSource> ().mute);
		Assert.False (Find ("Saw").GetComponent<AudioSource> ().mute);
		Assert.Equal (3f, Line ("Top Blue Line").points3[0].y);
		Assert.Equal (-3f, Line ("Bottom Blue Line").points3[0].y);
		Run ("click PauseBtn");
		Assert.Equal (0f, Time.timeScale);
	}

	[Fact]
	public void AimAndShoot () {
		Start ("level 2", "press 320 280");
		Assert.Equal (2, game.GameStatus);
		Run ("drag 320 40");
		// Pixel 40 maps to y = (40 - 480) * 0.0125 = -5.5, a pull of 3 units. It is clamped to the
		// radius of 1.5, so the player rests at -4.
		Assert.Equal (-4f, Find ("Player").transform.position.y, 3);
		VectorLine aim = Line ("Pointer Line");
		Assert.Equal (-1f, aim.points3[1].y, 3);
		Assert.True (Line ("Bottom Blue Line").points3.Min (p => p.y) < -4f);
		Run ("release");
		Assert.Equal (3, game.GameStatus);
		// The release gives an impulse of (0, 1.5) * 4 = 6. The drag of two frames only brings it
		// to about 5.8.
		Assert.True (Find ("Player").GetComponent<Rigidbody2D> ().velocity.y > 5f);
		Assert.NotSame (aim, Line ("Pointer Line"));
		Run ("wait 0.5");
		Assert.All (Line ("Bottom Blue Line").points3, p => Assert.Equal (-3f, p.y, 3));
	}

	[Fact]
	public void PressOutsideTheCircleOrWhileFlyingIsIgnored () {
		// Pixel 600 maps to y 1.5, four units from the spawn and outside the 1.5 radius, so the
		// press is ignored.
		Start ("level 2", "press 320 600", "release");
		Assert.Equal (1, game.GameStatus);
		Shoot ();
		Run ("press 320 280");
		Assert.Equal (3, game.GameStatus);
	}

	[Fact]
	public void Tutorials () {
		Start ("level 1");
		Assert.NotNull (Find ("pinch-hand"));
		Run ("wait 2");
		Assert.True (Find ("hand-pointer").GetComponent<SpriteRenderer> ().enabled);
		Assert.True (Find ("New Sprite").GetComponent<SpriteRenderer> ().enabled);
		Run ("press 320 280");
		Assert.Null (Find ("hand-pointer"));
		Assert.Null (Find ("pinch-hand"));
	}

	[Fact]
	public void ZoomStaysWithinBoundsAndSetsTheLineWidth () {
		// "pinch -600" pulls the touches from 640 to 40 pixels apart: 600 * 0.01 would add 6, and
		// the size is clamped to 10. "pinch 5000" then clamps to the base size 6, and "pinch -200"
		// adds 2 to reach 8.
		Start ("level 1", "pinch -600");
		Assert.Equal (10f, Camera.main.orthographicSize);
		Assert.Null (Find ("pinch-hand"));
		Run ("pinch 5000");
		Assert.Equal (6f, Camera.main.orthographicSize);
		Run ("pinch -200");
		Assert.Equal (8f, Camera.main.orthographicSize, 3);
		Assert.Equal (640f / 20f - 32f / 6f, Line ("Top Blue Line").width, 3);
		Shoot ();
		Run ("pinch 200");
		Assert.Equal (32f, Line ("Top Blue Line").width, 3);
	}

	[Fact]
	public void ScoreAGoalKeepsTheHigherLevelsComplete () {
		// A saved LevelsComplete above level 5 must not be lowered, while CurrentLevel moves on to
		// 6.
		Start ("pref LevelsComplete 9", "pref NewGame 1", "level 5");
		Shoot ();
		Run ("hit Player Puck", "enter Puck Goal");
		Assert.Equal ("GOOAALL!", Text ("RedMessage"));
		Assert.Equal ("Level 5 Complete", Text ("SubMessage"));
		Assert.Equal ("next", Text ("Text"));
		Assert.Equal ("trophyWon", Find ("Trophy").GetComponent<Image> ().sprite.name);
		Assert.Equal (1, Find ("Cheer").GetComponent<AudioSource> ().played);
		Assert.Equal (1, Find ("Whistle").GetComponent<AudioSource> ().played);
		Assert.Equal (9, Pref ("LevelsComplete"));
		Assert.Equal (6, Pref ("CurrentLevel"));
		Assert.Equal (0, Pref ("NewGame"));
	}

	[Fact]
	public void Miss () {
		Start ("level 2");
		Shoot ();
		Run ("wait 1");
		Assert.Null (Find ("RedMessage"));
		// Nothing shows after one second; the miss message appears only after three.
		Run ("wait 2");
		Assert.Equal ("MISSED!", Text ("RedMessage"));
	}

	[Fact]
	public void Blade () {
		Start ("level 2", "hit Puck Blade");
		Assert.Null (Find ("Puck"));
		Assert.NotNull (Find ("cloud"));
		Assert.Equal (1, Find ("Saw").GetComponent<AudioSource> ().played);
		Run ("wait 1");
		Assert.Equal ("OUUCHH!", Text ("RedMessage"));
	}

	[Fact]
	public void ShootoutRoundsResetAndKeepTheBestStars () {
		Start ("pref StarsLevel3 2", "level 3 shootout");
		Shoot ();
		// Moving the puck away checks that the round's end puts it back at its start spot, y 1.
		Find ("Puck-3").transform.position = new Vector3 (0f, 6f);
		Run ("enter Puck Goal", "hit Puck-2 Blade", "wait 0.6");
		Assert.Null (Find ("Puck"));
		Assert.Null (Find ("Puck-2"));
		Assert.Equal (1f, Find ("Puck-3").transform.position.y);
		Assert.Equal (1, game.GameStatus);
		Assert.Equal (-2.5f, Find ("Player").transform.position.y);
		// The blade is hit just before the bodies slow: the round still counts once.
		Shoot ();
		Run ("wait 1.4", "hit Puck-3 Blade", "wait 0.6");
		Assert.Equal (2, game.shotsTaken);
		Shoot ();
		Run ("wait 3");
		Assert.Equal ("ROOKIE", Text ("RedMessage"));
		Assert.Equal ("stanley1", Find ("Trophy").GetComponent<Image> ().sprite.name);
		Assert.Equal (2, Pref ("StarsLevel3"));
		Assert.Equal (4, Pref ("CurrentLevel"));
		Assert.Equal (3, Pref ("LevelsComplete"));
	}

	/// <summary>
	/// Each case scores the first goals pucks and misses the remaining shots. It names the message,
	/// the trophy sprite (null when none is set) and the CurrentLevel expected.
	/// </summary>
	[Theory]
	[InlineData (3, "PERFECT!", "stanley3", 4)]
	[InlineData (2, "GREAT JOB!", "stanley2", 4)]
	[InlineData (0, "MISSED", null, 3)]
	public void ShootoutEndings (int goals, string message, string trophy, int level) {
		Start ("level 3 shootout");
		foreach (string puck in new[] { "Puck", "Puck-2", "Puck-3" }.Take (goals)) {
			Shoot ();
			Run ("enter " + puck + " Goal", "wait 0.6");
		}
		for (int shot = goals; shot < 3; shot++) {
			Shoot ();
			Run ("wait 3");
		}
		Assert.Equal (message, Text ("RedMessage"));
		Assert.Equal (trophy, Find ("Trophy").GetComponent<Image> ().sprite?.name);
		Assert.Equal (goals, Pref ("StarsLevel3"));
		Assert.Equal (level, Pref ("CurrentLevel"));
	}

	[Fact]
	public void ResultMenu () {
		Start ("level 7");
		Shoot ();
		Run ("enter Puck Goal", "click ActionButton");
		Assert.Equal ("Level8", Scene);
		Shoot ();
		Run ("enter Puck Goal", "click Btn-Retry");
		Assert.Equal ("Level8", Scene);
		Assert.Equal (8, Pref ("CurrentLevel"));
		Shoot ();
		Run ("wait 3");
		// The printed open line is captured from the console by Printed.
		Assert.Contains ("open https://games.example/moregames", Printed ("click Btn-MoreGames"));
		Run ("click Btn-Levels");
		Assert.Equal ("ScreenLevels", Scene);
	}

	[Fact]
	public void PauseAddsItsListenersOnce () {
		// A three-second wait while paused must not bring up the hand pointer, which the unpaused
		// Tutorials test sees after two seconds.
		Start ("level 1", "click PauseBtn", "wait 3");
		Assert.True (Find ("PauseScreen").GetComponent<Canvas> ().enabled);
		Assert.False (Find ("hand-pointer").GetComponent<SpriteRenderer> ().enabled);
		Run ("click ResumeButton", "click PauseBtn", "click ResumeButton");
		Assert.Equal (1f, Time.timeScale);
		Assert.False (Find ("PauseScreen").GetComponent<Canvas> ().enabled);
		Run ("click PauseBtn", "click Btn-Pause-Settings");
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal ("SettingsScreen", Scene);
	}

	[Fact]
	public void QuickRetryOnlyAfterTheBandIsLetGo () {
		Start ("level 2");
		Shoot ();
		Run ("click QuickRetryBtn");
		Assert.Equal (0, Pref ("QuickRetry"));
		Run ("wait 0.5", "click QuickRetryBtn");
		Assert.Equal (1, Pref ("QuickRetry"));
		Assert.Equal (1, game.GameStatus);
	}

	[Fact]
	public void OpponentSwaysBetweenItsStartAndTheLimit () {
		Start ("level 2");
		Transform opponent = Find ("Opponent").transform;
		// The extremes start at values any reading replaces. The 150 steps of 0.02 s cover three
		// seconds of sway from the start x -1 with horzLimit 2.
		float least = 0f, most = -9f;
		for (int i = 0; i < 150; i++) {
			Run ("wait 0.02");
			least = Math.Min (least, opponent.position.x);
			most = Math.Max (most, opponent.position.x);
		}
		Assert.InRange (least, -3.1f, -3f);
		Assert.InRange (most, -1f, -0.9f);
		Run ("hit Player Opponent");
		Assert.True (Math.Abs (opponent.GetComponent<Rigidbody2D> ().velocity.x) > 4.5f);
	}

	[Fact]
	public void PuckStopsPatrollingOnceHit () {
		Start ("level 2");
		// The added script only wakes and starts on the next frame that the following command
		// runs.
		Find ("Puck").AddComponent<HorzPlayer> ().horzLimit = 1f;
		Run ("wait 1", "hit Player Puck", "wait 5");
		Assert.True (Find ("Puck").GetComponent<Rigidbody2D> ().velocity.magnitude < 0.5f);
	}

	[Fact]
	public void LastLevelLeadsToGameOverAndRetryKeepsIt () {
		Start ("level 36");
		Shoot ();
		Run ("enter Puck Goal", "click Btn-Retry");
		Assert.Equal (36, Pref ("CurrentLevel"));
		Shoot ();
		Run ("enter Puck Goal", "click ActionButton");
		Assert.Equal ("GameOver", Scene);
		Assert.Contains ("open https://games.example/moregames", Printed ("click ActionButton"));
		// The scene the main menu loads has no case in Host.Build, so only its printed load line
		// shows that it happened.
		Assert.Contains ("TitleScreen loaded", Printed ("click MainMenu"));
	}
}
