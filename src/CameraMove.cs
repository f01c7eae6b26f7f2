using UnityEngine;

/// <summary>
/// Pinch zoom of the main camera, kept between its base size (orthoSize) and maxSize.
/// </summary>
public class CameraMove : MonoBehaviour {

	public float orthoSize;
	public float maxSize = 10f;
	public float zoomSpeed = 0.01f;
	public bool isPanning;

	void Awake () {
		orthoSize = Camera.main.orthographicSize;
	}

	void Update () {
		isPanning = Input.touchCount == 2;
		if (isPanning) {
			Touch a = Input.GetTouch (0);
			Touch b = Input.GetTouch (1);
			float before = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
			float now = (a.position - b.position).magnitude;
			// Fingers together zoom out, apart zoom in.
			Camera.main.orthographicSize = Mathf.Clamp (Camera.main.orthographicSize + (before - now) * zoomSpeed, orthoSize, maxSize);
		}
	}
}
