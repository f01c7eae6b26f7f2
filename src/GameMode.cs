/*
 * Runs one level of a puck-flinging hockey game: GameStatus tracks the shot, Vectrosity draws the
 * blue-line band and aiming pointer each physics step, and the outcome is decided here.
 * FixedUpdate watches the player and pucks. Once they slow below playerSlowSpeed, it ends the shot
 * as a miss or, in shootout mode, hands over to newRound, which plays three rounds. Goal, blade
 * and miss handlers all end in SetRedText, which shows the result panel, sets GameStatus to 4 and
 * wires its buttons. Progress lives in PlayerPrefs (CurrentLevel, LevelsComplete, per-level
 * stars), which the scene-loading buttons read back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Vectrosity;

public class GameMode : MonoBehaviour {

    /// <summary>
    /// Static, so it survives scene loads, but Start overwrites it from the CurrentLevel pref;
    /// ScoredGoal, newRound and retryLevel keep the field and the pref in step.
    /// </summary>
    static int Level = 1;
	
	public bool ShootoutMode;	
    /// <summary>
    /// Clearing a level at or above this count sets gameOverHappened and pins Level at this value
    /// instead of advancing.
    /// </summary>
    private int TotalLevels = 36;
	
	//------------------------------------------------------------------------------
	// Level Type
	
	/*
	0 - Not Started
	1 - Waiting for Click
	2 - Waiting for Fling
	3 - Rocket Flying
	4 - Game Over
	*/
	public int GameStatus = 1;

	/// <summary>
	/// In shootout mode, ScoredGoal adds one per goal over the three rounds, and SetRedText and
	/// newRound use the total of 0 to 3 to pick the trophy sprite and message.
	/// </summary>
	public int GameScore;	
	/// <summary>
	/// Set by a normal-mode goal or a shootout with at least one score; retryLevel reads it to undo
	/// the level advance.
	/// </summary>
	private bool goalScored;
    private bool isPaused = false;
    private bool gameOverHappened = false;
    /// <summary>
    /// Ensures the pause-screen listeners are added once, however often the game is paused.
    /// </summary>
    private bool pauseButtonsReady = false;

	public PullCircle ps;
    CameraMove cm;
    public Transform player;
    CircleCollider2D playerCollider;
    /// <summary>
    /// Turns true once the player's edge crosses the blue line after release; the band then stops
    /// following the player and quick retry becomes possible.
    /// </summary>
    bool playerPropelled;
    Animator playerAnimation;
	public bool playerHitPuck;
	/// <summary>
	/// Speed below which the player and pucks count as stopped, which ends a shot in FixedUpdate.
	/// </summary>
	public float playerSlowSpeed = 0.8f;
    VectorLine curveLine, topBlueLine;
    VectorLine pointerLine;

	public Transform blueline;
	public Texture blueice;
	public Texture dashedLine;
	
    BoxCollider2D blueLineBox;
    Vector2 leftRink, rightRink;
    float blueLineWidth = 20f;
    float newBlueLineWidth = 20f;
	
	public GameObject gameMessageCanvas;
	GameObject levelMessage;

	public GameObject CloudPrefab;
	
	// Stanley Cup
	public Sprite trophyWon;
	public Sprite stanley1;
	public Sprite stanley2;
	public Sprite stanley3;
	public int shotsTaken;

 	void Awake()
 	{
 	 	Application.targetFrameRate = 60;
 	}
	
    void Start () {

        cm = Camera.main.GetComponent<CameraMove>();
        ps = GameObject.Find("Pull-Circle").GetComponent<PullCircle>();
        player = GameObject.Find("Player").GetComponent<Transform>();
        blueline = GameObject.Find("Blue Line").GetComponent<Transform>();
        blueLineBox = blueline.GetComponent<BoxCollider2D>();
        playerCollider = player.GetComponent<CircleCollider2D>();
        playerAnimation = player.GetComponent<Animator>();
		// GetInt returns 0 when the key has never been set.
		Level = PlayerPrefs.GetInt("CurrentLevel");

        // Must run before setupScene, because the lines created there take newBlueLineWidth as
        // their width.
        newBlueLineWidth = calculateLineWidth();

        setupScene();

		GameObject.Find("PauseBtn").GetComponent<Button>().onClick.AddListener(() => { pauseGame(); });
		GameObject.Find("QuickRetryBtn").GetComponent<Button>().onClick.AddListener(() => { clickEvent(); });

		// Only level 1 gets the drag hint; dragTutorial re-schedules itself until the game is back
		// at status 1.
		if (Level == 1) {
			Invoke("dragTutorial", 2f);
		}

		GameObject[] gameMusic = GameObject.FindGameObjectsWithTag("Music");

		foreach ( GameObject go in gameMusic ) { 
			// Any positive stored value means muted; SFX below follows the same rule.
			go.GetComponent<AudioSource>().mute = PlayerPrefs.GetInt("musicmute") > 0 ? true : false;
		}

		GameObject[] gameSFX = GameObject.FindGameObjectsWithTag("SFX");

		foreach ( GameObject go in gameSFX ) { 
			go.GetComponent<AudioSource>().mute = PlayerPrefs.GetInt("sfxmute") > 0 ? true : false;
		}
    }

    void FixedUpdate() {

        // Recomputed every step because camera zoom changes the world-to-screen scale, and the
        // lines should keep their on-screen thickness.
        newBlueLineWidth = calculateLineWidth();
        
		// While panning or before the fling, both lines are redrawn at the new width.
		if (cm.isPanning || GameStatus < 2) {
            topBlueLine.SetWidth(newBlueLineWidth);
            topBlueLine.Draw3D();
            curveLine.SetWidth(newBlueLineWidth);
            curveLine.Draw3D();
        }

		// Triggers produce no physical contacts, so the player cannot shove pucks while being
		// aimed; the collider turns solid once the shot is flying.
		if (GameStatus < 3) {
            player.GetComponent<Collider2D>().isTrigger = true;
		} else {
            if (player != null)
                player.GetComponent<Collider2D>().isTrigger = false;
		}

        if (GameStatus == 2) {
            Vector2 diff = player.position - ps.spawn.transform.position;
            pointerLine.points3[0] = new Vector3(player.position.x, player.position.y, 0f);
            // The pointer runs through the spawn point to its mirror side. Example: player at
            // (0,-2), spawn at (0,0) gives diff (0,-2) and end (0,2).
            pointerLine.points3[1] = new Vector3(player.position.x - (diff.x * 2f), player.position.y - (diff.y * 2f), 0f);
            pointerLine.SetWidth(newBlueLineWidth / 4f);
            pointerLine.Draw3D();
        }
		
		if (GameStatus == 2 || (GameStatus == 3 && !playerPropelled )) {
            float playerRightX = player.position.x + playerCollider.bounds.size.x / 2;
            float playerLeftX = player.position.x - playerCollider.bounds.size.x / 2;
            // Uses the top edge if the player's bottom edge is above the spawn, else the bottom
            // edge. Example: spawn y 0, player y 1, height 1, bottom 0.5 > 0, so edge y is 1.5.
            float playerEdgeY = player.position.y - playerCollider.bounds.size.y / 2 > ps.spawn.position.y ? player.position.y + playerCollider.bounds.size.y / 2 : player.position.y - playerCollider.bounds.size.y / 2;

            // Anchors at the rink ends and control points at the player's edges make the line
            // stretch like a band around the player.
            curveLine.MakeCurve(leftRink, new Vector3(playerLeftX, playerEdgeY), rightRink, new Vector3(playerRightX, playerEdgeY));
            curveLine.SetWidth(newBlueLineWidth);
            curveLine.Draw3D();

            // After release, once the edge passes the rink line, the band lets go:
            // createbottomBlueLine snaps the curve back to straight.
            if (GameStatus == 3 && playerEdgeY > leftRink.y) {
                playerPropelled = true;
                createbottomBlueLine();
            }
        }

        if (GameStatus == 3) {

			// Shootout Mode
			if (ShootoutMode) {
				// A destroyed puck counts as speed 0, so a puck removed after scoring never holds
				// the round open.
				float puckSpeed = GameObject.Find("Puck") != null ? GameObject.Find("Puck").GetComponent<Rigidbody2D>().velocity.magnitude : 0f;
				float puck2Speed = GameObject.Find("Puck-2") != null ? GameObject.Find("Puck-2").GetComponent<Rigidbody2D>().velocity.magnitude : 0f;
				float puck3Speed = GameObject.Find("Puck-3") != null ? GameObject.Find("Puck-3").GetComponent<Rigidbody2D>().velocity.magnitude : 0f;
				if (player.GetComponent<Rigidbody2D>().velocity.magnitude < playerSlowSpeed && puckSpeed < playerSlowSpeed && puck2Speed < playerSlowSpeed && puck3Speed < playerSlowSpeed) {
					// Set before newRound so this check stops firing; newRound then either returns
					// to 1 for the next shot or shows the result.
					GameStatus = 4;
					newRound();		
				}
			// Normal Mode
			} else {
				if (player != null) {
					if (player.GetComponent<Rigidbody2D> ().velocity.magnitude < playerSlowSpeed) {
						// MissedGoal reaches SetRedText, which sets status 4, so a miss is
						// reported once.
						if (GameObject.Find ("Puck").GetComponent<Rigidbody2D> ().velocity.magnitude < playerSlowSpeed) {
							MissedGoal ();
						}
					}
				}
			}			
		}
    }

    void Update () {
        if (player != null) {
			// The Animator receives the status every frame to switch animation states.
			playerAnimation.SetInteger("GameStatus", GameStatus);

		}
	}

    public void setupScene() {
        if (PlayerPrefs.GetInt("QuickRetry") > 0) {
            newBlueLineWidth = calculateLineWidth();
        }
        
		gameMessageCanvas = GameObject.Find("GameMessage");
        gameMessageCanvas.GetComponent<Canvas>().enabled = true;
		// The canvas is found while active and kept in the field, since GameObject.Find cannot
		// locate it once it is deactivated; SetRedText reactivates it.
		gameMessageCanvas.SetActive(false);
        // The two ends of the blue line's box collider at its centre height; they anchor both the
        // band and the mirrored top line.
        leftRink = new Vector3(blueline.position.x - (blueLineBox.size.x / 2f), blueline.position.y, 0f);
        rightRink = new Vector3(blueline.position.x + (blueLineBox.size.x / 2f), blueline.position.y, 0f);
        // Created empty here; createbottomBlueLine gives it texture, sorting and its straight
        // starting shape.
        curveLine = new VectorLine("Bottom Blue Line", new List<Vector3>(1000), newBlueLineWidth);
  
        createPointerLine();
        createtopBlueLine();
        createbottomBlueLine();
		
        GameObject.Find("Level1").GetComponent<Text>().text = "LEVEL " + Level;
    }

    public void createtopBlueLine() {
        // Mirrors the bottom line across y = 0 by negating y.
        topBlueLine = new VectorLine("Top Blue Line", new List<Vector3>() { new Vector3(leftRink.x, leftRink.y * -1f, 0f), new Vector3(rightRink.x, rightRink.y * -1f, 0f) }, newBlueLineWidth);
        topBlueLine.texture = blueice;
        topBlueLine.textureScale = 25.6f;
        topBlueLine.Draw3D();
        topBlueLine.rectTransform.GetComponent<Renderer>().sortingLayerName = "Background";
        topBlueLine.rectTransform.GetComponent<Renderer>().sortingOrder = 3;
    }

    public void createbottomBlueLine() {
        curveLine.texture = blueice;
        curveLine.textureScale = 25.6f;
        // Control points equal to the anchors make the curve a straight segment between the rink
        // ends.
        curveLine.MakeCurve(leftRink, leftRink, rightRink, rightRink);
        curveLine.Draw3D();
        curveLine.rectTransform.GetComponent<Renderer>().sortingLayerName = "Background";
        curveLine.rectTransform.GetComponent<Renderer>().sortingOrder = 3;
    }

    public void createPointerLine() {
        // Both points start at the origin; FixedUpdate overwrites them while aiming. The width is
        // a quarter of the band's.
        pointerLine = new VectorLine("Pointer Line", new List<Vector3>() { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f) }, newBlueLineWidth / 4f);
        pointerLine.texture = dashedLine;
        pointerLine.textureScale = 2f;
        pointerLine.textureOffset = 0.5f;       
		pointerLine.Draw3D();
        pointerLine.rectTransform.GetComponent<Renderer>().sortingLayerName = "Players";
        pointerLine.rectTransform.GetComponent<Renderer>().sortingOrder = 2;
    }

    public void deletePointerLine() {
		
        // Leaves a fresh pointer whose points sit at the origin.
        VectorLine.Destroy(ref pointerLine);
        createPointerLine();
    }

	/// <summary>
	/// In shootout mode the trophy sprite matches a score of 1 to 3, and 0 keeps the scene's
	/// sprite; in normal mode only a goal swaps in trophyWon. Ends the shot by setting status 4.
	/// </summary>
	public void SetRedText(string redmessage, string tapmessage, string buttonText) 
	{
		gameMessageCanvas.SetActive(true);
		if (ShootoutMode) {
			switch (GameScore) {
			case 3:
				GameObject.Find ("Trophy").GetComponent<Image> ().sprite = stanley3;
				break;
			case 2:
				GameObject.Find ("Trophy").GetComponent<Image> ().sprite = stanley2;
				break;
			case 1:
				GameObject.Find ("Trophy").GetComponent<Image> ().sprite = stanley1;
				break;
			default:
				break;
			}	
		} else if (goalScored) {
			GameObject.Find ("Trophy").GetComponent<Image> ().sprite = trophyWon;
		}
		setupButtons ();
		GameObject.Find ("RedMessage").GetComponent<Text> ().text = redmessage;
		GameObject.Find ("SubMessage").GetComponent<Text> ().text = tapmessage;
		GameObject.Find ("ActionButton").transform.Find ("Text").GetComponent<Text> ().text = buttonText;
		GameStatus = 4;

	}

    public void DestroyedGoal() {
		
		// Status 4 is set at once so FixedUpdate cannot report a miss during the delay. Shootout
		// moves to the next round after 0.5 s; normal mode shows the blade message after 1 s.
		if (ShootoutMode && GameStatus < 4) {
			GameStatus = 4;
			Invoke("newRound", .5f);
		} else if (GameStatus < 4) {
			GameStatus = 4;
            Invoke("DestroyedWait", 1f);
		}
    }

    private void DestroyedWait() {

        SetRedText("OUUCHH!", "Don't Touch Those Blades", "try again");
    }
	
	public void MissedGoal() {
		SetRedText("MISSED!", "Put the Puck in the Goal", "try again");
	}
	
    public void ScoredGoal(GameObject go) {
        // Goals only count while the shot is flying; later contacts are ignored.
        if (GameStatus == 3) {
			
			if (ShootoutMode) {
				GameObject.Find("Whistle").GetComponent<AudioSource>().Play();
				GameObject.Find("Cheer").GetComponent<AudioSource>().Play();
				GameScore++;
				GameStatus = 4;
				// The scoring puck vanishes after a short delay, and the next round starts after
				// 0.5 s.
				StartCoroutine(poofObjectDelay(go));
				Invoke("newRound", .5f);
			} else {
				
				goalScored = true;

				GameObject.Find ("Whistle").GetComponent<AudioSource> ().Play ();
				GameObject.Find ("Cheer").GetComponent<AudioSource> ().Play ();
				SetRedText ("GOOAALL!", "Level " + Level + " Complete", "next");
				// LevelsComplete is only ever raised.
				if (PlayerPrefs.GetInt ("LevelsComplete") < Level) {
					PlayerPrefs.SetInt ("LevelsComplete", Level);
				}						
				// With 36 levels, winning level 35 moves to 36; winning 36 keeps Level at 36 and
				// sets gameOverHappened, so LoadLevel opens GameOver.
				gameOverHappened = Level >= TotalLevels ? true : false;
				Level = Level >= TotalLevels ? TotalLevels : Level + 1;
				PlayerPrefs.SetInt ("CurrentLevel", Level);
				PlayerPrefs.SetInt ("NewGame", 0);
			}

        }
    }

    void SaveGame() {
        PlayerPrefs.SetInt("TopLevel", Level);
    }

    void newRound() {
		// Counts each finished shootout shot; the third one ends the level, and earlier ones reset
		// for another shot.
		shotsTaken += 1;

		if (shotsTaken >= 3) {
			
			if (GameScore >= 1) {

				goalScored = true;

				if (PlayerPrefs.GetInt ("LevelsComplete") < Level) {
					PlayerPrefs.SetInt ("LevelsComplete", Level);
				}
				// Keeps the best star count per level.
				if (PlayerPrefs.GetInt ("StarsLevel" + Level) < GameScore) {
					PlayerPrefs.SetInt ("StarsLevel" + Level, GameScore);
				}
				
				gameOverHappened = Level >= TotalLevels ? true : false;

				Level = Level >= TotalLevels ? TotalLevels : Level + 1;
				
				PlayerPrefs.SetInt ("CurrentLevel", Level);
			} else {
				// With no goals, retryLevel will not roll back a level that was never advanced.
				goalScored = false;
			}

			switch (GameScore)
			{
			case 3:
				SetRedText ("PERFECT!", "You made all 3 pucks in the net", "next");
				break;
			case 2:
				SetRedText ("GREAT JOB!", "You made 2 out of the 3 pucks", "next");
				break;
			case 1:
				SetRedText ("ROOKIE", "You made only 1 out of the 3 pucks", "next");
				break;
			default:
				SetRedText ("MISSED", "Score at least one puck to advance", "try again");
				break;
			}


		} else {

			// Between rounds the player and eligible pucks are reset, a cloud marks the player,
			// and the flags and status go back to aiming.
			ps.resetPlayer();
			resetPucks();
			
			GameObject go = Instantiate(CloudPrefab) as GameObject;
			go.name = "cloud";
			go.transform.position = player.transform.position;
	
			playerHitPuck = false;
			playerPropelled = false;
			GameStatus = 1;
		}
    }

	void resetPucks () {
		
		GameObject[] pucks = GameObject.FindGameObjectsWithTag("Puck");
		
		foreach ( GameObject puck in pucks ) {
			float goalarea = GameObject.Find("Goal").transform.position.y;
			// Only pucks at or above the goal's y, or at or below the player's y, are reset; pucks
			// in between stay where they stopped.
			if (puck.transform.position.y >= goalarea || puck.transform.position.y <= player.position.y ) {
				PuckCollision script = puck.GetComponent<PuckCollision>();
				Vector2 pos = script.resetPuck();

				GameObject go = Instantiate(CloudPrefab) as GameObject;
				go.name = "cloud";
				go.transform.position = puck.transform.position;
				
				// Motion is cleared and the body slept before teleporting, so it does not keep
				// moving after the reset.
				puck.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				puck.GetComponent<Rigidbody2D>().angularVelocity = 0f;
				puck.GetComponent<Rigidbody2D>().Sleep();
				
				puck.transform.position = pos;
			}
		}
	}

	public void SawBlade(GameObject go) {
		poofObject(go);
		
		GameObject.Find("Saw").GetComponent<AudioSource>().Play();
	}
	
    public void poofObject(GameObject go) {
        GameObject poof = Instantiate(CloudPrefab) as GameObject;
        poof.name = "cloud";
        poof.transform.position = go.transform.position;
        Destroy(go);
    }

	System.Collections.IEnumerator poofObjectDelay(GameObject go) {
		// WaitForSeconds runs on scaled time, so pausing also holds this delay.
		yield return new WaitForSeconds(.15f);
		poofObject(go);
	}

    float calculateLineWidth() {
        // Example: Screen.width 1000 and equal sizes give both ratios 50 and a width of 50. With
        // the camera zoomed out to twice cm.orthoSize, the real ratio is 100, so the width is 50 -
        // 25 = 25.
        float realLineWidth = Camera.main.orthographicSize * Screen.width / cm.orthoSize;
        float blueLineWidthRatio = Screen.width / blueLineWidth;
        float realBlueLineWidthRatio = realLineWidth / blueLineWidth;
        return blueLineWidthRatio - ((realBlueLineWidthRatio - blueLineWidthRatio) / 2f);
    }
	
	void setupButtons() {
		// These listeners are on the result panel: next or try again, retry, levels, settings, and
		// an external page.
		GameObject.Find("ActionButton").GetComponent<Button>().onClick.AddListener(() => { LoadLevel(); });
		GameObject.Find("Btn-Retry").GetComponent<Button>().onClick.AddListener(() => { retryLevel(); });
		GameObject.Find("Btn-Levels").GetComponent<Button>().onClick.AddListener(() => { LoadScene("ScreenLevels"); });
		GameObject.Find("Btn-Settings").GetComponent<Button>().onClick.AddListener(() => { LoadScene("SettingsScreen"); });
		GameObject.Find("Btn-MoreGames").GetComponent<Button>().onClick.AddListener(() => { LoadWebsite("https://games.example/moregames"); });

	}
	
	void setupPauseButtons() {
		if (pauseButtonsReady) {
			return;
		}
		pauseButtonsReady = true;
		// Pausing set timeScale to 0, so each button restores it first; Resume then calls
		// pauseGame, which toggles back to unpaused.
		GameObject.Find("ResumeButton").GetComponent<Button>().onClick.AddListener(() => { Time.timeScale = 1f; pauseGame(); });
		GameObject.Find("Btn-Pause-Retry").GetComponent<Button>().onClick.AddListener(() => { Time.timeScale = 1f; retryLevel(); });
		GameObject.Find("Btn-Pause-Levels").GetComponent<Button>().onClick.AddListener(() => { Time.timeScale = 1f; LoadScene("ScreenLevels"); });
		GameObject.Find("Btn-Pause-Settings").GetComponent<Button>().onClick.AddListener(() => { Time.timeScale = 1f; LoadScene("SettingsScreen"); });
		GameObject.Find("Btn-Pause-MoreGames").GetComponent<Button>().onClick.AddListener(() => { LoadWebsite("https://games.example/moregames"); });
	}
	
	void LoadLevel() {
		if (gameOverHappened) {
			SceneManager.LoadScene("GameOver");
		} else {
			// Levels load through the SceneLoader scene, which reads its target from the LoadScene
			// pref.
			PlayerPrefs.SetString("LoadScene", "Level" + Level);
			SceneManager.LoadScene("SceneLoader");
		}
	}

	void LoadScene(string SceneName) {
		PlayerPrefs.SetString("LoadScene", SceneName);
		SceneManager.LoadScene("SceneLoader");
	}
	
	void LoadWebsite(string URL) {
		Application.OpenURL(URL);
	}
	
	void retryLevel() {
		
		// if the level was won then roll back to it
		if (goalScored && !gameOverHappened) {
			// A won, non-final level has already advanced Level, so it steps back one to replay
			// the same level; the final level never advanced.
			Level = Level - 1;
			PlayerPrefs.SetInt ("CurrentLevel", Level);
		}
		
		SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
	}
	
	void dragTutorial () {
		
		// Polls every 3 s until the player is back at status 1.
		if (Level == 1) {
			if (GameStatus == 1) {
				GameObject.Find ("hand-pointer").GetComponent<SpriteRenderer> ().enabled = true;
				GameObject.Find ("New Sprite").GetComponent<SpriteRenderer> ().enabled = true;
			} else {
				Invoke ("dragTutorial", 3f);
			}
		}
	}
	
	void pauseGame () {
		
		if (isPaused) {
			
			Time.timeScale = 1f;

			GameObject.Find("PauseScreen").GetComponent<Canvas>().enabled = false;

		} else {
			
			// A time scale of 0 also freezes physics and Invoke timers until resumed.
			Time.timeScale = 0f;

			GameObject.Find("PauseScreen").GetComponent<Canvas>().enabled = true;
			
			setupPauseButtons();
		}
		
		isPaused = !isPaused;
	}

	void clickEvent () {
		// Quick-retry button: status 0 goes to 1; after release in flight, normal mode reloads the
		// level with QuickRetry set, and shootout skips to the next round.
		if (GameStatus == 0) {
			GameStatus = 1;
		} else if (GameStatus == 3 && playerPropelled) {
			if (!ShootoutMode) {
				PlayerPrefs.SetInt ("QuickRetry", 1);
				SceneManager.LoadScene ("Level" + Level);
			} else {
				newRound();
			}
		}
	}

}
