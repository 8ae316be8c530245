// Stand-in for the Unity engine (UnityEngine), which cannot run here: box colliders, an
// orthographic camera looking along +z, and a raycast against the box colliders.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position + Vector3.Scale(scale, center), Vector3.Scale(scale, size));
			}
		}
	}

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5;

		/// <summary>
		/// The first enabled camera of an active object.
		/// </summary>
		public static Camera main
		{
			get
			{
				// Unity returns the first enabled camera tagged MainCamera; this stub ignores
				// tags.
				foreach (GameObject go in Scene.objects)
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.isActiveAndEnabled)
					{
						return cam;
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 screenPoint)
		{
			Vector3 p = transform.position;
			float aspect = (float)Screen.width / Screen.height;
			return new Vector3(
				p.x + (screenPoint.x / Screen.width - 0.5f) * orthographicSize * 2 * aspect,
				p.y + (screenPoint.y / Screen.height - 0.5f) * orthographicSize * 2,
				p.z + screenPoint.z);
		}

		public Ray ScreenPointToRay(Vector3 screenPoint)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0)), new Vector3(0, 0, 1));
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
		public float distance;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest enabled box collider of an active object that the ray (along +z) passes
		/// through.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Scene.objects)
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					Bounds b = box.bounds;
					if (!box.enabled || ray.origin.x < b.min.x || ray.origin.x > b.max.x || ray.origin.y < b.min.y || ray.origin.y > b.max.y || b.max.z < ray.origin.z)
					{
						continue;
					}
					// A box the ray starts inside is hit at distance 0, while Unity does not
					// report colliders that contain the origin; ray.direction is ignored.
					float distance = Mathf.Max(b.min.z - ray.origin.z, 0);
					if (!found || distance < hitInfo.distance)
					{
						found = true;
						hitInfo.collider = box;
						hitInfo.distance = distance;
						hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, ray.origin.z + distance);
					}
				}
			}
			return found;
		}
	}
}
