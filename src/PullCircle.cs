using UnityEngine;

/// <summary>
/// The slingshot: a press within radius of the spawn takes the player, a drag pulls it back within that
/// radius, and the release flings it the opposite way.
/// </summary>
public class PullCircle : MonoBehaviour {

	public Transform spawn;
	public float radius = 1.5f;
	public float power = 4f;

	private GameMode game;
	private Transform player;

	void Start () {
		game = Camera.main.GetComponent<GameMode> ();
		player = GameObject.Find ("Player").GetComponent<Transform> ();
	}

	void Update () {
		Vector2 pull = (Vector2)Camera.main.ScreenToWorldPoint (Input.mousePosition) - (Vector2)spawn.position;

		if (Input.GetMouseButtonDown (0) && game.GameStatus == 1 && pull.magnitude <= radius) {
			game.GameStatus = 2;
		}
		if (game.GameStatus != 2) {
			return;
		}
		if (Input.GetMouseButton (0)) {
			player.position = spawn.position + (Vector3)Vector2.ClampMagnitude (pull, radius);
		} else {
			game.GameStatus = 3;
			player.GetComponent<Rigidbody2D> ().AddForce ((spawn.position - player.position) * power, ForceMode2D.Impulse);
			game.deletePointerLine ();
		}
	}

	public void resetPlayer () {
		player.position = spawn.position;
		player.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;
		player.GetComponent<Rigidbody2D> ().angularVelocity = 0f;
	}
}
