// Stand-in for the engine's UnityEngine.Object: null-equality of destroyed objects, Destroy, Find and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objectName = "";
		[NonSerialized] static int nextId;
		[NonSerialized] readonly int id = ++nextId;

		public virtual string name { get => objectName; set => objectName = value; }
		public int GetInstanceID() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";
		public override bool Equals(object o) => ReferenceEquals(this, o) || o == null && destroyed;
		public override int GetHashCode() => id;

		static bool IsNull(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object o) => Destroy(o, 0f);
		public static void Destroy(Object o, float t)
		{
			if (!IsNull(o)) Engine.destroyQueue.Add((o, Time.time + t));
		}
		public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			// Here a child object keeps its whole hierarchy because its root is marked. Unity
			// honours DontDestroyOnLoad only on root objects and warns otherwise.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => Engine.Find(type, false).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Find(typeof(T), false).Cast<T>().ToArray();

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return Clone(original, parent, worldPositionStays);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			var copy = Clone(original, parent, true);
			var t = copy as GameObject != null ? (copy as GameObject).transform : (copy as Component).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		static T Clone<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			var go = original as GameObject ?? (original as Component)?.gameObject;
			// Only a GameObject or a Component can be cloned here; any other Object, such as a
			// Texture2D or TextAsset, throws this exception, unlike Unity, which instantiates any
			// Object.
			if (go == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject root;
			Engine.loading++;
			try
			{
				root = CopyTree(go, map);
				foreach (var pair in map.ToArray()) CopyFields(pair.Key, pair.Value, map);
				root.name = go.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, worldPositionStays);
			}
			finally { Engine.loading--; }
			Engine.Activate(root);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, src.transform.GetType() == typeof(RectTransform) ? new[] { typeof(RectTransform) } : new Type[0]);
			dst.activeSelfField = src.activeSelfField;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(copy, false);
				map[c] = copy;
			}
			foreach (var child in src.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
			return dst;
		}

		static readonly Type stopType = typeof(Component);

		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			if (src is GameObject) return;
			if (src is Behaviour b) ((Behaviour)dst).enabledField = b.enabledField;
			for (var t = src.GetType(); t != null && t != stopType && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine ? f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType) : !Serialization.IsSerialized(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, engine));
				}
			}
		}

		internal static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
		{
			switch (v)
			{
				// A null string, array, list or [Serializable] class stays null in the copy,
				// whereas Unity's serializer gives the clone an empty string, an empty collection
				// or a new instance.
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case UnityEventBase e: return e.Clone(map);
				case Array a:
					var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, engine), i);
					return na;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l) nl.Add(CopyValue(x, map, engine));
					return nl;
			}
			var type = v.GetType();
			if (type.IsPrimitive || type.IsEnum) return v;
			if (!Serialization.IsUserSerializable(type)) return engine || type.IsValueType ? v : null;
			var copy = Activator.CreateInstance(type, true);
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (Serialization.IsSerialized(f)) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
			return copy;
		}
	}

	static class Serialization
	{
		public static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
			return IsUserSerializable(t);
		}

		public static bool IsUserSerializable(Type t) =>
			t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

		// The engine's defaults for a new object: serialized strings "", arrays and lists empty, [Serializable] classes made.
		public static void SetDefaults(object o, int depth = 0)
		{
			// Filling stops after eight nested levels, where Unity's serialization depth limit is
			// ten.
			if (depth > 7) return;
			for (var t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f) || f.GetValue(o) != null) continue;
					var ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType) f.SetValue(o, Activator.CreateInstance(ft));
					else if (IsUserSerializable(ft) && !ft.IsValueType)
					{
						var v = Activator.CreateInstance(ft, true);
						SetDefaults(v, depth + 1);
						f.SetValue(o, v);
					}
				}
		}
	}
}
