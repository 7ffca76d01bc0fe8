// Stand-in for the Unity engine, not Unity: vectors, bodies, box colliders, a camera that runs its effects
// without pixels, the UI image and the analytics SDK, which prints a line a call. Only what is called.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public struct Vector2 (float x, float y) {
		public float x = x, y = y;
	}

	public struct Vector3 (float x, float y, float z) {
		public float x = x, y = y, z = z;
		public static readonly Vector3 zero = new (0, 0, 0), up = new (0, 1, 0);
		public static readonly Vector3 right = new (1, 0, 0), forward = new (0, 0, 1);

		public float this[int i] => i == 0 ? x : i == 1 ? y : z;
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		internal static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public override string ToString () => string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Vector4 (float x, float y, float z, float w) {
		public float x = x, y = y, z = z, w = w;
	}

	public struct Quaternion (float x, float y, float z, float w) {
		public float x = x, y = y, z = z, w = w;
		public static readonly Quaternion identity = new (0, 0, 0, 1);

		static Quaternion AngleAxis (float degrees, Vector3 axis) {
			float half = degrees * Mathf.Deg2Rad / 2, s = (float)Math.Sin (half);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos (half));
		}

		// Degrees about z, then x, then y.
		public static Quaternion Euler (Vector3 euler) =>
			AngleAxis (euler.y, Vector3.up) * AngleAxis (euler.x, Vector3.right) * AngleAxis (euler.z, Vector3.forward);

		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator * (Quaternion a, Quaternion b) =>
			new Quaternion (a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			var u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2;
			return v + t * q.w + Vector3.Cross (u, t);
		}
	}

	public struct Color (float r, float g, float b, float a) {
		public float r = r, g = g, b = b, a = a;
	}

	public static class Mathf {
		public const float Deg2Rad = (float)Math.PI / 180;
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
	}

	public static class Random {
		static readonly System.Random _random = new System.Random ();
		public static float Range (float min, float max) => min + (max - min) * (float)_random.NextDouble ();
	}

	public class Rigidbody : Component {
		public bool useGravity = true;
		public Vector3 velocity, angularVelocity;

		public void AddTorque (Vector3 torque) => angularVelocity = angularVelocity + torque * Time.deltaTime;
		public void MovePosition (Vector3 position) => transform.position = position;
		public void MoveRotation (Quaternion rotation) => transform.rotation = rotation;

		/// <summary>
		/// Bodies pass through colliders here, unlike Unity, where they collide.
		/// </summary>
		internal void _Step () {
			if (useGravity) velocity = velocity + new Vector3 (0, -9.81f, 0) * Time.deltaTime;
			transform.position = transform.position + velocity * Time.deltaTime;
			transform.rotation = Quaternion.Euler (angularVelocity * (Time.deltaTime / Mathf.Deg2Rad)) * transform.rotation;
		}
	}

	// An axis-aligned box of size at the object's position.
	public class Collider : Component {
		public Vector3 size = new (1, 1, 1);
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public static class Physics {
		// The nearest hit of the active colliders on the mask's layers, within maxDistance.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask) {
			// Unlike Unity, which ignores colliders that contain the origin and measures in world
			// units, a box around the origin is hit at distance 0 here. Distances also count
			// lengths of direction, which is not normalized.
			hit = new RaycastHit { distance = maxDistance };
			foreach (var c in Object.FindObjectsOfType<Collider> ()) {
				if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
				float near = 0, far = hit.distance;
				for (int i = 0; i < 3; i++) {
					float low = (c.transform.position[i] - c.size[i] / 2 - origin[i]) / direction[i];
					float high = (c.transform.position[i] + c.size[i] / 2 - origin[i]) / direction[i];
					near = Math.Max (near, Math.Min (low, high));
					far = Math.Min (far, Math.Max (low, high));
				}
				if (near <= far) hit = new RaycastHit { collider = c, distance = near };
			}
			return hit.collider != null;
		}
	}

	public struct LayerMask {
		public static int NameToLayer (string layerName) => Engine.layers.TryGetValue (layerName, out int layer) ? layer : -1;
	}

	public class Camera : Behaviour {
		public RenderTexture targetTexture;

		/// <summary>
		/// Any enabled camera is taken here, unlike Unity, which takes the first enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectsOfType<Camera> ().FirstOrDefault (c => c.enabled);

		// Each enabled effect of the object renders into a new texture, the last one into targetTexture.
		internal void _Render () {
			var effects = gameObject._components.OfType<Behaviour> ().Where (b => b.enabled && b._Method ("OnRenderImage") != null).ToList ();
			var source = new RenderTexture ();
			for (int i = 0; i < effects.Count; i++) {
				RenderTexture destination = i == effects.Count - 1 ? targetTexture : new RenderTexture ();
				effects[i]._Send ("OnRenderImage", source, destination);
				source = destination;
			}
		}
	}

	public class MeshRenderer : Component {
		public Material material;
	}

	public class Shader : Object {
		public bool isSupported = true;
	}

	public class Material (Shader shader) : Object {
		public Shader shader = shader;
		public readonly Dictionary<string, object> values = new ();

		public void SetFloat (string propertyName, float value) => values[propertyName] = value;
		public void SetTexture (string propertyName, Texture value) => values[propertyName] = value;
		public void SetVector (string propertyName, Vector4 value) => values[propertyName] = value;
	}

	public class Texture : Object {
	}

	// Holds no pixels: a blit records what it was made from.
	public class RenderTexture : Texture {
		public Texture source;
		public Material material;
	}

	public static class Graphics {
		public static void Blit (Texture source, RenderTexture dest, Material mat = null) {
			// A null destination records nothing, unlike Unity, which blits to the screen.
			if (dest == null) return;
			dest.source = source;
			dest.material = mat;
		}
	}

	public static class SystemInfo {
		public static bool supportsImageEffects = true;
		/// <summary>
		/// This is the host's machine name, unlike Unity, which reports the device model.
		/// </summary>
		public static string deviceModel = Environment.MachineName;
	}
}

namespace UnityEngine.UI {
	public class Image : MonoBehaviour {
		public Color color = new (1, 1, 1, 1);
	}
}

namespace UnityEngine.Cloud.Analytics {
	public static class UnityAnalytics {
		public static void StartSDK (string appId) => Console.WriteLine ("UnityAnalytics.StartSDK " + appId);

		public static void CustomEvent (string customEventName, IDictionary<string, object> eventData) =>
			Console.WriteLine ("UnityAnalytics.CustomEvent " + customEventName + " " + string.Join (", ", eventData.Select (p => p.Key + "=" + p.Value)));
	}
}
