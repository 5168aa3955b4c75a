// Plain stand-in for the Unity engine (UnityEngine): the frame loop, coroutines, triggers and the host's side (steps, input, unloading).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator it;
			public int due;
		}

		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static HashSet<GameObject> destroyed = new HashSet<GameObject> ();
		static List<Routine> routines = new List<Routine> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
		internal static int levelToLoad = -1;
		public static int frame;

		// one step of 1/60 s, as Unity runs the scripts
		public static void Step () {
			frame++;
			Input.Begin ();
			foreach (MonoBehaviour m in behaviours.ToArray ()) {
				if (!m.awoken && m.gameObject.activeInHierarchy) {
					m.awoken = true;
					Send (m, "Awake", null);
				}
			}
			Each ("Start");
			Each ("Update");
			foreach (Routine r in routines.ToArray ()) {
				if (frame >= r.due) {
					routines.Remove (r);
					if (objects.Contains (r.owner.gameObject)) {
						Resume (r);
					}
				}
			}
			Triggers ();
			GUI.text = null;
			Each ("OnGUI");
			foreach (GameObject g in destroyed) {
				Remove (g.transform);
				g.transform.parent = null;
			}
			destroyed.Clear ();
			Input.keys.Clear ();
			if (levelToLoad >= 0) {
				Unload ();
				Application.loadedLevel = levelToLoad;
				levelToLoad = -1;
			}
		}

		// the current scene is unloaded: every object, script and coroutine leaves
		public static void Unload () {
			objects.Clear ();
			behaviours.Clear ();
			routines.Clear ();
			touching.Clear ();
			destroyed.Clear ();
		}

		// a message to every script of an object active in the hierarchy, in creation order; Start once before the first Update
		static void Each (string message) {
			foreach (MonoBehaviour m in behaviours.ToArray ()) {
				if (m.awoken && m.enabled && m.gameObject.activeInHierarchy && m.started == (message != "Start")) {
					m.started = true;
					Send (m, message, null);
				}
			}
		}

		static void Remove (Transform t) {
			objects.Remove (t.gameObject);
			behaviours.RemoveAll (m => m.gameObject == t.gameObject);
			foreach (Transform child in t.children) {
				Remove (child);
			}
		}

		// a message found by name, private ones too; a script's exception is printed and the step goes on
		internal static void Send (MonoBehaviour m, string message, object value) {
			MethodInfo method = m.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) {
				return;
			}
			try {
				method.Invoke (m, method.GetParameters ().Length == 0 ? null : new object[]{ value });
			} catch (TargetInvocationException e) {
				Console.WriteLine (e.InnerException.GetType ().Name + ": " + e.InnerException.Message);
			}
		}

		internal static void Resume (Routine r) {
			if (!r.it.MoveNext ()) {
				return;
			}
			WaitForSeconds wait = r.it.Current as WaitForSeconds;
			r.due = frame + Math.Max (1, (int)Math.Ceiling (wait == null ? 0 : wait.seconds / Time.deltaTime - 0.001));
			routines.Add (r);
		}

		// colliders are boxes around their objects; OnTriggerEnter goes to both objects when an overlap begins
		static void Triggers () {
			List<Collider> colliders = new List<Collider> ();
			foreach (GameObject g in objects) {
				Collider c = g.GetComponent<Collider> ();
				if (c != null && g.activeInHierarchy) {
					colliders.Add (c);
				}
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders [i], b = colliders [j];
					if (a.Overlaps (b)) {
						now.Add ((a, b));
						if (!touching.Contains ((a, b))) {
							a.gameObject.SendMessage ("OnTriggerEnter", b);
							b.gameObject.SendMessage ("OnTriggerEnter", a);
						}
					}
				}
			}
			touching = now;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class Collider : Component {
		public Vector3 size;

		internal bool Overlaps (Collider other) {
			Vector3 p = transform.position, q = other.transform.position;
			Vector3 s = Vector3.Scale (transform.lossyScale, size), t = Vector3.Scale (other.transform.lossyScale, other.size);
			return Math.Abs (p.x - q.x) * 2 < Math.Abs (s.x) + Math.Abs (t.x) && Math.Abs (p.y - q.y) * 2 < Math.Abs (s.y) + Math.Abs (t.y);
		}
	}

	public static class Time {
		public static float deltaTime = 1 / 60f;
		public static float timeScale = 1;
		public static float time { get { return Engine.frame * deltaTime; } }
	}

	public enum KeyCode { Escape, Home }

	// the host sets the finger held or not, and the keys pressed, between steps
	public static class Input {
		public static bool held;
		public static HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		static bool wasHeld, down;

		internal static void Begin () {
			down = held && !wasHeld;
			wasHeld = held;
		}

		public static bool GetMouseButton (int button) {
			return held;
		}

		public static bool GetMouseButtonDown (int button) {
			return down;
		}

		public static bool GetKeyDown (KeyCode key) {
			return keys.Contains (key);
		}
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static void InitState (int seed) {
			random = new System.Random (seed);
		}

		public static int Range (int min, int max) {
			return random.Next (min, max);
		}
	}

	public static class Application {
		public static int loadedLevel = -1;//-1: the scene the host built

		public static void LoadLevelAsync (int index) {
			Engine.levelToLoad = index;
		}
	}
}
