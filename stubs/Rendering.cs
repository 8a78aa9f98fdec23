// Stand-in for the engine's renderers, materials, TextMesh and colliders: state only, nothing is drawn.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		// No meshes here: the bounds are what the scene gives.
		public Bounds bounds;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Material : Object
	{
		public Material(Material source) { if (source != null) name = source.name; }
		// Nothing is drawn, so shader properties are not kept.
		public void SetInt(string name, int value) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	// A box of the given size around the object's position plus center, as a BoxCollider.
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			Vector3 c = transform.position + center;
			float near = 0f, far = maxDistance;
			if (!Slab(ray.origin.x, ray.direction.x, c.x, size.x, ref near, ref far) || !Slab(ray.origin.y, ray.direction.y, c.y, size.y, ref near, ref far)
				|| !Slab(ray.origin.z, ray.direction.z, c.z, size.z, ref near, ref far))
				return false;
			hitInfo.distance = near;
			hitInfo.point = ray.origin + ray.direction * near;
			return true;
		}

		static bool Slab(float o, float d, float c, float s, ref float near, ref float far)
		{
			if (Math.Abs(d) < 1e-6f) return Math.Abs(o - c) <= s / 2;
			float t1 = (c - s / 2 - o) / d, t2 = (c + s / 2 - o) / d;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum CompareFunction { NotEqual = 6 }
}
