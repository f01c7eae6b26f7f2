using UnityEngine;

/// <summary>
/// On each puck: tells GameMode of goals, of the player's hit and of blades, and keeps the start spot for
/// resetPuck.
/// </summary>
public class PuckCollision : MonoBehaviour {

	private GameMode game;
	private Vector2 startPos;

	void Start () {
		game = Camera.main.GetComponent<GameMode> ();
		startPos = transform.position;
	}

	public Vector2 resetPuck () {
		return startPos;
	}

	void OnTriggerEnter2D (Collider2D other) {
		if (other.gameObject.name == "Goal") {
			game.ScoredGoal (gameObject);
		}
	}

	void OnCollisionEnter2D (Collision2D other) {
		if (other.gameObject.name == "Player") {
			game.playerHitPuck = true;
		} else if (other.gameObject.tag == "Blade") {
			game.SawBlade (gameObject);
			game.DestroyedGoal ();
		}
	}
}
