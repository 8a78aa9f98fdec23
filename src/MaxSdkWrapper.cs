/*
 * An empty component with only a blank constructor and no state.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class MaxSdkWrapper : MonoBehaviour
{
	public MaxSdkWrapper()
	{
	}
}
