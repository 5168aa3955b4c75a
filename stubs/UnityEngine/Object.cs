// Plain stand-in for the Unity engine (UnityEngine): the object model and the scene that the game's scripts run in.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		public static void Destroy (Object obj) {
			// Only a GameObject can be passed here, since a component fails the cast, unlike
			// Unity, whose Destroy also removes a single component.
			Engine.destroyed.Add ((GameObject)obj);
		}

		// copies the object, its components (field values) and its children
		public static Object Instantiate (Object original) {
			GameObject source = (GameObject)original;
			GameObject clone = new GameObject (source.name) { tag = source.tag, activeSelf = source.activeSelf };
			clone.transform.localPosition = source.transform.localPosition;
			clone.transform.localScale = source.transform.localScale;
			clone.transform.rotation = source.transform.rotation;
			foreach (Component c in source.components) {
				if (!(c is Transform)) {
					// Components are shallow copies, so reference-type fields point to the same
					// objects as the original's, where Unity deep-copies serialized data.
					clone.Attach (c.Copy ());
				}
			}
			foreach (Transform child in source.transform.children) {
				((GameObject)Instantiate (child.gameObject)).transform.parent = clone.transform;
			}
			return clone;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Collider collider { get { return GetComponent<Collider> (); } }

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}

		internal Component Copy () {
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public void StartCoroutine (IEnumerator routine) {
			Engine.Resume (new Engine.Routine { owner = this, it = routine });
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal bool activeSelf = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public bool active { get { return activeInHierarchy; } }
		internal bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T GetComponent<T> () where T : Component {
			foreach (Component c in components) {
				if (c is T) {
					return (T)c;
				}
			}
			return null;
		}

		public T AddComponent<T> () where T : Component, new() {
			T c = new T ();
			Attach (c);
			return c;
		}

		internal void Attach (Component c) {
			c.gameObject = this;
			components.Add (c);
			MonoBehaviour script = c as MonoBehaviour;
			if (script != null) {
				// Awake waits for the next Engine.Step, unlike Unity, which calls it inside
				// AddComponent on an active object.
				script.awoken = script.started = false;
				Engine.behaviours.Add (script);
			}
		}

		// calls the method on every script of this object
		public void SendMessage (string method, object value) {
			foreach (Component c in components.ToArray ()) {
				if (c is MonoBehaviour) {
					Engine.Send ((MonoBehaviour)c, method, value);
				}
			}
		}

		// an active object by name, or by a path from a root ("GameRoot/Player/PlayerXH")
		public static GameObject Find (string path) {
			string root = path.Split ('/') [0];
			foreach (GameObject g in Engine.objects) {
				if (g.name != root || (root != path && g.transform.parent != null)) {
					continue;
				}
				Transform t = root == path ? g.transform : g.transform.Find (path.Substring (root.Length + 1));
				if (t != null && t.gameObject.activeInHierarchy) {
					return t.gameObject;
				}
			}
			return null;
		}
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Quaternion rotation = new Quaternion (0, 0, 0, 1);

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add (this);
				}
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int index) {
			return children [index];
		}

		// a child by path, inactive ones too
		public Transform Find (string path) {
			Transform t = this;
			foreach (string n in path.Split ('/')) {
				t = t.children.Find (c => c.name == n);
				if (t == null) {
					return null;
				}
			}
			return t;
		}

		internal Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale (parent.lossyScale, localScale); } }

		// world position through the parents' positions and scales
		public Vector3 position {
			// Rotation is ignored here, unlike Unity, whose world position also turns with each
			// parent's rotation.
			get { return parent == null ? localPosition : parent.position + Vector3.Scale (parent.lossyScale, localPosition); }
			set {
				if (parent == null) {
					localPosition = value;
				} else {
					Vector3 s = parent.lossyScale, p = parent.position;
					localPosition = new Vector3 ((value.x - p.x) / s.x, (value.y - p.y) / s.y, (value.z - p.z) / s.z);
				}
			}
		}
	}
}
