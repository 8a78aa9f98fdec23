/*
 * Shows a reward reveal for a tile: Open picks one customer card and two order tiles, fills in the
 * sprites and labels, and in full-chest mode adds both orders to the field. Update then drives the
 * reveal. In chest mode, a first click that hits the chest collider opens the content and plays
 * the lid animation, and the next click hands the customer to the info panel and destroys the box.
 * In one-card mode the content shows at once, and a click after one second dismisses it. The
 * static instance is set in Start and cleared on dismissal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LootBox : MonoBehaviour
{
	/// <summary>
	/// Points at the open box; set in Start and set back to null when the box destroys itself.
	/// </summary>
	public static LootBox instance;

	private Collider col;
	public GameObject content;
	public GameObject chest;
	public Animation top;
	public SpriteRenderer[] loot;
	public GameObject[] cards;
	public SpriteRenderer[] lootp;
	public GameObject[] cardsp;
	public CanvasGroup tap;
	public TextMesh customerName;
	public TextMesh customerNameP;
	public TextMesh levelupOrders;
	public TextMesh levelupOrdersP;

	public GameObject customerNameObj;
	public GameObject customerNamePObj;

	/// <summary>
	/// Drives the tap hint. It grows at 2 per second; pulses show while it is below 3, and it
	/// resets to 0 once it reaches 10.
	/// </summary>
	private float tapScale = 0;
	/// <summary>
	/// Seconds since the box started updating; gates the tap hint (after 2 s) and the one-card
	/// dismiss (after 1 s).
	/// </summary>
	private float t = 0;
	/// <summary>
	/// Seconds the content has been visible; the name labels appear once it passes 1 s.
	/// </summary>
	private float t1 = 0;

	private SpriteCharacter _customer;

	// Start is called before the first frame update
	void Start()
	{
		col = GetComponentInChildren<Collider>();
		instance = this;
	}

	/// <summary>
	/// Needs at least one candidate customer and at least one order in t.container that passes the
	/// level and location filter, because the indexing below assumes both lists are non-empty.
	/// </summary>
	public void Open(GameField gf, Tile t, bool onlyOneCard, bool legendary=false)
	{
		//customer
		List<SpriteCharacter> customers = new List<SpriteCharacter>();
		// First choice is the character whose card equals the tile name; only the first match is
		// kept.
		foreach (var customer in gf.characters)
		{
			if (!string.IsNullOrEmpty(customer.card) && customer.card == t.name)
			{
				customers.Add(customer);
				break;
			}
		}

		if (customers.Count == 0)
		{
			if (!legendary)
			{
				// boardDroplist is read one character per drop, and each character is matched
				// against a character prefix. The cursor is kept under boardPrefix+"Drop"; e.g.
				// list "abc" with a stored cursor of 2 picks prefix "c" and stores 0 for the next
				// drop. A stored cursor past the end restarts at 0.
				if (gf.determinatedDrop && !string.IsNullOrEmpty(gf.boardDroplist))
				{
					int dropn = Backend.GetInt(gf.boardPrefix + "Drop", 0);

					if (dropn >= gf.boardDroplist.Length)
						dropn = 0;

					foreach (var customer in gf.characters)
					{
						if (customer.prefix == gf.boardDroplist[dropn].ToString())
							customers.Add(customer);
					}

					dropn++;
					if (dropn >= gf.boardDroplist.Length)
						dropn = 0;

					Backend.SetInt(gf.boardPrefix + "Drop", dropn);
				}

				// Fallback when there is no fixed drop list or no prefix matched: any collectable,
				// available character.
				if (customers.Count == 0)
				{
					foreach (var customer in gf.characters)
					{
						if (customer.CollectableAndAvailable())
							customers.Add(customer);
					}
				}
			}
			else
			{
				// Legendary boxes draw only from legendary characters and leave the drop cursor
				// untouched.
				foreach (var customer in gf.characters)
				{
					if (customer.legendary)
						customers.Add(customer);
				}
			}
		}
		// The integer Range excludes its upper bound, so r lies in 0..Count-1.
		int r = UnityEngine.Random.Range(0, customers.Count);


		//orders
		List<Tile> orders = new List<Tile>();
		int lvl = Backend.GetInt("Lvl", 0); //level
		int loc = Backend.GetInt("Location", 0); //location
		foreach (var o in t.container)
		{
			if (o.minLvlForOrder <= lvl && o.minLocation <= loc)
				orders.Add(o);
		}
		// The two orders are drawn independently, so both may be the same tile.
		int r1 = UnityEngine.Random.Range(0, orders.Count);
		int r2 = UnityEngine.Random.Range(0, orders.Count);

		_customer = customers[r];

		loot[1].sprite = customers[r].avatar;
		loot[0].sprite = orders[r1].GetComponent<Image>().sprite;
		loot[2].sprite = orders[r2].GetComponent<Image>().sprite;

		// Names start hidden; Update turns them on 1 s after the content is shown.
		if (customerNameObj != null)
			customerNameObj.SetActive(false);
		if (customerNamePObj != null)
			customerNamePObj.SetActive(false);

		if (customerName != null)
			customerName.text = LocalizedString.Localize(customers[r].name + "_name");
		if (customerNameP != null)
			customerNameP.text = LocalizedString.Localize(customers[r].name + "_name");

		if (levelupOrders != null)
			levelupOrders.text = "+" + customers[r].addOrders;
		if (levelupOrdersP != null)
			levelupOrdersP.text = "+" + customers[r].addOrders;

		// Only the full chest grants the two orders; one-card mode shows just the customer.
		if (!onlyOneCard)
		{
			gf.AddItem(orders[r1].name, false);
			gf.AddItem(orders[r2].name, false);
		}

		chest.SetActive(!onlyOneCard);

		loot[0].gameObject.SetActive(!onlyOneCard);
		loot[2].gameObject.SetActive(!onlyOneCard);
		cards[0].gameObject.SetActive(!onlyOneCard);
		// Legendary hides the normal centre card, and the alternative set below shows its own
		// centre card instead, but only when both alternative arrays have exactly three entries.
		cards[1].gameObject.SetActive(!legendary);
		cards[2].gameObject.SetActive(!onlyOneCard);

		if (cardsp.Length == 3 && lootp.Length == 3)
		{
			cardsp[0].gameObject.SetActive(false);
			cardsp[1].gameObject.SetActive(legendary);
			lootp[1].sprite = customers[r].avatar;
			cardsp[2].gameObject.SetActive(false);
		}

	}

	// Update is called once per frame
	void Update()
	{
		t += UnityEngine.Time.deltaTime;

		// Open activates the chest only when onlyOneCard is false, so this branch is the
		// full-chest flow.
		if (chest.activeSelf)
		{
			if (Input.GetMouseButtonDown(0))
			{
				// The first click must hit the chest collider within 100 units to open it; once
				// the content is open, a click anywhere dismisses.
				if (!content.activeSelf)
				{
					Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
					if (col.Raycast(ray, out RaycastHit hit, 100.0f))
					{
						GameField.instance.Sfx("order", 1f);
						content.SetActive(true);
						top.Play();
					}
				}
				else
				{
                    GameField.instance.customerInfo.Show(_customer, true);
                    Destroy(gameObject);
					instance = null;
				}
			}

			tapScale += UnityEngine.Time.deltaTime * 2;

			if (content.activeSelf)
			{
				t1 += UnityEngine.Time.deltaTime;

				if (t1 > 1f && customerNamePObj != null)
					customerNamePObj.SetActive(true);
				if (t1 > 1f && customerNameObj != null)
					customerNameObj.SetActive(true);
			}

			// Pulse phase r = tapScale % 1; e.g. tapScale 1.25 gives scale 0.25 and alpha
			// sin(0.25π)·2 ≈ 1.41. Three pulses play over 1.5 s, only after 2 s and only before
			// opening.
			if (tapScale < 3f && t > 2f && !content.activeSelf)
			{
				float r = tapScale % 1f;

				tap.gameObject.SetActive(true);
				tap.transform.localScale = UnityEngine.Vector3.one * r;
				tap.alpha = Mathf.Sin(r * Mathf.PI) * 2;
			}
			else
			{
				tap.gameObject.SetActive(false);

				// From 3 to 10 is 3.5 s of rest at 2 per second, after which the pulses repeat.
				if (tapScale >= 3f + 7f)
					tapScale = 0;
			}
		}
		else
		{
			// One-card flow: no hint, the content is forced visible, and the names appear after 1
			// s.
			t1 += UnityEngine.Time.deltaTime;

			if(t1>1f && customerNamePObj!=null)
				customerNamePObj.SetActive(true);
			if (t1 > 1f && customerNameObj != null)
				customerNameObj.SetActive(true);

			tap.gameObject.SetActive(false);

			if (!content.activeSelf)
			{
				content.SetActive(true);
			}

			// Clicks in the first second are ignored; after that, any click passes the customer to
			// the info panel and removes the box.
			if(t>1f && Input.GetMouseButtonDown(0))
            {
				GameField.instance.customerInfo.Show(_customer, true);
				Destroy(gameObject);
				instance = null;
			}
		}
	}
}
