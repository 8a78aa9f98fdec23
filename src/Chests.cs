/*
 * Shop panel that sells one chest or ten for gems. Start prints the prices and wires both buttons
 * to Buy. Buy spends gems, adds chest items and pulses the bought chest, or opens the bank when
 * gems fall short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Chests : MonoBehaviour 
{
	public Button buy1;
	public Button buy10;
	public GameObject chest1;
	public GameObject chest10;
	public Text chest1Price;
	public Text chest10Price;

	void Start()
	{		
		if(chest1Price != null) chest1Price.text = Backend.ChestPrice + ""; //Вывод цены сундука
		// Ten chests cost nine single prices; for example, 50 each gives 450.
		if(chest10Price != null) chest10Price.text = (Backend.ChestPrice*9) + ""; //Вывод цены сундука * 9 = цена сундуков 10шт
		
		buy1.onClick.AddListener(()=>Buy(1));
		buy10.onClick.AddListener(()=>Buy(10));
	}

	IEnumerator Animate(GameObject chest)
	{
		float t = 0;

		while(t < 1)
		{
			t += Time.deltaTime * 2;

			// Scale is 0.5 × (1 + 0.1·sin(πt)), which peaks at 0.55 when t = 0.5.
			chest.transform.localScale = Vector3.one * (1 + Mathf.Sin(t * Mathf.PI) * 0.1f) * 0.5f;

			yield return new WaitForFixedUpdate();
		}
	}

	void Buy(int count)
	{
		int cost = count == 10 ? (Backend.ChestPrice*9) : Backend.ChestPrice;

		if(Backend.GetInt("Gems", 0) >= cost)
		{
			Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - cost);
			GameEvents.Event("spend_hard", cost.ToString(), "bank_chest", ""); //расходы на сундуки в магазине

			GameField.instance.Sfx("order");

			for(int i = 0; i < count; i++)
			{
				GameField.instance.AddItem("chest", false);
			}

			// Stops any running pulse before starting a new one.
			StopAllCoroutines();
			
			StartCoroutine(Animate(count == 10 ? chest10 : chest1));
		}
		else
		{
			Bank.Show(1);
			GameField.instance.Message("notenoughgems");	
		}
	}
	
	void Update()
	{
			
	}
}
