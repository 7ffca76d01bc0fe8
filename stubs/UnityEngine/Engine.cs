// Stand-in for the Unity engine, not Unity: objects, messages, coroutines and frames, only what is called.
// Engine is the host's side: it names scenes and layers, runs a frame with keys held, and sends messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly Dictionary<string, Action> scenes = new ();
		public static readonly Dictionary<string, int> layers = new ();
		public static readonly List<GameObject> objects = new ();
		internal static readonly List<Coroutine> _coroutines = new ();
		internal static HashSet<KeyCode> _held = new (), _down = _held;
		internal static string _loading;
		internal static AsyncOperation _loadingOperation;
		internal static int _frameCount;

		public static void Load (string scene) {
			foreach (var g in objects.ToArray ()) Object.DestroyImmediate (g);
			_coroutines.Clear ();
			_loading = null;
			scenes[scene] ();
		}

		// A prefab stays out of the scene: it gets no messages and is only copied.
		public static GameObject Prefab (string name) => new GameObject (name) { _prefab = true };

		public static void Frame (params KeyCode[] keys) {
			_down = new HashSet<KeyCode> (keys.Except (_held));
			_held = new HashSet<KeyCode> (keys);
			Send ("Start");
			// FixedUpdate and the physics step run once every frame here, unlike Unity, which runs
			// them zero or more times a frame on its fixed timestep.
			Send ("FixedUpdate");
			foreach (var body in Object.FindObjectsOfType<Rigidbody> ()) body._Step ();
			Send ("Update");
			foreach (var c in _coroutines.ToArray ()) {
				object wait = c.routine.Current;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) _coroutines.Remove (c);
				else if (c.frame == _frameCount || wait is WaitForSeconds w && Time.time < w._until || wait is AsyncOperation a && !a.isDone) continue;
				else if (!c.routine.MoveNext ()) _coroutines.Remove (c);
				c.frame = _frameCount;
			}
			Send ("LateUpdate");
			foreach (var camera in Object.FindObjectsOfType<Camera> ()) if (camera.enabled) camera._Render ();
			Time.time += Time.deltaTime;
			_frameCount++;
			if (_loading != null) {
				// The requested scene replaces the current one at the end of the same frame,
				// unlike Unity, where an async load runs over later frames.
				Load (_loading);
				_loadingOperation.isDone = true;
			}
		}

		// Sends a message to every enabled behaviour of the active objects; Start goes to each only once.
		public static void Send (string message, params object[] args) {
			foreach (var b in objects.ToArray ().SelectMany (g => g._components.OfType<Behaviour> ()).ToList ()) {
				if (!b || !b.enabled || !b.gameObject.activeInHierarchy || message == "Start" && b._started) continue;
				b._started |= message == "Start";
				b._Send (message, args);
			}
		}
	}

	public class Object {
		internal bool _destroyed;
		public virtual string name { get; set; }
		public HideFlags hideFlags;

		static bool Dead (Object o) => o is null || o._destroyed;
		public static bool operator == (Object a, Object b) => Dead (a) ? Dead (b) : ReferenceEquals (a, b);
		public static bool operator != (Object a, Object b) => !(a == b);
		public static implicit operator bool (Object o) => !Dead (o);

		public static T[] FindObjectsOfType<T> () where T : Object =>
			Engine.objects.Where (g => g.activeInHierarchy).SelectMany (g => g._components.OfType<T> ()).ToArray ();

		// Copies the object with its children into the scene, pointing the copy's references at its own parts.
		public static Object Instantiate (Object original) {
			var copies = new Dictionary<Object, Object> ();
			GameObject copy = _Copy ((GameObject)original, null, copies);
			foreach (var c in copies.Values.OfType<Component> ())
				for (Type t = c.GetType (); t != typeof (Component); t = t.BaseType)
					foreach (var f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue (c) is Object o && copies.TryGetValue (o, out Object own)) f.SetValue (c, own);
			if (copy.activeInHierarchy) copy._Activate (true);
			return copy;
		}

		static GameObject _Copy (GameObject original, Transform parent, Dictionary<Object, Object> copies) {
			var copy = new GameObject (original.name) { _active = original.activeSelf, layer = original.layer };
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			copy.transform.SetParent (parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localRotation = original.transform.localRotation;
			foreach (var c in original._components.Skip (1)) {
				var k = (Component)c.MemberwiseClone ();
				if (k is Behaviour b) b._awoken = b._started = false;
				k.gameObject = copy;
				copy._components.Add (k);
				copies[c] = k;
			}
			foreach (var child in original.transform._children) _Copy (child.gameObject, copy.transform, copies);
			return copy;
		}

		/// <summary>
		/// No OnDestroy is sent here, unlike Unity; enabled behaviours get only the OnDisable that
		/// comes from SetActive(false).
		/// </summary>
		public static void DestroyImmediate (Object o) {
			if (o is GameObject g && g) {
				g.SetActive (false);
				foreach (var child in g.transform._children.ToArray ()) DestroyImmediate (child.gameObject);
				foreach (var c in g._components) c._destroyed = true;
				g.transform.SetParent (null);
				Engine.objects.Remove (g);
			}
			o._destroyed = true;
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> _components = new ();
		internal bool _active = true, _prefab;
		public int layer;

		public GameObject (string name) {
			this.name = name;
			_components.Add (new Transform { gameObject = this });
			Engine.objects.Add (this);
		}

		public Transform transform => (Transform)_components[0];
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && !_prefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));
		public T GetComponent<T> () where T : Component => (T)GetComponent (typeof (T));
		Component GetComponent (Type type) => _components.FirstOrDefault (type.IsInstanceOfType);

		public Component AddComponent (Type type) {
			foreach (RequireComponent r in type.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (r.type) == null) AddComponent (r.type);
			var c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			_components.Add (c);
			if (activeInHierarchy && c is Behaviour b) b._Wake ();
			return c;
		}

		public void SetActive (bool value) {
			bool was = activeInHierarchy;
			_active = value;
			if (was != activeInHierarchy) _Activate (value);
		}

		// The subtree turns active or inactive: its behaviours wake or are disabled, its bodies come to rest.
		internal void _Activate (bool on) {
			foreach (var c in _components.ToArray ()) {
				if (c is Behaviour b && on) b._Wake ();
				else if (c is Behaviour d && d.enabled) d._Send ("OnDisable");
				else if (c is Rigidbody body && !on) body.velocity = body.angularVelocity = Vector3.zero;
			}
			foreach (var child in transform._children.ToArray ()) if (child.gameObject.activeSelf) child.gameObject._Activate (on);
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => GetComponent<Rigidbody> ();
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		Transform _parent;
		internal readonly List<Transform> _children = new ();

		public Transform parent => _parent;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
			set { localPosition = _parent == null ? value : Quaternion.Inverse (_parent.rotation) * (value - _parent.position); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse (_parent.rotation) * value; }
		}

		public void SetParent (Transform parent) {
			Vector3 p = position;
			Quaternion r = rotation;
			_parent?._children.Remove (this);
			_parent = parent;
			parent?._children.Add (this);
			position = p;
			rotation = r;
		}
	}

	public class Behaviour : Component {
		internal bool _awoken, _started, _enabled = true;

		public bool enabled {
			get { return _enabled; }
			set {
				bool send = _enabled != value && gameObject.activeInHierarchy;
				_enabled = value;
				if (send) _Send (value ? "OnEnable" : "OnDisable");
			}
		}

		internal void _Wake () {
			if (!_awoken) _Send ("Awake");
			_awoken = true;
			if (_enabled) _Send ("OnEnable");
		}

		// Messages are found by name whatever their access.
		internal MethodInfo _Method (string name) => GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		internal object _Send (string name, params object[] args) => _Method (name)?.Invoke (this, BindingFlags.DoNotWrapExceptions, null, args, null);
	}

	public class MonoBehaviour : Behaviour {
		// Runs the named method to its first yield at once; the frame loop resumes it.
		public void StartCoroutine (string methodName) {
			var c = new Coroutine { owner = this, routine = (IEnumerator)_Send (methodName), frame = Engine._frameCount };
			if (c.routine.MoveNext ()) Engine._coroutines.Add (c);
		}
	}

	internal class Coroutine {
		public MonoBehaviour owner;
		public IEnumerator routine;
		public int frame;
	}

	public class WaitForSeconds (float seconds) {
		internal float _until = Time.time + seconds;
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
	}

	public static class Application {
		public static AsyncOperation LoadLevelAsync (string name) {
			if (!Engine.scenes.ContainsKey (name)) {
				Debug.LogError ("Level '" + name + "' couldn't be loaded: the host has no such scene");
				return null;
			}
			Engine._loading = name;
			return Engine._loadingOperation = new AsyncOperation ();
		}
	}

	public static class Time {
		public static float time { get; internal set; }
		/// <summary>
		/// Fixed at 0.02 s, unlike Unity, where deltaTime is the measured length of the last frame.
		/// </summary>
		public static float deltaTime => 0.02f;
	}

	/// <summary>
	/// Only these keys exist here, unlike Unity's much larger KeyCode, so the key names typed to
	/// Program must be among them.
	/// </summary>
	public enum KeyCode { Space, UpArrow, DownArrow, RightArrow, LeftArrow, A, D, E, Q, S, W }

	public static class Input {
		public static bool GetKey (KeyCode key) => Engine._held.Contains (key);
		public static bool GetKeyDown (KeyCode key) => Engine._down.Contains (key);
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);
		public static void LogError (object message) => Console.Error.WriteLine (message);
	}

	public enum HideFlags { None, HideAndDontSave }

	public class RequireComponent (Type type) : Attribute {
		public Type type = type;
	}

	public class AddComponentMenu (string menuName) : Attribute {
	}

	public class ExecuteInEditMode : Attribute {
	}
}
