// Stand-in for the engine's mouse input module, for the host: a press, moves and a release become the mouse state in Input
// and the pointer enter/exit/down/up/click events the engine's event system sends to the objects' handlers.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class PointerInput
	{
		static readonly PointerEventData data = new PointerEventData(null);
		static GameObject hovered;
		static GameObject pressed;

		// Centre of the object's screen rectangle (its position when it has no RectTransform).
		public static Vector2 CenterOf(GameObject go)
		{
			RectTransform rt = go.transform as RectTransform;
			if (rt == null) return go.transform.position;
			Rect r = rt.WorldRect;
			return new Vector2(r.x + r.width / 2f, r.y + r.height / 2f);
		}

		// The topmost object that takes raycasts at the point, null when none.
		public static GameObject HitAt(Vector2 point)
		{
			List<GameObject> hits = GraphicRaycaster.RaycastAll(point);
			return hits.Count > 0 ? hits[0] : null;
		}

		// The mouse goes to the point; exit and enter go to what the raycast there hits.
		public static void MoveTo(Vector2 point) => Move(point, HitAt(point));

		// The mouse goes to the object's centre and over the object.
		public static void MoveTo(GameObject target) => Move(CenterOf(target), target);

		// Button down over the object (after the move onto it): pointer down to the first handler from it upwards.
		public static void Press(GameObject target)
		{
			MoveTo(target);
			Down();
		}

		public static void Press(Vector2 point)
		{
			MoveTo(point);
			Down();
		}

		// Button up: pointer up to the pressed object, then a click when the pointer is over it still.
		public static void Release()
		{
			Input.SetMouseButton(0, false);
			GameObject press = Live(pressed);
			pressed = null;
			if (press == null) return;
			Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
			if (press == HandlerOf<IPointerClickHandler>(hovered))
				Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
		}

		static void Down()
		{
			Input.SetMouseButton(0, true);
			pressed = null;
			for (Transform t = hovered != null ? hovered.transform : null; t != null && pressed == null; t = t.parent)
				if (Execute<IPointerDownHandler>(t.gameObject, h => h.OnPointerDown(data)))
					pressed = t.gameObject;
			if (pressed == null)
				pressed = HandlerOf<IPointerClickHandler>(hovered);
		}

		// Exit goes to the old object and its parents below the common parent, then enter to the new one and its parents.
		static void Move(Vector2 point, GameObject target)
		{
			Input.SetMousePosition(point);
			data.position = point;
			hovered = Live(hovered);
			if (target == hovered) return;
			Transform common = null;
			for (Transform a = hovered != null ? hovered.transform : null; a != null && common == null; a = a.parent)
				for (Transform b = target != null ? target.transform : null; b != null; b = b.parent)
					if (a == b)
					{
						common = a;
						break;
					}
			for (Transform t = hovered != null ? hovered.transform : null; t != null && t != common; t = t.parent)
				Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			hovered = target;
			for (Transform t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
				Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
		}

		// An object left from before Engine.Reset is no longer there.
		static GameObject Live(GameObject go) => go != null && Engine.objects.Contains(go) ? go : null;

		static GameObject HandlerOf<T>(GameObject go)
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (T h in Handlers<T>(t.gameObject))
					return t.gameObject;
			return null;
		}

		static bool Execute<T>(GameObject go, Action<T> send)
		{
			T[] handlers = Handlers<T>(go);
			foreach (T h in handlers)
				send(h);
			return handlers.Length > 0;
		}

		// Only enabled behaviours on active objects take events.
		static T[] Handlers<T>(GameObject go)
		{
			List<T> list = new List<T>();
			foreach (Component c in go.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
					list.Add(h);
			return list.ToArray();
		}
	}
}
