/*
 * Stops a looping particle system, children included, a set time after each enable, and halts any
 * CFX_Demo_Translate movement on the same object.
 */
using UnityEngine;

/// <summary>
/// CFX_AutoStopLoopedEffect (used to stop looping particle after time)
/// </summary>

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;   	//Effect duration

	private float _duration;

	void OnEnable()
	{
		// Re-enabling restarts the countdown.
		_duration = effectDuration;
	}

	//Stop playing particles after effectDuration
	void Update()
	{
		// Once the countdown passes zero, nothing more runs until the next enable.
		if(_duration > 0)
		{
			_duration -= Time.deltaTime;
			if(_duration <= 0)
			{
                GetComponent<ParticleSystem>().Stop(true);
				CFX_Demo_Translate ctranslate = gameObject.GetComponent<CFX_Demo_Translate>();
				if(ctranslate != null){
					ctranslate.enabled = false;
				}
			}
		}
	}
}
