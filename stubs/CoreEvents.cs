// Stand-in for the engine's UnityEngine.Events: actions and events with run-time and persistent (scene-made) listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		// Listeners made with the scene (persistent) are copied by Instantiate, pointed at the copies; run-time ones are not.
		protected List<Delegate> persistent = new List<Delegate>();
		protected List<Delegate> runtime = new List<Delegate>();

		public void RemoveAllListeners() => runtime.Clear();
		protected Delegate[] Calls => persistent.Concat(runtime).ToArray();

		internal UnityEventBase Clone(Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType());
			foreach (var d in persistent)
				copy.persistent.Add(d.Target is Object o && map.TryGetValue(o, out var m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => runtime.Add(call);
		public void RemoveListener(UnityAction call) => runtime.Remove(call);
		// Host-facing: a listener set up with the scene.
		public void AddPersistentListener(UnityAction call) => persistent.Add(call);
		public void Invoke() { foreach (UnityAction a in Calls) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => runtime.Add(call);
		public void RemoveListener(UnityAction<T0> call) => runtime.Remove(call);
		public void AddPersistentListener(UnityAction<T0> call) => persistent.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
	}
}
