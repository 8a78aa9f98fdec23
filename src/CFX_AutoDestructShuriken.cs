/*
 * Checks twice a second whether the particle system and its children still have any living
 * particles; when none remain, it either deactivates or destroys the object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// CFX_AutoDestructShuriken (Tasharen/Shuriken)
/// Automatically destroy the gameobject if all particles have expired
/// </summary>

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;		//Destroy gameObject or disable it ?
	
	void OnEnable()
    {
		// Started on every enable, so a deactivated object that is reused resumes checking.
		StartCoroutine("CheckIfAlive");
	}
	
	//Check every 0.5s the existance of particle emitter
	IEnumerator CheckIfAlive ()
	{
		ParticleSystem ps = this.GetComponent<ParticleSystem>();
		
		while(ps != null)
        {
            // The first check waits half a second, so the object is never removed sooner.
            yield return new WaitForSeconds(0.5f);
			//If there are no living particles, either deactive or destroy the object
			if(!ps.IsAlive(true))
			{
				if(OnlyDeactivate)
				{
					this.gameObject.SetActive(false);
				}
				else
				{
					GameObject.Destroy(this.gameObject);
				}
				break;
			}
		}
	}
}
