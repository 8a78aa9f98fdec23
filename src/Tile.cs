/*
 * Runs one board tile. Tap chooses what a tap does: it returns true while the tile stays, or false
 * once the tile has started hiding. Update plays every timed effect. Tap and Update share
 * currentEnergy and rechargeEnd, which are the charges left and the end of a recharge stored as a
 * DateTime.ToBinary string; Update refills the charges once that time has passed. Jelly, Hint,
 * Hide and Move only set a progress value to zero, and Update carries it to its end frame by
 * frame; a running hide takes the whole frame and ends by destroying the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A merge item on the board (its GameObject's name is the item id). A tile with a container makes
// items from it: a generator (maxEnergy > 0) spends a charge a tap (and player Energy when it has
// energy and no specialEnergy) and recharges over rechargeTimer minutes; a chest or card opens the
// loot box; a tile with a script ("add<Key>:<n>" adds n to a Backend key, "unlimenergy:<minutes>")
// acts on it. Chests, cards, scripts and used-up tiles that do not recharge leave the board. A tile
// that lands after a move (from the inventory, a duplicate, a bonus) has the orders checked again.
public class Tile : MonoBehaviour
{
	public bool disableDrag;
	public bool energy;
	public int maxEnergy;
	public int rechargeTimer;
	public Tile[] specialEnergy;
	public Tile[] container;
	public bool containerLocked;
	public string script = "";
	public string desc;
	public string descNoEnergy;
	public bool disableSell;
	public bool availableForOrder;
	public int minLvlForOrder;
	public int minLocation;
	public Vector3 offset;
	public string tileName;
	[HideInInspector]
	public bool locked;
	[HideInInspector]
	public GameObject bag;
	[HideInInspector]
	public GameObject bubble;
	[HideInInspector]
	public GameObject checkmark;
	[HideInInspector]
	public GameObject _energy;
	[HideInInspector]
	public GameObject _specialEnergy;
	[HideInInspector]
	public GameObject timerIcon;
	[HideInInspector]
	public int currentEnergy;
	[HideInInspector]
	public string rechargeEnd = "";
	private GameField gameField;
	private Vector3 moveFrom;
	private Vector3 moveTo;
	private float moveAmplitude;
	private float moveTimescale;
	/// <summary>
	/// Progress values run from 0 to 1, and 1 means finished, so a new tile plays no move, jelly or
	/// hint until one is started.
	/// </summary>
	private float moveT = 1f;
	private float jelly = 1f;
	private float hint = 1f;
	/// <summary>
	/// -1 means no hide is running; Hide sets 0 and Update grows it to 1 in half a second at a
	/// GameField.TimeScale of 1.
	/// </summary>
	private float hide = -1f;

	public void Init(GameField gf)
	{
		// gameField is still null only on the first Init, so the charges fill up once and a later
		// Init keeps whatever is left.
		if (gameField == null)
		{
			currentEnergy = maxEnergy;
		}
		gameField = gf;
	}

	public bool Tap(GameField gf)
	{
		// A tile with a bubble does nothing on tap and stays.
		if (bubble != null)
		{
			return true;
		}
		if (!string.IsNullOrEmpty(script))
		{
			string[] s = script.Split(':');
			if (s[0] == "unlimenergy")
			{
				// The new end counts from the later of now and a stored end still ahead: with 10
				// minutes left, "unlimenergy:30" sets the end 40 minutes from now; with none left,
				// 30 minutes from now.
				DateTime end = Backend.currentTime;
				if (Backend.HasKey("UnlimEnergy") && DateTime.FromBinary(long.Parse(Backend.GetString("UnlimEnergy", ""))) > end)
				{
					end = DateTime.FromBinary(long.Parse(Backend.GetString("UnlimEnergy", "")));
				}
				Backend.SetString("UnlimEnergy", end.AddMinutes(int.Parse(s[1])).ToBinary().ToString());
			}
			else if (s[0].StartsWith("add"))
			{
				// "addX:5" adds 5 to the int stored under "X", starting from 0 when there is none.
				Backend.SetInt(s[0].Substring(3), Backend.GetInt(s[0].Substring(3), 0) + int.Parse(s[1]));
			}
			// A script of any other form does nothing, but the tile is still removed.
			Hide();
			return false;
		}
		if (tileName.StartsWith("card") || tileName.StartsWith("chest"))
		{
			gf.OpenLootBox(this);
			Hide();
			return false;
		}
		bool special = specialEnergy != null && specialEnergy.Length > 0;
		// A tile with special energy never charges player Energy, and no tile does while an
		// UnlimEnergy key is stored.
		bool payEnergy = energy && !special && !Backend.HasKey("UnlimEnergy");
		// With no container there is no output, and a generator or special tile with no charges
		// left does nothing until it is refilled.
		if (container.Length == 0 || (maxEnergy > 0 || special) && currentEnergy <= 0)
		{
			return true;
		}
		if (payEnergy && Backend.GetInt("Energy", 0) <= 0)
		{
			gf.energyWindow.Show(gf);
			return true;
		}
		List<Tile> items = new List<Tile>();
		foreach (Tile item in container)
		{
			// Only items whose level and location minimums are met on this board (read under
			// boardPrefix) can come out; if none qualify, the tap changes nothing.
			if (item.minLvlForOrder <= Backend.GetInt(gf.boardPrefix + "Lvl", 0) && item.minLocation <= Backend.GetInt(gf.boardPrefix + "Location", 0))
			{
				items.Add(item);
			}
		}
		if (items.Count == 0)
		{
			return true;
		}
		// When Spawn returns null, no charge or Energy is taken and an empty message is shown.
		if (gf.Spawn(transform.position, items[UnityEngine.Random.Range(0, items.Count)]) == null)
		{
			gf.Message("");
			return true;
		}
		gf.Sfx("box", 1f);
		if (payEnergy)
		{
			Backend.SetInt("Energy", Backend.GetInt("Energy", 0) - 1);
		}
		currentEnergy--;
		UpdateSpecialEnergy();
		gf.CheckOrders();
		// A special tile stays even at zero charges and starts no recharge.
		if (currentEnergy > 0 || special)
		{
			return true;
		}
		if (rechargeTimer > 0)
		{
			// With rechargeTimer 60 the end is one hour after Backend.currentTime; StartRecharge
			// only shows the timer icon, and Update does the refill.
			rechargeEnd = Backend.currentTime.AddMinutes(rechargeTimer).ToBinary().ToString();
			StartRecharge();
			return true;
		}
		Hide();
		return false;
	}

	public void Jelly()
	{
		jelly = 0f;
	}

	public void Hint()
	{
		hint = 0f;
	}

	public void Hide()
	{
		hide = 0f;
	}

	public void Move(Vector3 from, Vector3 to, float amplitude, float timescale)
	{
		moveFrom = from;
		moveTo = to;
		moveAmplitude = amplitude;
		moveTimescale = timescale;
		moveT = 0f;
		transform.position = from;
	}

	public float RemainTime()
	{
		if (string.IsNullOrEmpty(rechargeEnd))
		{
			return 0f;
		}
		// Gives the seconds until the stored end, which turn negative once it has passed, and 0
		// when no recharge is running.
		return (float)(DateTime.FromBinary(long.Parse(rechargeEnd)) - Backend.currentTime).TotalSeconds;
	}

	public void StartRecharge()
	{
		if (timerIcon != null)
		{
			timerIcon.SetActive(true);
		}
	}

	public void EndRecharge()
	{
		rechargeEnd = "";
		currentEnergy = maxEnergy;
		if (timerIcon != null)
		{
			timerIcon.SetActive(false);
		}
	}

	public void UpdateSpecialEnergy()
	{
		if (_specialEnergy != null)
		{
			_specialEnergy.GetComponentInChildren<Text>().text = currentEnergy.ToString();
		}
	}

	private void Update()
	{
		if (hide >= 0f)
		{
			// The scale shrinks from 1 to 0 as hide goes from 0 to 1, and then the object is
			// destroyed.
			hide = Mathf.Min(1f, hide + Time.deltaTime * GameField.TimeScale * 2f);
			transform.localScale = Vector3.one * (1f - hide);
			if (hide >= 1f)
			{
				Destroy(gameObject);
			}
			// Returning here keeps a hiding tile from moving, refilling or bouncing.
			return;
		}
		if (!string.IsNullOrEmpty(rechargeEnd) && RemainTime() <= 0f)
		{
			EndRecharge();
			// Right after the refill, the field is saved through gameField.Save.
			gameField.Save();
		}
		if (moveT < 1f)
		{
			moveT = Mathf.Min(1f, moveT + Time.deltaTime * moveTimescale * GameField.TimeScale);
			// The straight path gets a sine bump: at moveT 0.5 the tile is moveAmplitude above the
			// midpoint, and the bump is zero at both ends.
			transform.position = Vector3.Lerp(moveFrom, moveTo, moveT) + Vector3.up * moveAmplitude * Mathf.Sin(moveT * Mathf.PI);
			if (moveT >= 1f)
			{
				// Orders are checked once, on the frame the tile lands.
				gameField.CheckOrders();
			}
		}
		if (jelly < 1f || hint < 1f)
		{
			jelly = Mathf.Min(1f, jelly + Time.deltaTime * 3f);
			hint = Mathf.Min(1f, hint + Time.deltaTime * 2f);
			// Jelly lasts a third of a second as three half-waves that fade out, stretching x and
			// squeezing y by the same amount; at jelly 1/6, s is about 0.167, giving a scale of
			// 1.167 by 0.833.
			float s = Mathf.Sin(jelly * Mathf.PI * 3f) * (1f - jelly) * 0.2f;
			// Hint lasts half a second and swells both axes evenly, by up to 0.15 at its midpoint.
			float h = Mathf.Sin(hint * Mathf.PI) * 0.15f;
			transform.localScale = new Vector3(1f + s + h, 1f - s + h, 1f);
		}
	}
}
