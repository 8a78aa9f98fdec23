// Stand-in for the engine's Canvas, CanvasGroup, RectTransformUtility and GraphicRaycaster: UI coordinates are screen pixels, later in hierarchy order is drawn on top.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		// Canvases draw by sorting order (a nested one only when it overrides the sorting), then in hierarchy order.
		public bool overrideSorting;
		public int sortingOrder;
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
			List<(GameObject, int)> hits = new List<(GameObject, int)>();
			Collect(transform, eventData.position, this, this, 0, hits);
			for (int i = hits.Count - 1; i >= 0; i--)
				resultAppendList.Add(new RaycastResult { gameObject = hits[i].Item1 });
		}

		// Every canvas with an enabled raycaster, as the event system sees the point: topmost first.
		internal static List<GameObject> RaycastAll(Vector2 point)
		{
			List<(GameObject, int)> hits = new List<(GameObject, int)>();
			foreach (Transform root in Engine.roots.ToArray())
				Collect(root, point, null, null, 0, hits);
			List<GameObject> drawn = hits.Select((h, i) => (h.Item1, h.Item2, i)).OrderBy(h => h.Item2).ThenBy(h => h.i).Select(h => h.Item1).ToList();
			drawn.Reverse();
			return drawn;
		}

		// Walks the active objects in drawing order (pre-order). A graphic counts for the raycaster of its nearest Canvas;
		// an enabled CanvasGroup that does not block raycasts hides its whole subtree.
		static void Collect(Transform t, Vector2 point, GraphicRaycaster owner, GraphicRaycaster only, int order, List<(GameObject, int)> hits)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelf || Blocks(go)) return;
			Canvas canvas = go.GetComponent<Canvas>();
			if (canvas != null)
			{
				if (owner == null || canvas.overrideSorting) order = canvas.sortingOrder;
				owner = go.GetComponent<GraphicRaycaster>();
				if (only != null && owner != only) return;
			}
			if (owner != null && owner.enabled)
				foreach (Graphic g in go.GetComponents<Graphic>())
					if (g.enabled && g.raycastTarget && Holds(g.rectTransform, point))
					{
						hits.Add((go, order));
						break;
					}
			foreach (Transform child in t)
				Collect(child, point, owner, only, order, hits);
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
