// Stand-in for the engine add-ons the scripts use: IsoTools.IsoObject, Coffee.UIExtensions.UIShiny and the Vibration plug-in.
using System.Collections.Generic;
using UnityEngine;

namespace IsoTools
{
	public class IsoObject : MonoBehaviour
	{
		public Vector3 position;
	}
}

namespace Coffee.UIExtensions
{
	public class UIShiny : MonoBehaviour
	{
		float locationField;
		public float location { get => locationField; set => locationField = System.Math.Clamp(value, 0f, 1f); }
	}
}

// A device feature: each call is only recorded by name.
public static class Vibration
{
	public static readonly List<string> calls = new List<string>();
	public static void Init() => calls.Add("Init");
	public static void VibratePeek() => calls.Add("VibratePeek");
	public static void VibratePop() => calls.Add("VibratePop");
}
