/*
 * Xunit tests that drive a running game through a Session's text commands (tap, type, wait, show,
 * drag, key) and check both the printed screen tree and the values saved in Backend. Each test
 * builds its own TestGame in a using block, sets saved keys before the board opens, and then plays
 * a flow: customers and their orders, the character collection and its cards, the bank's daily
 * deals, chests and energy, and the timed offer windows. The helpers chain together: Board or
 * NewPlayer opens the board, Items puts tiles on it through the developer panel, Deliver moves an
 * ordered tile there, and OpenLootBox uses a chest or card tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("game")]
public class ShopTests
{
	/// <summary>
	/// Every customer slot is a clone with this same name, so the path does not single out one
	/// customer; where it matters, a test picks the slot by a child such as completeOrder.
	/// </summary>
	const string Slot = "customersArea/customerSlot(Clone)/slotContainer";
	// The developer panel of the level window, behind five taps on showDebug.
	public const string DeveloperPanel = "tap GameField/topUI/addLvl\ntap showDebug\ntap showDebug\ntap showDebug\ntap showDebug\ntap showDebug";

	// A returning player (inventory tutorial done) with the given saved keys, on the board.
	static Session Board(TestGame game, params string[] keys) => game.Board(keys.Append("tutorial7=1").ToArray());

	// The ordered tile goes to the inventory (an order's button does that in developer mode), then onto the board.
	static void Deliver(Session s, string order) =>
		s.RunScript("tap " + Slot + "/ordersFrame/" + order + "\ntap itemInfo/frame/close\ntap GameField/inventory\nwait 1");

	// Items through the developer panel, placed on the board.
	static void Items(Session s, params string[] items)
	{
		// Items first collect in the inventory; the second loop taps the inventory once per item,
		// so two items (card_princess, card) take two taps to reach the board.
		s.RunScript(DeveloperPanel);
		foreach (var item in items)
			s.RunScript("type debugWindow/item " + item + "\ntap debugWindow/addItem");
		s.Run("tap levelWindow/frame/close");
		foreach (var item in items)
			s.RunScript("tap GameField/inventory\nwait 1");
	}

	// A chest or card on the board tapped twice (select, then use) opens the loot box; a tap on the chest opens it, the next
	// shows the character's card.
	static void OpenLootBox(Session s, string tile)
	{
		// The tile's board cell is looked up by its child name, which gives a full path such as
		// GameField/field/<cell>/chest.
		var path = "GameField/field/" + GameField.instance.field.Find(c => c.transform.Find(tile) != null).name + "/" + tile;
		s.RunScript("tap " + path + "\ntap " + path + "\nwait 2\ntap lootBox(Clone)/chest\nwait 1\ntap lootBox(Clone)\nwait 1");
	}

	[Fact]
	public void C1_CustomersOrder_TheTileOnTheBoardIsCheckmarked_ServingPaysAndTheNextCustomerComes()
	{
		using (var game = new TestGame())
		{
			// Mission 1's order served (its star not spent): no collectable comes, the three ordinary customers do.
			var s = Board(game, "Lvl=3", "DeveloperMode=1", "chapter10_status_0=100");
			// The count is customersArea's children less one, so 3 here means four children.
			Assert.Equal(3, GameField.instance.customersArea.childCount - 1);
			// The order's tile name is read before delivery so it can be looked for on the board
			// afterwards.
			string order = Commands.Find(Slot).transform.parent.GetComponent<CustomerSlot>().orders[0].name;
			Deliver(s, "order1");
			// The checkmark is indented under the tile in the show output, which marks that tile
			// on the field as the ordered one.
			Assert.Contains(order + " <" + order + ">\n      checkmark", s.Run("show GameField/field"));
			Assert.Contains("check <check>", s.Run("show " + Slot + "/ordersFrame"));
			// The served one is the first customer with the serve button (another may want the same tile).
			var slot = Commands.Find(Slot + "/completeOrder").transform.parent.parent.GetComponent<CustomerSlot>();
			// Reward and gem balance are taken before serving so the change can be checked after.
			int reward = slot.GetReward(), gems = Backend.GetInt("Gems");
			Assert.Contains("+" + reward, s.Run("show " + Slot + "/rewardFrame"));
			// Serving opens the mission window, and its ok is tapped before the board is checked.
			s.RunScript("tap " + Slot + "/completeOrder\nwait 5\ntap Tasks/frame/ok");
			Assert.DoesNotContain(order + " <", s.Run("show GameField/field"));
			Assert.Equal(3, GameField.instance.customersArea.childCount - 1);
			// Gems grow by the reward only for a "coin" customer; a "star" customer sets chapter10
			// to 1 instead, so exactly one of the two assertions sees a change.
			Assert.Equal(gems + (slot.character.currency == "coin" ? reward : 0), Backend.GetInt("Gems"));
			Assert.Equal(slot.character.currency == "star" ? 1 : 0, Backend.GetInt("chapter10"));
		}
	}

	// Below level 3 one customer comes: the collectable with the mission's order. A level-up (experience through the
	// developer panel) brings no ordinary customers beside it.
	[Fact]
	public void C1_BelowLevel3TheCollectableIsTheOnlyCustomer_AlsoAfterALevelUp()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// With no Lvl key saved the player is below level 3, so the collectable is the only
			// customer.
			Assert.Equal(1, GameField.instance.customersArea.childCount - 1);
			s.RunScript(DeveloperPanel
				+ "\ntype debugWindow/exp 1\ntap debugWindow/addGemsStars\ntap levelWindow/frame/getReward\nwait 3");
			// One experience point and the level window's reward raise Lvl to 1 only, which is
			// still below 3.
			Assert.Equal(1, Backend.GetInt("Lvl"));
			Assert.Equal(1, GameField.instance.customersArea.childCount - 1);
		}
	}

	[Fact]
	public void C2_TheCollectableOrdersTheMissionTiles_NotCompleteUntilAllAreThere_ServingCompletesTheMissionAction()
	{
		using (var game = new TestGame())
		{
			// chapter10=2 puts the player at the mission whose order is shelf_3 and basket_3.
			var s = Board(game, "chapter10=2", "DeveloperMode=1");
			var orders = s.Run("show " + Slot + "/ordersFrame");
			Assert.Contains("order1 <order1> [button]\n    icon <shelf_3>\n  order2 <order2> [button]\n    icon <basket_3>", orders);
			Deliver(s, "order1");
			Assert.Contains("icon <shelf_3>\n    check <check>\n  order2 <order2> [button]\n    icon <basket_3>\n", s.Run("show " + Slot + "/ordersFrame"));
			// The serve button is absent while one of the two tiles is still missing.
			Assert.Contains("not found", s.Run("show " + Slot + "/completeOrder"));
			Deliver(s, "order2");
			int gems = Backend.GetInt("Gems");
			// The star waits in the mission window until the player spends it there.
			Assert.Contains("coins \"1\"\n    ok <ok> [button]", s.RunScript("tap " + Slot + "/completeOrder\nwait 5\nshow Tasks"));
			Assert.Equal(1, Backend.GetInt("Coins"));
			s.RunScript("tap Tasks/frame/ok\nwait 3");
			Assert.Equal(100, Backend.GetInt("chapter10_status_2"));
			// After the star is spent, Gems are unchanged, Coins are back to 0 and the current
			// mission is 3.
			Assert.Equal((gems, 0, 3), (Backend.GetInt("Gems"), Backend.GetInt("Coins"), ScriptParser.instance.GetCurrentMission()));
		}
	}

	[Fact]
	public void C3_TheCollectionListsCharacters_TheCardLevelsUpForGems_AChestGivesItemsAndExperience()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "drwatson_unlock=1", "Gems=200");
			s.Run("tap GameField/bottomUI/collectables");
			var list = s.Run("show charactersInfo/frame/content");
			Assert.Contains("avatar <drwatson>\n    lvl \"1\"\n    ordersleft \"3\"", list);
			// Splitting on the marker gives one more piece than there are matches, so 2 means two
			// characters still shown as unknown.
			Assert.Equal(2, list.Split("unknown \"?\"").Length - 1);
			s.RunScript("key Escape\nwait 0.5");
			Assert.Contains("not found", s.Run("show charactersInfo"));
			Assert.Contains("collectables <collectables> [button]", s.Run("show GameField/bottomUI"));
			s.RunScript("tap GameField/bottomUI/collectables\ntap charactersInfo/frame/content/slot(Clone)");
			var card = s.Run("show customerInfo/frame");
			Assert.Contains("header \"Dr. Watson\"", card);
			Assert.Contains("expProgress \"0/2\"", card);
			Assert.Contains("upgradePrice \"150\"", card);
			s.RunScript("tap customerInfo/frame/upgrade\ntap upgradeConfirm\nwait 1");
			Assert.Contains("lvl \"2\"", s.Run("show customerInfo/frame/lvlIcon"));
			// The level-up cost the listed 150 gems: 200 - 150 = 50.
			Assert.Equal(50, Backend.GetInt("Gems"));
			s.Run("tap customerInfo/frame/close");
			Items(s, "chest");
			OpenLootBox(s, "chest");
			// The chest gave one experience point at level 2, where the bar is 3 long (it was 2
			// long at level 1).
			Assert.Contains("expProgress \"1/3\"", s.Run("show customerInfo/frame"));
			// Besides experience, the chest left 2 items in the inventory.
			Assert.Contains("inventoryCount \"2\"", s.Run("show GameField/inventory"));
		}
	}

	[Fact]
	public void C3_ACardOfAKnownCharacterGivesThatCharacterExperience_APlainCardAnUnlockedOne()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "drwatson_unlock=1", "DeveloperMode=1");
			Items(s, "card_princess", "card");
			OpenLootBox(s, "card_princess");
			Assert.Contains("header \"The Princess\"", s.Run("show customerInfo/frame"));
			// A named card gives experience to its own character, opening the card window on that
			// character.
			Assert.Equal(1, Backend.GetInt("princess_exp"));
			s.RunScript("tap customerInfo/frame/close\nwait 1");
			OpenLootBox(s, "card");
			// The plain card goes to the unlocked character, Dr. Watson, while the princess's
			// experience stays at 1.
			Assert.Equal(1, Backend.GetInt("drwatson_exp"));
			Assert.Equal(1, Backend.GetInt("princess_exp"));
		}
	}

	[Fact]
	public void C3_TheOrdersALevelUpAddsSurviveARestart()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "drwatson_unlock=1", "Gems=200");
			s.RunScript("tap GameField/bottomUI/collectables\ntap charactersInfo/frame/content/slot(Clone)\ntap customerInfo/frame/upgrade\ntap upgradeConfirm\nwait 1");
			// The level-up raised the saved order allowance from 3 to 4, and the list after the
			// restart reads it back.
			Assert.Equal(4, Backend.GetInt("drwatson_max"));
			s = game.Restart();
			s.RunScript("tap Menu/play\nwait 3\ntap GameField/bottomUI/collectables");
			Assert.Contains("avatar <drwatson>\n    lvl \"2\"\n    ordersleft \"4\"", s.Run("show charactersInfo/frame/content"));
		}
	}

	[Fact]
	public void S1_TheShopButtonOpensTheBank_DailyDealsSellForGemsAndRefreshFor20_TheFreeDealNeedsAnAd()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "Gems=100");
			s.RunScript("tap GameField/bottomUI/maingame\ntap GameField/topUI/shop");
			var deals = s.Run("show bankWindow/frame/shop/container");
			// Six deal slots are counted by splitting the tree on the slot clone name.
			Assert.Equal(6, deals.Split("slot(Clone)").Length - 1);
			Assert.Contains("icon <safe_1>\n    left \"1 left\"\n    buyFree <buyFree> [button]", deals);
			s.Run("tap bankWindow/frame/shop/container/slot(Clone)/buyFree");
			Assert.Contains("No ad is ready", s.Run("show messageBox"));
			s.Run("tap messageBox/frame/okCenter");
			// With no ad available the free deal gives nothing, so Inventory stays empty.
			Assert.Equal("", Backend.GetString("Inventory"));
			var first = Commands.Find("buyGem").transform.parent.GetComponent<ShopSlot>();
			string item = first.icon.sprite.name;
			// The first gem deal's item and price are read from its slot before buying.
			int price = int.Parse(first.priceGem.text);
			s.Run("tap buyGem");
			Assert.Equal(100 - price, Backend.GetInt("Gems"));
			// Buying drops the deal's stock by one, leaving 4.
			Assert.Contains("icon <" + item + ">\n    left \"4 left\"", s.Run("show bankWindow/frame/shop/container"));
			Assert.Contains("inventoryIcon <" + item + ">", s.Run("show GameField/inventory"));
			s.RunScript("tap refreshNow\nwait 1.5");
			// The refresh costs 20 on top of the purchase: 100 - price - 20 = 80 - price.
			Assert.Equal(80 - price, Backend.GetInt("Gems"));
			// The refresh replaces the deals, so the bought one's "4 left" is gone.
			Assert.DoesNotContain("4 left", s.Run("show bankWindow/frame/shop/container"));
			// A bank closed at once after a refresh has the refresh button when it opens again.
			s.RunScript("tap refreshNow\ntap bankWindow/frame/close\nwait 1.5\ntap GameField/topUI/shop");
			Assert.Contains("refreshNow <refreshNow> [button]", s.Run("show bankWindow/frame/shop"));
		}
	}

	[Fact]
	public void S2_ChestsOneOrTenForGems_GoToTheInventory()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "Gems=300");
			s.RunScript("tap GameField/topUI/addCrystals\ntap chests/buy1");
			// One chest costs 25 (300 - 25 = 275), and ten cost 225 (275 - 225 = 50), for 11
			// chests counted in the saved Inventory string.
			Assert.Equal(275, Backend.GetInt("Gems"));
			s.Run("tap chests/buy10");
			Assert.Equal(50, Backend.GetInt("Gems"));
			Assert.Equal(11, Backend.GetString("Inventory").Split("chest").Length - 1);
			Assert.Contains("inventoryIcon <chest>", s.Run("show GameField/inventory"));
		}
	}

	[Fact]
	public void S3_TheEnergyWindowSells100EnergyAtAGrowingPrice_TheAdOfferSaysNoAdIsReady()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "Energy=10");
			s.Run("tap GameField/topUI/addEnergy");
			Assert.Contains("price \"25\"", s.Run("show energyWindow/frame/energy1"));
			s.Run("tap energyWindow/frame/energy1");
			Assert.Equal(110, Backend.GetInt("Energy"));
			// Gems end at 25 after a price of 25, so this player started with 50.
			Assert.Equal(25, Backend.GetInt("Gems"));
			s.Run("tap GameField/topUI/addEnergy");
			// The second purchase is priced higher, at 30.
			Assert.Contains("price \"30\"", s.Run("show energyWindow/frame/energy1"));
			s.Run("tap energyWindow/frame/energy2");
			Assert.Contains("No ad is ready", s.Run("show messageBox"));
			// The ad offer gives nothing without an ad, leaving Energy at 110.
			Assert.Equal(110, Backend.GetInt("Energy"));
		}
	}

	[Fact]
	public void S1_TooFewGemsForAnyPurchase_TheBankOpensAndSaysSo()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "Gems=0", "drwatson_unlock=1");
			s.RunScript("tap GameField/topUI/addEnergy\ntap energyWindow/frame/energy1");
			// With 0 gems the energy purchase opens the bank instead of buying.
			Assert.Contains("frame <frame>", s.Run("show bankWindow"));
			s.RunScript("tap bankWindow/frame/close\ntap energyWindow/frame/close\nwait 1");
			s.RunScript("tap GameField/bottomUI/collectables\ntap charactersInfo/frame/content/slot(Clone)\ntap customerInfo/frame/upgrade\ntap upgradeConfirm");
			Assert.Contains("Not enough gems!", s.Run("show GameField/boardIsFull(Clone)"));
			Assert.DoesNotContain("covered", s.Run("tap bankWindow/frame/close"));
			s.RunScript("tap customerInfo/frame/close\ntap GameField/topUI/addCrystals");
			// Each gem purchase in the bank is tried in turn with 0 gems and each must show the
			// same message.
			foreach (var buy in new[] { "buyGem", "refreshNow", "chests/buy1", "chests/buy10" })
			{
				s.Run("wait 1");
				s.Run("tap " + buy);
				Assert.Contains("Not enough gems!", s.Run("show GameField/boardIsFull(Clone)"));
			}
			// None of the attempts took gems, added items or gave experience.
			Assert.Equal(0, Backend.GetInt("Gems"));
			Assert.Equal("", Backend.GetString("Inventory"));
			Assert.Equal(0, Backend.GetInt("drwatson_exp"));
		}
	}

	// A new player: the chapter's start shows the board's offer buttons, then its intro runs (dialog lines go on by next, the
	// story windows by Escape).
	static Session NewPlayer(TestGame game, params string[] keys)
	{
		// Keys are set after Start and before play, so the board opens with them already saved.
		var s = game.Start("Ann");
		foreach (var k in keys)
			Backend.SetInt(k, 1);
		s.RunScript("tap Menu/play\nwait 1");
		// At most 40 steps are taken, each advancing the script while it stays busy: a dialog goes
		// on by its next button and any other window by Escape.
		for (int i = 0; i < 40 && ScriptParser.instance.IsBusy(); i++)
			s.Run(Commands.Find("Talk/frame/next") != null ? "tap Talk/frame/next" : "key Escape");
		return s;
	}

	[Fact]
	public void S4_RemoveAdsAndStarterKitsOpenOnTheirTimersAndFromTheirButtons_CountDown_NothingIsBought()
	{
		using (var game = new TestGame())
		{
			var s = NewPlayer(game, "SKReady", "NAReady");
			// Each window name maps to the timer text its window must show when it opens.
			var timers = new Dictionary<string, string> { ["noAds"] = "1d 23h", ["starterKit"] = "2d 23h" };
			// Each comes in its turn (one at a time); the order depends on when the board's timers ran.
			for (int i = 0; i < 8 && timers.Count > 0; i++)
			{
				s.Run("wait 1");
				// The keys are copied with ToList because removing from the dictionary while
				// enumerating its Keys would throw.
				foreach (var w in timers.Keys.Where(w => Commands.Find(w + "/frame/close") != null).ToList())
				{
					Assert.Contains("timer \"" + timers[w] + "\"", s.Run("show " + w + "/frame"));
					s.Run("tap " + w + "/frame/close");
					timers.Remove(w);
				}
			}
			Assert.Empty(timers);
			s.RunScript("tap GameField/bottomUI/starterKits\ntap starterKit/frame/slot1/buy\ntap starterKit/frame/slot2_expensive/buy");
			Assert.Contains("timer \"2d 23h\"", s.Run("show starterKit/frame"));
			// The buy taps complete no purchase, so both buy counters stay 0.
			Assert.Equal(0, Backend.GetInt("SKBuy1") + Backend.GetInt("SKBuy2"));
			s.RunScript("tap starterKit/frame/close\ntap GameField/bottomUI/removeAds");
			// A remove-ads end 90 minutes ahead, stored as the DateTime binary value, shows as 1h
			// 29m once a moment has passed.
			Backend.SetString("NAEnd", Backend.currentTime.AddMinutes(90).ToBinary().ToString());
			Assert.Contains("timer \"1h 29m\"", s.RunScript("wait 0.1\nshow noAds/frame"));
			Assert.Equal(0, Backend.GetInt("NoAds"));
		}
	}

	[Fact]
	public void S4_OnceTheStarterKitsAreOverABundleOnSaleOpensOnItsTimerOnANewBoard_AndFromItsButton()
	{
		using (var game = new TestGame())
		{
			var s = NewPlayer(game, "SKFinish");
			// Waits up to five seconds for the bundle window to appear.
			for (int i = 0; i < 5 && Commands.Find("bundleOnSale/frame/close") == null; i++)
				s.Run("wait 1");
			Assert.Contains("bundle1 <bundle1>\n      saleFrame <saleFrame>\n      timer \"23h 59m\"\n      buttonSale", s.Run("show bundleOnSale"));
			s.RunScript("tap bundleOnSale/frame/close\ntap GameField/bottomUI/bundleOnSales");
			Assert.Contains("bundle1 <bundle1>\n      saleFrame <saleFrame>\n      timer \"23h 59m\"\n      buttonSale", s.Run("show bundleOnSale"));
			s.Run("tap bundleOnSale/frame/bundle1/buttonSale");
			// The sale button records the bundle as bought.
			Assert.Equal(1, Backend.GetInt("BundleOnSale"));
		}
	}

	[Fact]
	public void S4_ExpiredOffersOpenOnTheirTimers_AskOnClose_AndGoForGood()
	{
		using (var game = new TestGame())
		{
			game.Start("Ann");
			foreach (var k in new[] { "SKReady", "NAReady", "BundleOnSale", "chapter10_start", "tutorial7" })
				Backend.SetInt(k, 1);
			foreach (var k in new[] { "SKEnd", "NAEnd", "BundleEnd" })
				Backend.SetString(k, DateTime.Now.AddHours(-1).ToBinary().ToString());
			var s = game.Restart();
			s.Run("tap Menu/play");
			// Each comes in its turn; the bundles on sale after the starter kits are over, on their own keys.
			var closed = new List<string>();
			// Up to ten seconds are allowed for all three expired windows to appear and be closed.
			for (int i = 0; i < 10 && closed.Count < 3; i++)
			{
				s.Run("wait 1");
				foreach (var w in new[] { "bundleOnSale", "noAds", "starterKit" }.Where(w => Commands.Find(w + "/frame/close") != null))
				{
					var frame = s.Run("show " + w + "/frame");
					// An expired window shows "00s", except that the starter kit may show no timer
					// at all.
					Assert.True(frame.Contains("timer \"00s\"") || w == "starterKit" && !frame.Contains("timer"), frame);
					s.Run("tap " + w + "/frame/close");
					Assert.Contains("This offer has expired.", s.Run("show messageBox"));
					// The starter kit's expiry message has its button at okCenter, the others at
					// ok.
					s.Run("tap messageBox/frame/" + (w == "starterKit" ? "okCenter" : "ok"));
					closed.Add(w);
				}
			}
			// Sorting makes the check independent of the order the windows came in.
			Assert.Equal(new[] { "bundleOnSale", "noAds", "starterKit" }, closed.OrderBy(w => w));
			Assert.True(Backend.HasKey("BundleCooldown"));
			Assert.Equal(1, Backend.GetInt("NAFinish"));
			Assert.Equal(1, Backend.GetInt("SKFinish"));
			s.Run("wait 5");
			var screen = s.Run("show GameField");
			// After the offers end, neither their windows nor their board buttons remain; the " <"
			// suffix matches the button entries.
			foreach (var gone in new[] { "noAds", "starterKit", "bundleOnSale", "removeAds <", "starterKits <" })
				Assert.DoesNotContain(gone, screen);
		}
	}
}
