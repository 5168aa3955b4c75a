// Plain stand-in for the Unity engine (UnityEngine): values, audio, preferences, GUI and the Android bridge that the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static float Distance (Vector2 a, Vector2 b) {
			return (float)Math.Sqrt ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 Scale (Vector3 a, Vector3 b) {
			return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect {
		/// <summary>
		/// The arguments are dropped, unlike Unity, whose Rect keeps its position and size.
		/// </summary>
		public Rect (float x, float y, float width, float height) {
		}
	}

	public static class Mathf {
		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Math.Clamp (t, 0, 1);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}

	public static class Screen {
		/// <summary>
		/// A fixed height, unlike Unity, which reports the actual screen's.
		/// </summary>
		public static int height = 1920;
	}

	public static class Profiler {
		public static bool enabled;
	}

	public static class GUI {
		public static string text;//the text drawn this step

		/// <summary>
		/// Nothing is drawn or edited: the text is only recorded in GUI.text and returned
		/// unchanged.
		/// </summary>
		public static string TextField (Rect position, string text) {
			GUI.text = text;
			return text;
		}
	}

	// keys in memory, read from the file when first used; Save writes them to it
	public static class PlayerPrefs {
		static string file = Path.Combine (Path.GetTempPath (), "PlayerPrefs.txt");
		static Dictionary<string, string> keys;

		public static string path {
			get { return file; }
			set { file = value; keys = null; }
		}

		static Dictionary<string, string> Keys {
			get {
				if (keys == null) {
					keys = File.Exists (file) ? File.ReadAllLines (file).Select (l => l.Split ('\t')).ToDictionary (p => p [0], p => p [1]) : new Dictionary<string, string> ();
				}
				return keys;
			}
		}

		public static int GetInt (string key, int defaultValue) {
			return Keys.ContainsKey (key) ? int.Parse (Keys [key]) : defaultValue;
		}

		public static string GetString (string key, string defaultValue) {
			return Keys.ContainsKey (key) ? Keys [key] : defaultValue;
		}

		public static void SetInt (string key, int value) {
			Keys [key] = value.ToString ();
		}

		public static void SetString (string key, string value) {
			Keys [key] = value;
		}

		public static void Save () {
			File.WriteAllLines (file, Keys.Select (p => p.Key + "\t" + p.Value));
		}
	}

	public class Texture : Object {
	}

	public class Renderer : Component {
		public int sortingOrder;
	}

	public class AudioClip : Object {
		public float length;
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	// the speaker: one printed line for each play, stop and pause
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		/// <summary>
		/// Nothing in this stub reads playOnAwake, unlike Unity, which starts the clip when the
		/// source wakes.
		/// </summary>
		public bool playOnAwake = true, loop;
		public AudioRolloffMode rolloffMode;
		bool playing;
		float end;

		public bool isPlaying { get { return playing && (loop || Time.time < end); } }

		public void Play () {
			playing = true;
			end = Time.time + clip.length;
			Console.WriteLine ("audio: play " + clip.name);
		}

		public void Stop () {
			playing = false;
			Console.WriteLine ("audio: stop " + clip.name);
		}

		public void Pause () {
			playing = false;
			Console.WriteLine ("audio: pause " + clip.name);
		}
	}

	// the bridge to the Java side: a class's static fields, an object's methods by name
	public class AndroidJavaObject {
		object target;

		internal AndroidJavaObject (object target) {
			this.target = target;
		}

		public void Call (string methodName, params object[] args) {
			target.GetType ().GetMethod (methodName).Invoke (target, args);
		}

		public T GetStatic<T> (string fieldName) {
			object value = ((Type)target).GetField (fieldName).GetValue (null);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject (value) : (T)value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (Type.GetType (className)) {
		}
	}
}
