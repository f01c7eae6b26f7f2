/*
 * Drives a body back and forth horizontally with impulses. It starts after delayTime, reverses at
 * each turning point, and re-pushes whenever a collision ends. A body named Puck stops being
 * driven once the player has hit it.
 */
using UnityEngine;

public class HorzPlayer : MonoBehaviour {

	public bool MoveLeftFirst = true;
	public GameMode game;
	
	private Transform opponent;
	public float delayTime;
	float speed = 25f;
	public float horzLimit = 10f;

    float bounds;
	float objectMass;
	public float speedMultiplier = 1f;
	
	public bool moveStarted = false;
	private Vector2 startPos;
	
	
	// Use this for initialization
	void Start () {
		game = Camera.main.GetComponent<GameMode> ();
		opponent = GetComponent<Transform>();
		objectMass = opponent.GetComponent<Rigidbody2D>().mass;
		Invoke("MovePlayerForce", delayTime);
		bounds = (MoveLeftFirst ? -horzLimit / 2 : horzLimit / 2);
		// Example with horzLimit 10, moving left first: bounds -5, so it turns at start-10, then
		// bounds +5 makes it turn back at the start x.
		startPos = new Vector2(opponent.position.x+bounds, opponent.position.y);
	}
	
	void Update () {
		if (moveStarted) {
			if ((MoveLeftFirst && opponent.position.x < (startPos.x + bounds) || (!MoveLeftFirst && opponent.position.x > (startPos.x + bounds)))) {
				MoveLeftFirst = !MoveLeftFirst;
				MovePlayerForce ();
			}
		}
	}
	
	void OnCollisionExit2D(Collision2D other) {
		MovePlayerForce ();
	}
	
	void MovePlayerForce() {
		// Once the player has hit the puck, no further force is applied.
		if (opponent.name == "Puck" && game.playerHitPuck) {
		
		} else {
			moveStarted = true;
			opponent.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			opponent.GetComponent<Rigidbody2D>().angularVelocity = 0f;
			bounds = (MoveLeftFirst ? -horzLimit / 2 : horzLimit / 2);
			Vector2 dir = new Vector2((MoveLeftFirst ? -1 : 1), 0);
			// Scaling by mass makes the velocity change 25 × speedMultiplier whatever the body's
			// mass.
			opponent.GetComponent<Rigidbody2D>().AddForce(dir * objectMass * speed * speedMultiplier, ForceMode2D.Impulse);
		} 
	}
	
}
