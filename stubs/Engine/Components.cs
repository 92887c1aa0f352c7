// Stand-in for the Unity engine's built-in components and assets: renderers, textures, sprites,
// meshes, the animator, cameras, and physics reduced to axis-aligned boxes (Raycast, trigger enter
// and exit on the fixed step; a Rigidbody only keeps its settings and the velocity AddForce adds).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture {
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class Material : Object {
		public Texture mainTexture;
	}

	public class Renderer : Component {
		Material instance;
		public bool enabled = true;
		public Material sharedMaterial;
		public Material material { get { return instance ?? (instance = new Material()); } set { instance = value; } }
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class LineRenderer : Renderer {
		Vector3[] points = new Vector3[0];
		public float startWidth, endWidth;
		public int positionCount { get { return points.Length; } }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { Array.Resize(ref points, count); }
		public void SetPositions(Vector3[] positions) { Array.Copy(positions, points, Math.Min(positions.Length, points.Length)); }
		public Vector3 GetPosition(int index) { return points[index]; }
	}

	public class Mesh : Object {
		Vector2[] uvs = new Vector2[0];
		/// <summary>A copy, as in Unity.</summary>
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour {
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public RuntimeAnimatorController runtimeAnimatorController;
		public bool applyRootMotion;
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public class Camera : Behaviour { }

	public class PhysicMaterial : Object { }

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112 }

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component {
		public bool useGravity = true;
		public float mass = 1;
		public RigidbodyConstraints constraints;
		public Vector3 velocity;
		public void AddForce(Vector3 force, ForceMode mode) {
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) force = force / mass;
			velocity += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
		}
	}

	public abstract class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public PhysicMaterial sharedMaterial;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal abstract Vector3 Extents { get; }
		internal Vector3 Center { get { return transform.position + center; } }
		internal Vector3 HalfSize { get { return Vector3.Scale(Extents, transform.lossyScale); } }
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		internal override Vector3 Extents { get { return size / 2; } }
	}

	/// <summary>Upright (along y); taken as its bounding box.</summary>
	public class CapsuleCollider : Collider {
		public float radius = 0.5f, height = 2;
		internal override Vector3 Extents { get { return new Vector3(radius, Math.Max(height / 2, radius), radius); } }
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics {
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		static List<Collider> Colliders() { return Engine.Live().OfType<Collider>().Where(c => c.enabled).ToList(); }

		/// <summary>The nearest box the ray enters within maxDistance; a box the ray starts inside is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit { distance = float.MaxValue };
			Vector3 d = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
			foreach (Collider c in Colliders()) {
				Vector3 lo = c.Center - c.HalfSize, hi = c.Center + c.HalfSize;
				float[] min = { lo.x, lo.y, lo.z }, max = { hi.x, hi.y, hi.z };
				float near = float.MinValue, far = float.MaxValue;
				for (int i = 0; i < 3; i++) {
					if (Math.Abs(dir[i]) < 1e-7f) {
						if (o[i] < min[i] || o[i] > max[i]) far = -1;
						continue;
					}
					float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near < 0 || near > far || near > maxDistance || near >= hit.distance) continue;
				hit = new RaycastHit { point = origin + near * d, distance = near, collider = c };
			}
			return hit.collider != null;
		}

		/// <summary>Sends OnTriggerEnter and OnTriggerExit to both objects when a trigger's box starts or stops overlapping another box, as Unity does when one of them has a Rigidbody.</summary>
		internal static void Step() {
			List<Collider> all = Colliders();
			var now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || ra == rb) continue;
					Vector3 gap = a.Center - b.Center, reach = a.HalfSize + b.HalfSize;
					if (Math.Abs(gap.x) < reach.x && Math.Abs(gap.y) < reach.y && Math.Abs(gap.z) < reach.z) now.Add(Tuple.Create(a, b));
				}
			}
			foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter");
			foreach (var pair in touching.Where(p => !now.Contains(p) && all.Contains(p.Item1) && all.Contains(p.Item2)).ToList()) Notify(pair, "OnTriggerExit");
			touching = now;
		}

		static void Notify(Tuple<Collider, Collider> pair, string message) {
			Engine.SendTo(pair.Item1.gameObject.components, message, pair.Item2);
			Engine.SendTo(pair.Item2.gameObject.components, message, pair.Item1);
		}

		internal static void Reset() { touching.Clear(); }
	}
}
