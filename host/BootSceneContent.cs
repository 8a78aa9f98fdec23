// The board's content in the boot scene: the merge sequences of tile templates (GameField.sequence), the customers
// (GameField.characters: ordinary ones, collectable ones with their card tiles, one legendary), the customer slot and the
// loot box that GameField copies. A tile template is an inactive image (a placeholder sprite named after the tile, no
// raycasts: the cell under a dragged tile must take them) with its Tile; its object's name is the tile's name.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class BootScene
{
	// Sequence name, then its tiles lowest level first ("<name>_<level>" for chains, the name itself for single tiles).
	static readonly string[][] Chains =
	{
		new[] { "bag", "bag_1", "bag_2", "bag_3", "bag_4", "bag_5" },
		new[] { "optic", "optic_1", "optic_2", "optic_3" },
		new[] { "shelf", "shelf_1", "shelf_2", "shelf_3", "shelf_4", "shelf_5" },
		new[] { "basket", "basket_1", "basket_2", "basket_3", "basket_4", "basket_5" },
		new[] { "booklet", "booklet_1", "booklet_2", "booklet_3", "booklet_4" },
		new[] { "fridge", "fridge_1", "fridge_2", "fridge_3", "fridge_4" },
		new[] { "set_1", "set_1_1", "set_1_2", "set_1_3", "set_1_4" },
		new[] { "fishtank", "fishtank_1", "fishtank_2", "fishtank_3", "fishtank_4" },
		new[] { "tikihut", "tikihut_1", "tikihut_2", "tikihut_3", "tikihut_4" },
		new[] { "crate", "crate" },
		new[] { "chest", "chest" },
		new[] { "chestqueen", "chestqueen" },
		new[] { "card", "card" },
		new[] { "card_drwatson", "card_drwatson" },
		new[] { "card_princess", "card_princess" },
		new[] { "cardqueen", "cardqueen" },
		new[] { "safe", "safe_1", "safe_2" },
		new[] { "energy", "energy_1", "energy_2", "energy_3" },
		new[] { "unlimenergy", "unlimenergy_1", "unlimenergy_2" },
	};

	// Items customers order and generators make (levels 1 and 2 from the start, level 3 from player level 1); fish tanks
	// come with the third cafe (location 2), tiki huts with the fifth (location 4).
	static readonly string[] Items = { "shelf", "basket", "booklet", "fridge", "set_1", "fishtank", "tikihut" };

	static void BuildSequences(GameField gf, Transform templates)
	{
		Dictionary<string, Tile> t = new Dictionary<string, Tile>();
		gf.sequence = Chains.Select(c => new MergeSequence
		{
			name = c[0],
			tiles = c.Skip(1).Select(n => t[n] = TileTemplate(n, templates)).ToArray(),
		}).ToArray();

		foreach (string item in Items)
			for (int level = 1; t.ContainsKey(item + "_" + level); level++)
			{
				Tile tile = t[item + "_" + level];
				tile.availableForOrder = level <= 3;
				tile.minLvlForOrder = level <= 2 ? 0 : 1;
				tile.minLocation = item == "fishtank" ? 2 : item == "tikihut" ? 4 : 0;
			}

		// Generators: each tap spends a charge (and a point of Energy), the used-up ones recharge over rechargeTimer minutes.
		Tile[] bagMakes = { t["shelf_1"], t["basket_1"], t["booklet_1"] };
		for (int level = 1; level <= 5; level++)
			Generator(t["bag_" + level], 2 + 2 * level, 10, bagMakes);
		Tile[] opticMakes = { t["fridge_1"], t["set_1_1"], t["fishtank_1"], t["tikihut_1"] };
		for (int level = 1; level <= 3; level++)
			Generator(t["optic_" + level], 3 + 3 * level, 15, opticMakes);
		Generator(t["shelf_5"], 10, 30, t["shelf_1"], t["basket_1"], t["booklet_1"], t["fridge_1"]);
		// Safes give their charges without Energy and go when empty.
		Tile[] safeGives = { t["energy_1"], t["unlimenergy_1"], t["shelf_2"], t["basket_2"], t["booklet_2"] };
		t["safe_1"].maxEnergy = 3;
		t["safe_1"].container = safeGives;
		t["safe_2"].maxEnergy = 6;
		t["safe_2"].container = safeGives;

		// Boxes: merges beside them break them into one of their items.
		t["crate"].disableDrag = true;
		t["crate"].disableSell = true;
		t["crate"].container = new[] { t["shelf_1"], t["basket_1"], t["booklet_1"], t["fridge_1"], t["set_1_1"], t["bag_1"] };

		// Chests and cards open the loot box: a chest gives two of its items and a card, a card a character's experience
		// (the character whose `card` is the tile, else a random unlocked collectable); the queen's are legendary.
		LootTile(t["chest"], "chest", t["shelf_2"], t["basket_2"], t["booklet_2"], t["fridge_2"], t["set_1_2"]);
		LootTile(t["chestqueen"], "chestqueen", t["shelf_3"], t["basket_3"], t["booklet_3"], t["fridge_3"]);
		foreach (string card in new[] { "card", "card_drwatson", "card_princess" })
			LootTile(t[card], "card", t["shelf_1"], t["basket_1"], t["booklet_1"]);
		LootTile(t["cardqueen"], "cardqueen", t["shelf_2"], t["basket_2"]);

		// Tapped, these act on Backend keys and go.
		t["energy_1"].script = "addEnergy:10";
		t["energy_2"].script = "addEnergy:25";
		t["energy_3"].script = "addEnergy:50";
		t["unlimenergy_1"].script = "unlimenergy:15";
		t["unlimenergy_2"].script = "unlimenergy:60";

		// Merging into a chain's last level gives one of these too.
		gf.containerOnMergeMax = new[] { t["energy_1"], t["chest"] };
	}

	static Tile TileTemplate(string name, Transform parent)
	{
		return Pic(name, parent, 0, 0, 64, 64).gameObject.AddComponent<Tile>();
	}

	static void Generator(Tile tile, int charges, int rechargeMinutes, params Tile[] makes)
	{
		tile.energy = true;
		tile.maxEnergy = charges;
		tile.rechargeTimer = rechargeMinutes;
		tile.container = makes;
	}

	static void LootTile(Tile tile, string tileName, params Tile[] items)
	{
		tile.tileName = tileName;
		tile.container = items;
	}

	// The customers, under GameField (kept with it): ordinary ones pay a star (Coins) or gems, the collectable ones
	// (unlocked by the chapters with SetInt("<name>_unlock", 1)) order the current mission's tiles and pay a star.
	static SpriteCharacter[] Customers(GameField gf, Transform parent)
	{
		Transform characters = new GameObject("characters").transform;
		characters.SetParent(parent, false);
		return new[]
		{
			Character("customer_1", characters, "star"),
			Character("customer_2", characters, "star"),
			Character("customer_3", characters, "coin"),
			Collectable(Character("drwatson", characters, "star"), "card_drwatson", false, gf.FindTile("shelf_3"), gf.FindTile("basket_3")),
			Collectable(Character("princess", characters, "star"), "card_princess", false, gf.FindTile("booklet_3")),
			Collectable(Character("queen", characters, "star"), "cardqueen", true, gf.FindTile("fridge_3")),
		};
	}

	static SpriteCharacter Character(string name, Transform parent, string currency)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		SpriteCharacter c = go.AddComponent<SpriteCharacter>();
		c.currency = currency;
		c.avatar = Sprite.Placeholder(name);
		c.idle = new[] { Sprite.Placeholder(name + "_idle") };
		c.happy = new[] { Sprite.Placeholder(name + "_happy") };
		return c;
	}

	static SpriteCharacter Collectable(SpriteCharacter c, string card, bool legendary, params Tile[] orders)
	{
		c.collectable = true;
		c.legendary = legendary;
		c.card = card;
		c.maxOrders = 3;
		c.addOrders = legendary ? 2 : 1;
		c.orders = orders;
		return c;
	}

	// A customer's slot in the customers' column: portrait, up to three ordered tiles (each a button with "icon" and
	// "check"), the reward, and the serve button (shown when every ordered tile is on the board).
	static CustomerSlot CustomerSlotTemplate(Transform parent)
	{
		GameObject go = Wiring.Ui("customerSlot", parent, 0, 0, 400, 100);
		CustomerSlot cs = go.AddComponent<CustomerSlot>();
		cs.slotContainer = Wiring.Ui("slotContainer", go.transform, 0, 0, 400, 100).AddComponent<CanvasGroup>();
		Transform c = cs.slotContainer.transform;
		cs.avatarFrame = Pic("avatarFrame", c, -150, 0, 90, 90).gameObject;
		cs.frame = Pic("frame", c, 0, 0, 400, 100);
		cs.framegold = Pic("framegold", c, 0, 0, 400, 100);
		cs.framevip = Pic("framevip", c, 0, 0, 400, 100);
		cs.portrait = Wiring.Image("portrait", c, -150, 0, 80, 80);
		cs.locked = Pic("locked", c, -150, 0, 36, 36).gameObject;
		cs.lvlObject = Pic("lvlObject", c, -185, -35, 26, 26).gameObject;
		cs.lvl = Label("lvl", cs.lvlObject.transform, 0, 0, 26, 26);
		cs.fill = Pic("fill", cs.lvlObject.transform, 0, -16, 26, 6);
		cs.ordersLeft = Label("ordersLeft", c, -150, 42, 60, 16);
		cs.ordersFrame = Wiring.Ui("ordersFrame", c, 15, 0, 220, 90).AddComponent<CanvasGroup>();
		Transform orders = cs.ordersFrame.transform;
		cs.orderback = Pic("orderback", orders, 0, 0, 220, 90);
		cs.slots = new Transform[3];
		for (int i = 0; i < cs.slots.Length; i++)
		{
			Button order = Wiring.Button("order" + (i + 1), orders, -70 + 70 * i, 0, 64, 64);
			Pic("icon", order.transform, 0, 0, 56, 56);
			Pic("check", order.transform, 20, -20, 22, 22);
			cs.slots[i] = order.transform;
		}
		cs.rewardFrame = Pic("rewardFrame", c, 155, 25, 80, 36).gameObject;
		cs.reward = Label("reward", cs.rewardFrame.transform, 10, 0, 60, 36);
		cs.rewardInfo = Wiring.Ui("rewardInfo", c, 155, 25, 0, 0);
		cs.coinSlot = Wiring.Ui("coinSlot", c, 130, 25, 28, 28);
		cs.coinIcon = Pic("coinIcon", cs.coinSlot.transform, 0, 0, 28, 28).gameObject;
		Pic("fx", cs.coinIcon.transform, 0, 0, 56, 56).gameObject.SetActive(false);
		cs.xpIcon = Pic("xpIcon", c, 130, 25, 28, 28).gameObject;
		cs.completeOrder = Wiring.Button("completeOrder", c, 155, -25, 80, 40, "ok");
		return cs;
	}

	// The loot box a chest or card opens (GameField copies it to the root): a tap on the closed chest opens it (a ray from
	// the main camera through the tap hits the chest's collider, which stands for the chest filling the view), the next tap
	// shows the character's card window. Its objects stand at the screen's middle.
	static LootBox LootBoxTemplate(Transform parent)
	{
		GameObject go = Wiring.Ui("lootBox", parent, 0, 0, W, H);
		LootBox box = go.AddComponent<LootBox>();
		Transform r = go.transform;
		box.chest = Pic("chest", r, 0, -60, 300, 240).gameObject;
		box.chest.AddComponent<Collider>().size = new Vector3(100000f, 100000f, 100000f);
		box.top = Pic("top", box.chest.transform, 0, 100, 300, 80).gameObject.AddComponent<Animation>();
		box.content = Wiring.Ui("content", r, 0, 120, 0, 0);
		box.content.SetActive(false);
		Transform content = box.content.transform;
		box.cards = new GameObject[3];
		box.loot = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++)
		{
			box.cards[i] = Pic("card" + (i + 1), content, -220 + 220 * i, 0, 180, 240).gameObject;
			GameObject loot = Wiring.Ui("loot" + (i + 1), box.cards[i].transform, 0, 20, 120, 120);
			box.loot[i] = loot.AddComponent<SpriteRenderer>();
		}
		box.customerNameObj = Wiring.Ui("customerNameObj", content, 0, -150, 300, 40);
		box.customerName = box.customerNameObj.AddComponent<TextMesh>();
		box.levelupOrders = Wiring.Ui("levelupOrders", content, 0, -190, 200, 30).AddComponent<TextMesh>();
		box.lootp = new SpriteRenderer[0];
		box.cardsp = new GameObject[0];
		box.tap = Wiring.Ui("tap", r, 0, -250, 300, 50).AddComponent<CanvasGroup>();
		Key("taptocontinue", box.tap.transform, 0, 0, 300, 50, "taptocontinue");
		return box;
	}
}
