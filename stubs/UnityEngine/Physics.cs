// Plain stand-in for the Unity engine's camera and physics: Camera, Collider, BoxCollider, CharacterController, Physics raycasts (Unity cannot be had here).
using System.Linq;

namespace UnityEngine
{
	// Orthographic only, looking along +z from transform.position; screen (0,0) is bottom-left.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var g in Engine.objects)
				{
					if (!g.inScene || !g.activeInHierarchy) continue;
					var c = g.GetComponent<Camera>();
					if (c is null || !c.enabled) continue;
					if (g.tag == "MainCamera") return c;
					first ??= c;
				}
				return first;
			}
		}
		float Unit => 2f * orthographicSize / (rect.height * Screen.height);	// world units per pixel
		Vector3 Mid => new Vector3((rect.x + rect.width / 2f) * Screen.width, (rect.y + rect.height / 2f) * Screen.height, 0f);
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position, m = Mid;
			return new Vector3(m.x + (p.x - c.x) / Unit, m.y + (p.y - c.y) / Unit, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 c = transform.position, m = Mid;
			return new Ray(new Vector3(c.x + (s.x - m.x) * Unit, c.y + (s.y - m.y) * Unit, c.z), new Vector3(0f, 0f, 1f));
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		internal virtual Vector3 Center => Vector3.zero;
		internal virtual Vector3 Size => Vector3.one;
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, z = Vector3.Scale(s, Size);
				return new Bounds(transform.position + Vector3.Scale(s, Center), new Vector3(System.Math.Abs(z.x), System.Math.Abs(z.y), System.Math.Abs(z.z)));
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 Size => size;
	}

	// A box (center, size) that Move stops on the top of solid colliders below it.
	public class CharacterController : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Vector3 Center => center;
		internal override Vector3 Size => size;
		public bool isGrounded { get; private set; }
		public void Move(Vector3 motion)
		{
			Bounds b = bounds;
			float land = float.NegativeInfinity;
			if (motion.y < 0)
				foreach (var c in Engine.Colliders())
				{
					if (c.isTrigger || c.transform.IsUnder(transform)) continue;
					Bounds o = c.bounds;
					float top = o.max.y;
					if (o.min.x < b.max.x && b.min.x < o.max.x && top <= b.min.y + 1e-4f && top >= b.min.y + motion.y && top > land) land = top;
				}
			isGrounded = land > float.NegativeInfinity;
			if (isGrounded) motion.y = land - b.min.y;
			transform.position += motion;
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
	}

	// A ray from the orthographic camera hits every enabled collider whose x,y box holds the ray's origin.
	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray) => Engine.Colliders().Select(c => (c, b: c.bounds))
			.Where(p => p.b.min.x <= ray.origin.x && ray.origin.x <= p.b.max.x && p.b.min.y <= ray.origin.y && ray.origin.y <= p.b.max.y)
			.Select(p => new RaycastHit { collider = p.c, point = new Vector3(ray.origin.x, ray.origin.y, ray.direction.z < 0 ? p.b.max.z : p.b.min.z) }).ToArray();
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			var hits = RaycastAll(ray).OrderBy(h => h.point.z * ray.direction.z).ToArray();
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
	}
}
