// Stand-in for the engine's Animator and Animation: they keep parameters and the played state; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash;
		public int shortNameHash;
		public float length;
	}

	public class Animator : Behaviour
	{
		// The stand-in has no controller asset: a parameter exists from the first time it is set, with its type's default.
		[NonSerialized] readonly Dictionary<string, (AnimatorControllerParameterType type, object value)> values = new Dictionary<string, (AnimatorControllerParameterType, object)>();
		[NonSerialized] string state = "";

		public AnimatorControllerParameter[] parameters => values.Select(p => new AnimatorControllerParameter { name = p.Key, type = p.Value.type }).ToArray();

		void Set(string name, AnimatorControllerParameterType type, object value)
		{
			if (!values.TryGetValue(name, out var p) || p.type == type) values[name] = (type, value);
		}

		public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value);
		public bool GetBool(string name) => values.TryGetValue(name, out var p) && p.value is bool b && b;
		public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
		public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
		public void SetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, true);
		public void ResetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, false);

		public void Play(string stateName) => state = stateName;
		public void StopPlayback() { }
		// Play switches the state at once here, so there is nothing to evaluate.
		public void Update(float deltaTime) { }
		// No clips here, so a state lasts no time.
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			new AnimatorStateInfo { shortNameHash = StringToHash(state), fullPathHash = StringToHash("Base Layer." + state) };

		// CRC-32 of the UTF-8 name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int i = 0; i < 8; i++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			return (int)~crc;
		}
	}

	public class Animation : Behaviour
	{
		[NonSerialized] bool playing;
		public bool isPlaying => playing;
		public bool Play() => playing = true;
		public void Stop() => playing = false;
	}
}
