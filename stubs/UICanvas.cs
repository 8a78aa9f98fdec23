// Stand-in for the engine's Canvas, CanvasGroup, RectTransformUtility and GraphicRaycaster: UI coordinates are screen pixels, later in hierarchy order is drawn on top.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}

	public sealed class CanvasGroup : Behaviour
	{
		public bool interactable = true;
		public bool blocksRaycasts = true;
		float m_Alpha = 1f;

		public float alpha
		{
			get => m_Alpha;
			set => m_Alpha = System.Math.Clamp(value, 0f, 1f);
		}
	}

	public static class RectTransformUtility
	{
		// UI world coordinates are screen pixels here, whichever camera is given.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour
	{
		// Adds the objects of this canvas whose graphic takes raycasts and holds the point, topmost first.
		public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (!gameObject.activeInHierarchy) return;
			for (Transform t = transform.parent; t != null; t = t.parent)
				if (Blocks(t.gameObject)) return;
			List<GameObject> hits = new List<GameObject>();
			Collect(transform, eventData.position, this, this, hits);
			for (int i = hits.Count - 1; i >= 0; i--)
				resultAppendList.Add(new RaycastResult { gameObject = hits[i] });
		}

		// Every canvas with an enabled raycaster, as the event system sees the point: topmost first.
		internal static List<GameObject> RaycastAll(Vector2 point)
		{
			List<GameObject> hits = new List<GameObject>();
			foreach (Transform root in Engine.roots.ToArray())
				Collect(root, point, null, null, hits);
			hits.Reverse();
			return hits;
		}

		// Walks the active objects in drawing order (pre-order). A graphic counts for the raycaster of its nearest Canvas;
		// an enabled CanvasGroup that does not block raycasts hides its whole subtree.
		static void Collect(Transform t, Vector2 point, GraphicRaycaster owner, GraphicRaycaster only, List<GameObject> hits)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelf || Blocks(go)) return;
			if (go.GetComponent<Canvas>() != null)
			{
				owner = go.GetComponent<GraphicRaycaster>();
				if (only != null && owner != only) return;
			}
			if (owner != null && owner.enabled)
				foreach (Graphic g in go.GetComponents<Graphic>())
					if (g.enabled && g.raycastTarget && Holds(g.rectTransform, point))
					{
						hits.Add(go);
						break;
					}
			foreach (Transform child in t)
				Collect(child, point, owner, only, hits);
		}

		static bool Blocks(GameObject go)
		{
			foreach (CanvasGroup g in go.GetComponents<CanvasGroup>())
				if (g.enabled && !g.blocksRaycasts) return true;
			return false;
		}

		static bool Holds(RectTransform rt, Vector2 p)
		{
			if (rt == null) return false;
			Rect r = rt.WorldRect;
			return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
		}
	}
}
