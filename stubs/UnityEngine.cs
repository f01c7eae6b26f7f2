// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement):
// only the members that the game's scripts and the example host call. It renders nothing, detects no collisions
// (the host sends the contact messages) and plays no sound (Play only counts). Engine.Frame is the engine's frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2 (0f, 0f);
		public float magnitude => (float)Math.Sqrt (x * x + y * y);
		public static Vector2 ClampMagnitude (Vector2 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator - (Vector2 a, Vector2 b) => new Vector2 (a.x - b.x, a.y - b.y);
		public static Vector2 operator * (Vector2 a, float k) => new Vector2 (a.x * k, a.y * k);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float k) => new Vector3 (a.x * k, a.y * k, a.z * k);
	}

	public struct Bounds { public Vector3 size; }
	public struct Touch { public Vector2 position, deltaPosition; }
	public enum ForceMode2D { Force, Impulse }

	public static class Mathf {
		public static float Clamp (float v, float min, float max) => Math.Max (min, Math.Min (max, v));
	}

	public class Object {
		bool destroyed;
		public virtual string name { get; set; }
		/// <summary>
		/// Destroy takes effect at once here: the object leaves Engine.objects and equals null in
		/// the same frame. Unity instead delays destruction until after the current update loop.
		/// </summary>
		public static void Destroy (Object o) {
			o.destroyed = true;
			if (o is GameObject go) {
				Engine.objects.Remove (go);
				go.components.ForEach (c => c.destroyed = true);
			}
		}
		// Prefabs here are blank: the copy takes the name, tag and place, and no components.
		public static Object Instantiate (Object original) {
			GameObject from = (GameObject)original;
			GameObject copy = new GameObject (from.name + "(Clone)") { tag = from.tag };
			copy.transform.position = from.transform.position;
			return copy;
		}
		// As in Unity, a destroyed object equals null.
		public static bool operator == (Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public override bool Equals (object o) => o is Object other && this == other;
		public override int GetHashCode () => base.GetHashCode ();
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		public string tag = "Untagged";
		public bool activeSelf = true;
		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform> ();
			Engine.objects.Add (this);
		}
		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive (bool value) { activeSelf = value; }
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		public T AddComponent<T> () where T : Component, new() {
			T c = new T ();
			c.gameObject = this;
			components.Add (c);
			return c;
		}
		/// <summary>
		/// A message that no script handles is silently ignored here, whereas Unity's SendMessage
		/// by default logs an error when nothing receives it.
		/// </summary>
		public void SendMessage (string method, object value) {
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour> ().ToList ()) m.Call (method, value);
		}
		public static GameObject Find (string name) => Engine.objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.objects.Where (o => o.tag == tag && o.activeInHierarchy).ToArray ();
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component {
		public Vector3 position;
		public Transform parent;
		public Transform Find (string child) => Engine.objects.FirstOrDefault (o => o.transform.parent == this && o.name == child)?.transform;
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal void Call (string method, object value = null) {
			MethodInfo m = GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				m?.Invoke (this, m.GetParameters ().Length == 0 ? null : new[] { value });
			} catch (TargetInvocationException e) {
				// Unity logs a script's exception and goes on with the frame.
				Console.WriteLine (e.InnerException);
			}
		}
		public void Invoke (string method, float time) { Engine.Later (this, time, () => Call (method)); }
		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext ()) Engine.Later (this, (routine.Current as WaitForSeconds)?.seconds ?? 0f, () => StartCoroutine (routine));
		}
	}

	public class WaitForSeconds {
		public float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public static Camera main => GameObject.FindGameObjectsWithTag ("MainCamera").FirstOrDefault ()?.GetComponent<Camera> ();
		public Vector3 ScreenToWorldPoint (Vector3 p) {
			float unit = 2f * orthographicSize / Screen.height;
			return transform.position + new Vector3 ((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit);
		}
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float angularVelocity, drag, mass = 1f;
		public void AddForce (Vector2 force, ForceMode2D mode) {
			velocity = velocity + force * ((mode == ForceMode2D.Impulse ? 1f : Engine.step) / mass);
		}
		public void Sleep () { velocity = Vector2.zero; angularVelocity = 0f; }
	}

	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public abstract Bounds bounds { get; }
	}
	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		public override Bounds bounds => new Bounds { size = new Vector3 (2f * radius, 2f * radius) };
	}
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2 (1f, 1f);
		public override Bounds bounds => new Bounds { size = size };
	}
	public class Collision2D { public GameObject gameObject; }

	/// <summary>
	/// SetInteger does nothing in this stub, unlike Unity, where it sets the animator's parameter.
	/// </summary>
	public class Animator : Behaviour { public void SetInteger (string name, int value) { } }
	public class AudioSource : Behaviour {
		public bool mute;
		public int played;
		public void Play () { played++; }
	}
	public class Renderer : Component {
		public bool enabled = true;
		public string sortingLayerName;
		public int sortingOrder;
	}
	public class SpriteRenderer : Renderer { }
	public class Canvas : Behaviour { }
	public class Texture : Object { }
	public class Sprite : Object { }

	/// <summary>
	/// The screen size is fixed here, while Unity reports the real screen or window.
	/// ScreenToWorldPoint and the host's pinch both depend on these numbers.
	/// </summary>
	public static class Screen { public static int width = 640, height = 960; }
	public static class Time { public static float timeScale = 1f; }

	public static class Application {
		public static int targetFrameRate;
		/// <summary>
		/// OpenURL only prints the address instead of opening it as Unity does; tests capture that
		/// output.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("open " + url); }
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Prefs live only in this in-memory dictionary, so unlike Unity's PlayerPrefs nothing is
		/// saved between runs.
		/// </summary>
		public static SortedDictionary<string, object> saved = new SortedDictionary<string, object> ();
		public static int GetInt (string key) => saved.TryGetValue (key, out object v) && v is int i ? i : 0;
		public static string GetString (string key) => saved.TryGetValue (key, out object v) && v is string s ? s : "";
		public static void SetInt (string key, int value) { saved[key] = value; }
		public static void SetString (string key, string value) { saved[key] = value; }
		public static void DeleteAll () { saved.Clear (); }
	}

	// The host sets the pointer and the touches; Engine.Frame keeps the last frame's button for GetMouseButtonDown.
	public static class Input {
		public static Vector3 mousePosition;
		public static bool mouse;
		internal static bool mouseLastFrame;
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch (int index) => touches[index];
		public static bool GetMouseButton (int button) => mouse;
		public static bool GetMouseButtonDown (int button) => mouse && !mouseLastFrame;
	}

	// The engine's frame, called by the host: Awake, then Start, once each; FixedUpdate, the body step and the
	// Invoke and coroutine timers on scaled time (stopped when timeScale is 0); Update; then a scene load.
	public static class Engine {
		public const float step = 0.02f;
		public static List<GameObject> objects = new List<GameObject> ();
		static List<(MonoBehaviour by, float at, Action run)> timers = new List<(MonoBehaviour, float, Action)> ();
		static float now;

		internal static void Later (MonoBehaviour by, float time, Action run) { timers.Add ((by, now + time, run)); }

		static void Each (Func<MonoBehaviour, bool> when, Action<MonoBehaviour> run) {
			var scripts = objects.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ();
			foreach (MonoBehaviour s in scripts) if (s != null && s.gameObject.activeInHierarchy && when (s)) run (s);
		}

		// Returns true when a scene was loaded at its end.
		public static bool Frame () {
			Each (s => !s.awoken, s => { s.awoken = true; s.Call ("Awake"); });
			Each (s => !s.started && s.enabled, s => { s.started = true; s.Call ("Start"); });
			if (Time.timeScale > 0f) {
				float dt = step * Time.timeScale;
				now += dt;
				Each (s => s.started && s.enabled, s => s.Call ("FixedUpdate"));
				foreach (GameObject o in objects.ToList ()) {
					Rigidbody2D body = o.GetComponent<Rigidbody2D> ();
					if (body == null) continue;
					o.transform.position = o.transform.position + (Vector3)(body.velocity * dt);
					body.velocity = body.velocity * (1f / (1f + body.drag * dt));
				}
				foreach (var t in timers.Where (t => t.at <= now).ToList ()) {
					timers.Remove (t);
					if (t.by != null) t.run ();
				}
			}
			Each (s => s.started && s.enabled, s => s.Call ("Update"));
			Input.mouseLastFrame = Input.mouse;
			return SceneManager.FinishLoad ();
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0, T1> (T0 arg0, T1 arg1);
	public class UnityEvent {
		List<UnityAction> calls = new List<UnityAction> ();
		public void AddListener (UnityAction call) { calls.Add (call); }
		public void Invoke () { calls.ToList ().ForEach (c => c ()); }
	}
}

namespace UnityEngine.UI {
	public class Button : Behaviour { public UnityEvent onClick = new UnityEvent (); }
	public class Text : Behaviour { public string text; }
	public class Image : Behaviour { public Sprite sprite; }
}

namespace UnityEngine.SceneManagement {
	public struct Scene { public string name; public int buildIndex; }
	public enum LoadSceneMode { Single }

	// The build list grows as scenes are named; a load takes effect at the end of the frame.
	public static class SceneManager {
		static List<string> build = new List<string> ();
		static string active = "", next;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static void LoadScene (string name) {
			if (!build.Contains (name)) build.Add (name);
			next = name;
		}
		public static void LoadScene (int buildIndex) { next = build[buildIndex]; }
		public static Scene GetActiveScene () => new Scene { name = active, buildIndex = build.IndexOf (active) };
		internal static bool FinishLoad () {
			if (next == null) return false;
			Engine.objects.ToList ().ForEach (Object.Destroy);
			active = next;
			next = null;
			sceneLoaded?.Invoke (GetActiveScene (), LoadSceneMode.Single);
			return true;
		}
	}
}
