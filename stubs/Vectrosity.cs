// Stand-in for the Vectrosity line library: only the VectorLine members that GameMode calls. Nothing is drawn:
// Draw3D records the line as drawn, for the host to print; MakeCurve is the geometry and fills the points.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {

	public class VectorLine {
		// The lines made so far whose object still stands, for the host to print.
		public static List<VectorLine> lines = new List<VectorLine> ();
		public string name;
		public List<Vector3> points3;
		public float width;
		public bool drawn;
		public Texture texture;
		public float textureScale, textureOffset;
		public Transform rectTransform;

		public VectorLine (string name, List<Vector3> points, float width) {
			this.name = name;
			points3 = points;
			this.width = width;
			GameObject go = new GameObject (name);
			go.AddComponent<Renderer> ();
			rectTransform = go.transform;
			lines.RemoveAll (l => l.rectTransform == null);
			lines.Add (this);
		}

		public void SetWidth (float width) { this.width = width; }

		public void Draw3D () { drawn = true; }

		// Cubic Bezier from anchor1 to anchor2, pulled by the two control points, as many points as the list holds.
		public void MakeCurve (Vector3 anchor1, Vector3 control1, Vector3 anchor2, Vector3 control2) {
			int count = points3.Capacity;
			points3.Clear ();
			for (int i = 0; i < count; i++) {
				float t = i / (count - 1f), u = 1f - t;
				points3.Add (anchor1 * (u * u * u) + control1 * (3f * u * u * t) + control2 * (3f * u * t * t) + anchor2 * (t * t * t));
			}
		}

		public static void Destroy (ref VectorLine line) {
			Object.Destroy (line.rectTransform.gameObject);
			line = null;
		}
	}
}
