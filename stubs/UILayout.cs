// Stand-in for the engine's GridLayoutGroup: places the active children in cells from the upper left corner, row by row, each frame.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The engine's padding, start corner, start axis and child alignment are absent: cells always
	/// begin at the rect's upper left.
	/// </summary>
	public class GridLayoutGroup : UIBehaviour
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing = Vector2.zero;
		public Constraint constraint = Constraint.Flexible;
		public int constraintCount = 2;

		void LateUpdate()
		{
			RectTransform rt = transform as RectTransform;
			int count = 0;
			foreach (Transform child in transform)
				if (child.gameObject.activeSelf && child is RectTransform) count++;
			if (rt == null || count == 0) return;
			int columns;
			if (constraint == Constraint.FixedColumnCount)
				columns = constraintCount;
			else if (constraint == Constraint.FixedRowCount)
				columns = (count + constraintCount - 1) / constraintCount;
			else
				columns = (int)System.Math.Floor((rt.rect.width + spacing.x + 0.001f) / (cellSize.x + spacing.x));
			columns = System.Math.Max(1, columns);
			Rect area = rt.rect;
			int i = 0;
			foreach (Transform child in transform)
			{
				RectTransform c = child as RectTransform;
				if (c == null || !child.gameObject.activeSelf) continue;
				float left = area.x + (i % columns) * (cellSize.x + spacing.x);
				float top = area.y + area.height - (i / columns) * (cellSize.y + spacing.y);
				c.sizeDelta = cellSize;
				c.anchoredPosition = new Vector2(left + c.pivot.x * cellSize.x, top - (1f - c.pivot.y) * cellSize.y);
				i++;
			}
		}
	}
}
