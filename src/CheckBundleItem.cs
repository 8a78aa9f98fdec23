/*
 * Component whose UpdateSlot method has an empty body.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CheckBundleItem: MonoBehaviour 
{
	Tile t;
	
	//в обновление элемента
	public void UpdateSlot()
	{		
		
		
	}

	
}
