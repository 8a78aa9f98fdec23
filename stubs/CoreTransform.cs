// Stand-in for the engine's Transform and RectTransform: hierarchy, sibling order, position = parent position + local position.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[NonSerialized] Transform parentField;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void MoveTo(Transform other)
		{
			other.localPosition = localPosition;
			other.localRotation = localRotation;
			other.localScale = localScale;
			other.parentField = parentField;
			if (parentField != null) parentField.children[parentField.children.IndexOf(this)] = other;
			other.children.AddRange(children);
			foreach (var c in children) c.parentField = other;
		}

		public Transform parent { get => parentField; set => SetParent(value, true); }
		public Transform root => parentField == null ? this : parentField.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentField) return;
			bool was = gameObject.activeInHierarchy;
			var world = position;
			var worldRot = rotation;
			if (parentField != null) parentField.children.Remove(this); else Engine.roots.Remove(this);
			parentField = p;
			if (p != null) p.children.Add(this); else Engine.roots.Add(this);
			if (worldPositionStays)
			{
				position = world;
				rotation = worldRot;
			}
			if (Engine.loading > 0) return;
			bool now = gameObject.activeInHierarchy;
			if (!was && now) Engine.Activate(gameObject);
			else if (was && !now) Engine.Deactivate(gameObject);
		}

		List<Transform> Siblings => parentField != null ? parentField.children : Engine.roots;
		public int GetSiblingIndex() => Siblings.IndexOf(this);
		public void SetSiblingIndex(int index)
		{
			var s = Siblings;
			s.Remove(this);
			s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public bool IsChildOf(Transform p) => this == p || parentField != null && parentField.IsChildOf(p);

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 position
		{
			// Parents' rotation and scale are not applied to the position here, unlike Unity,
			// which rotates and scales the local position by every parent.
			get => parentField == null ? localPosition : parentField.position + localPosition;
			set => localPosition = parentField == null ? value : value - parentField.position;
		}
		public Quaternion rotation
		{
			get => parentField == null ? localRotation : parentField.rotation * localRotation;
			set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentField == null ? localScale : new Vector3(parentField.lossyScale.x * localScale.x, parentField.lossyScale.y * localScale.y, parentField.lossyScale.z * localScale.z);
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 forward => rotation * Vector3.forward;

		public void Translate(Vector3 translation) => Translate(translation, Space.Self);
		public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : rotation * translation;
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		/// <summary>
		/// Both conversions ignore rotation and scale and only subtract or add the position, unlike
		/// Unity.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 p) => p - position;
		public Vector3 TransformPoint(Vector3 p) => position + p;
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			// Anchors are ignored: anchoredPosition is just the local position, unlike Unity,
			// where it is measured from the anchors' reference point.
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		// The object's rectangle in screen pixels (UI coordinates are screen pixels here).
		public Rect WorldRect
		{
			get
			{
				var p = position;
				var s = lossyScale;
				var r = rect;
				return new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
			}
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			var r = WorldRect;
			corners[0] = new Vector3(r.x, r.y, 0);
			corners[1] = new Vector3(r.x, r.y + r.height, 0);
			corners[2] = new Vector3(r.x + r.width, r.y + r.height, 0);
			corners[3] = new Vector3(r.x + r.width, r.y, 0);
		}
	}
}
