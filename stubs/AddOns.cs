// Stand-in for the engine add-ons the scripts use: IsoTools.IsoObject, Coffee.UIExtensions.UIShiny and the Vibration plug-in.
using System.Collections.Generic;
using UnityEngine;

namespace IsoTools
{
	// The iso position (x, y across the ground, z up); setting it places the object on the screen by the iso world's
	// projection, here with tiles one unit wide: (x - y, (x + y) / 2 + z), keeping its own depth.
	public class IsoObject : MonoBehaviour
	{
		Vector3 isoPosition;
		public Vector3 position
		{
			get => isoPosition;
			set
			{
				isoPosition = value;
				transform.position = new Vector3(value.x - value.y, (value.x + value.y) / 2f + value.z, transform.position.z);
			}
		}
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
