/*
 * Empty component; its Start and Update callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharacterPack : MonoBehaviour 
{	
	void Start()
	{
		
	}

	void Update()
	{
			
	}
}
