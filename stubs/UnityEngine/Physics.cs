// Stand-in for Unity's physics: raycasts against the world bounding boxes of active, enabled colliders;
// rigidbodies keep their state (a kinematic one no velocity) and the fixed step moves them by velocity
// and gravity, a falling one landing on the solid collider below it, with friction. No contact
// detection: the host sends the collision messages.

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1 }

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

		// The nearest hit; like Unity, a collider the ray starts inside is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit h, maxDistance) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			return found;
		}

		public static void Simulate(float step)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb.isKinematic) continue;
				rb.velocity += rb.pushed;
				rb.pushed = Vector3.zero;
				if (rb.useGravity) rb.velocity += gravity * step;
				Vector3 move = rb.velocity * step;
				if (move.y < 0) move.y = Landing(rb, move.y);
				rb.transform.position += move;
			}
		}

		// The one contact kept: a falling body with a solid collider stops on top of a solid collider below it, and
		// friction (Unity's default 0.6 times the vertical speed the contact takes) slows its sideways speed.
		static float Landing(Rigidbody rb, float fall)
		{
			Collider own = System.Array.Find(rb.GetComponents<Collider>(), c => !c.isTrigger && c.enabled);
			if (own == null) return fall;
			Bounds b = own.bounds;
			float stop = 0;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.isTrigger || !c.enabled || c.GetComponentInParent<Rigidbody>() == rb) continue;
				Bounds o = c.bounds;
				if (o.max.y <= b.min.y + 0.001f && o.max.y > b.min.y + fall && b.max.x > o.min.x && b.min.x < o.max.x && b.max.z > o.min.z && b.min.z < o.max.z)
				{
					fall = o.max.y - b.min.y;
					stop = -rb.velocity.y;
				}
			}
			if (stop > 0)
				rb.velocity = Vector3.MoveTowards(new Vector3(rb.velocity.x, 0, rb.velocity.z), Vector3.zero, 0.6f * stop);
			return fall;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		protected abstract Bounds LocalBounds { get; }

		// The local box's eight corners through the transform.
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds, w = new Bounds(transform.TransformPoint(l.min), Vector3.zero);
				for (int i = 0; i < 8; i++)
					w.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? l.min.x : l.max.x, (i & 2) == 0 ? l.min.y : l.max.y, (i & 4) == 0 ? l.min.z : l.max.z)));
				return w;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			Bounds b = bounds;
			if (!enabled || !gameObject.activeInHierarchy || b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > maxDistance)
				return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		protected override Bounds LocalBounds => new Bounds(center, size);
	}

	// Its shape is the bounds of its MeshFilter's mesh.
	public class MeshCollider : Collider
	{
		public bool convex;

		protected override Bounds LocalBounds
		{
			get
			{
				Mesh m = GetComponent<MeshFilter>() == null ? null : GetComponent<MeshFilter>().sharedMesh;
				return m == null ? new Bounds() : m.bounds;
			}
		}
	}

	// Forces change the velocity at the next fixed step (Force over one step); no rotation is simulated.
	public class Rigidbody : Component
	{
		public float mass = 1;
		[SerializeField] bool kinematic;
		public bool useGravity = true;
		public Vector3 velocity;
		public Vector3 centerOfMass;
		[System.NonSerialized] internal Vector3 pushed;

		// Only scripts move a kinematic body, so it keeps no velocity of its own for its next release.
		public bool isKinematic
		{
			get => kinematic;
			set { kinematic = value; if (value) velocity = pushed = Vector3.zero; }
		}

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
		public void MovePosition(Vector3 position) => this.position = position;
		public void MoveRotation(Quaternion rot) => rotation = rot;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			force /= mass;
			if (mode == ForceMode.Force) force *= Time.fixedDeltaTime;
			pushed += force;
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

		public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity;
	}

	public class Collision
	{
		public Collision(Collider collider) { this.collider = collider; }
		public Collider collider { get; }
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}
}
