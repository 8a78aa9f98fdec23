/*
 * End-to-end tests of the merge board. Each test drives a fresh TestGame through a Session with
 * scripted taps, drags, typing and waits. It then checks three things: tile names read from the
 * field cells, values saved in Backend, and the text that show prints for a UI object. Every test
 * opens the game with Board, which also leaves the map mode. Some tests start the program again
 * with Restart to check what the saved data brings back. Items feeds tiles into the inventory
 * through the developer panel, so a test can put chosen tiles on the board; the game collection
 * keeps these tests from running in parallel with others in that collection.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("game")]
public class BoardTests
{
	// Cells of the default board: bag_5 (a generator, 12 charges) at 31, a locked optic_1 (6 charges) at 23, nine free
	// cells, crates around.
	const string Bag = "tap GameField/field/31", Optic = "tap GameField/field/23";

	// A player back at a started chapter, on the board with its buttons (maingame leaves the map mode).
	static Session Board(TestGame game, params string[] keys)
	{
		var s = game.Board(keys);
		s.Run("tap GameField/bottomUI/maingame");
		return s;
	}

	// The program started again on the saved data, and play.
	static Session Restart(TestGame game)
	{
		var s = game.Restart();
		s.RunScript("tap Menu/play\nwait 3");
		return s;
	}

	/// <summary>
	/// Gives the first Tile under the cell object, or null for an empty cell.
	/// </summary>
	static Tile At(int cell) => Commands.Find("GameField/field/" + cell).GetComponentInChildren<Tile>();
	static string[] Tiles() => Enumerable.Range(0, 63).Select(i => At(i)?.name).ToArray();
	/// <summary>
	/// Count(null) gives the number of empty cells.
	/// </summary>
	static int Count(string tile) => Tiles().Count(t => t == tile);

	// The customers' slots as shown, sorted: a completed order moves its slot up the column, and the column's
	// order is saved only when customers change, so a restart may put the same slots in another order.
	static string[] Slots(string shown) => Regex.Split(shown.TrimEnd(), "\n(?=    \\S)").OrderBy(slot => slot, StringComparer.Ordinal).ToArray();

	// n taps on a cell (the first selects the tile, each further tap uses it).
	static void Taps(Session s, string tap, int n) => s.RunScript(string.Join("\n", Enumerable.Repeat(tap, n)));

	// Items into the inventory through the developer panel of the level window (five taps on showDebug); placed on the
	// board when asked.
	static void Items(Session s, bool place, params string[] items)
	{
		// Opens the level window, whose showDebug control leads to the developer panel.
		s.Run("tap GameField/topUI/addLvl");
		// The panel is opened only when it is not already there, so a second call does not tap
		// showDebug again.
		if (Commands.Find("debugWindow") == null)
			Taps(s, "tap showDebug", 5);
		foreach (var item in items)
			s.RunScript("type debugWindow/item " + item + "\ntap debugWindow/addItem");
		s.Run("tap levelWindow/frame/close");
		if (place)
			Taps(s, "tap GameField/inventory", items.Length);
	}

	[Fact]
	public void B1_ANewBoardGetsTheDefaultLayout_BoardCustomersStorageAndInventorySurviveARestart()
	{
		using (var game = new TestGame())
		{
			// Mission 1's order served (its star not spent): no collectable, whom a restart would not bring back, comes.
			var s = Board(game, "Lvl=3", "chapter10_status_0=100");
			// The default board: 52 crates, 9 empty cells and the two generators at 31 and 23, so
			// 52 + 9 + 2 = 63 cells.
			var tiles = Tiles();
			Assert.Equal(52, tiles.Count(t => t == "crate"));
			Assert.Equal(9, tiles.Count(t => t == null));
			Assert.Equal("bag_5", tiles[31]);
			Assert.True(At(23).name == "optic_1" && At(23).locked);
			// Four taps: one selects the bag and three make items; the first item made lands on
			// 24, which the drag below stores.
			Taps(s, Bag, 4);
			s.Run("drag GameField/field/24 GameField/bottomUI/storage");
			// Queued, not placed, so the inventory count reads 1 after the restart.
			Items(s, false, "bag_1");
			// Read after every change, so the restart must give back exactly this board.
			tiles = Tiles();
			var customers = s.Run("show GameField/customers");
			// There is one more piece than there are occurrences of portrait, so this means three
			// customers are shown.
			Assert.Equal(3, customers.Split("portrait").Length - 1);
			var storage = Backend.GetString("Storage");
			Assert.StartsWith("3,3,", storage);

			s = Restart(game);
			Assert.Equal(tiles, Tiles());
			// Slots splits the shown text before each line indented by four spaces and sorts the
			// pieces ordinally, so only the set of slots must match.
			Assert.Equal(Slots(customers), Slots(s.Run("show GameField/customers")));
			Assert.Equal(storage, Backend.GetString("Storage"));
			Assert.Contains("inventoryCount \"1\"", s.Run("show GameField/inventory"));
		}
	}

	[Fact]
	public void B2_AGeneratorTapSpendsEnergyAndPutsAnItemOnAFreeCell_UsedUpChargesRecharge_SkipEndsItForGems()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// The optic starts locked; tap it, then unlock, which costs 25 gems as the gem count
			// below shows.
			s.RunScript(Optic + "\ntap GameField/infoWindow/unlock");
			// Six taps: one selects the optic and five make items at one energy each, so energy
			// falls from 100 to 95.
			Taps(s, Optic, 6);
			Assert.Equal(95, Backend.GetInt("Energy"));
			Assert.Equal(5, Tiles().Count(t => t == "fridge_1" || t == "set_1_1"));
			Assert.NotNull(At(24));
			// This tap makes the sixth item with the last of the six charges, so the panel now
			// reports charging.
			var info = s.RunScript(Optic + "\nshow GameField/infoWindow");
			Assert.Contains("info \"Charging. Merge it or wait.\"", info);
			Assert.Contains("skipPrice \"15\"", info);
			// Either text passes, since a second may go by before the panel is read.
			Assert.Matches("skipTime \"(15m 00|14m 59)s\"", info);
			Assert.Equal(6, Tiles().Count(t => t == "fridge_1" || t == "set_1_1"));
			// The price is read just before the skip because it may drop with the remaining time,
			// hence the range 14 to 15.
			int price = int.Parse(Regex.Match(s.Run("show GameField/infoWindow/skip"), "skipPrice \"(\\d+)\"").Groups[1].Value);
			s.Run("tap GameField/infoWindow/skip");
			Assert.InRange(price, 14, 15);
			// Gems: 50 at the start, less 25 for the unlock, less the skip price.
			Assert.Equal(50 - 25 - price, Backend.GetInt("Gems"));
			// With the charges back, one tap on the still-selected optic makes the seventh item.
			s.Run(Optic);
			Assert.Equal(7, Tiles().Count(t => t == "fridge_1" || t == "set_1_1"));
		}
	}

	[Fact]
	public void B2_NoEnergyOpensTheEnergyWindow_NoChargesDoNothingUntilTheRechargeTimeHasPassed()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			Backend.SetInt("Energy", 0);
			// Two taps: one selects and one tries to make an item; with no energy the energy
			// window opens and the nine empty cells stay empty.
			Taps(s, Bag, 2);
			Assert.Contains("energy1 <energy1> [button]", s.Run("show GameField/energyWindow"));
			Assert.Equal(9, Count(null));

			s.RunScript("tap energyWindow/frame/energy1\n" + Optic + "\ntap GameField/infoWindow/unlock");
			// Eight taps: one selects, six use up the six charges (leaving currentEnergy 0), and
			// the last finds none.
			Taps(s, Optic, 8);
			Assert.Equal(94, Backend.GetInt("Energy"));
			Assert.Equal(0, At(23).currentEnergy);
			// A restart after the recharge time: the saved end of the recharge lies in the past.
			var board = Backend.GetString("Board");
			var end = At(23).rechargeEnd;
			// Replace works on the text: rechargeEnd appears in the saved Board string in the same
			// ToBinary form that is written in its place.
			Backend.SetString("Board", board.Replace(end, DateTime.Now.AddSeconds(-1).ToBinary().ToString()));
			s = Restart(game);
			// Back to the full six charges after the restart.
			Assert.Equal(6, At(23).currentEnergy);
			Assert.Contains("Merge it or tap it to get items.", s.RunScript(Optic + "\nshow GameField/infoWindow"));
		}
	}

	[Fact]
	public void B3_DragMergesEqualTilesAndBreaksTheCratesBeside_AnEmptyCellMoves_AnotherTileSwaps()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			Items(s, true, "basket_1", "basket_1");
			// Placed on 37 first and on 30 second.
			Assert.True(At(30).name == "basket_1" && At(37).name == "basket_1");
			// The crates next to 37 break: 36 and 44 (37 - 1 and 37 + 7, rows being seven wide),
			// while 43, which is only diagonal, stays a crate.
			s.Run("drag GameField/field/30 GameField/field/37");
			Assert.Equal("basket_2", At(37).name);
			Assert.Null(At(30));
			Assert.NotEqual("crate", At(36).name);
			Assert.NotEqual("crate", At(44).name);
			Assert.Equal("crate", At(43).name);
			// 17 is empty, so the tile just moves there.
			s.Run("drag GameField/field/37 GameField/field/17");
			Assert.Null(At(37));
			Assert.Equal("basket_2", At(17).name);
			// 31 holds bag_5, so the two tiles trade places.
			s.Run("drag GameField/field/17 GameField/field/31");
			Assert.Equal("bag_5", At(17).name);
			Assert.Equal("basket_2", At(31).name);
		}
	}

	[Fact]
	public void B3_TheLastLevelGivesABonus_TopLevelsDoNotMerge_ALockedTileStaysButMerges()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// Placed on 37, 30, 45 and 38: booklet_3 twice, booklet_4 on 45 and optic_1 on 38.
			Items(s, true, "booklet_3", "booklet_3", "booklet_4", "optic_1");
			// The two booklet_3 merge into booklet_4, the last level, which brings one bonus tile:
			// energy_1 or a chest.
			s.Run("drag GameField/field/30 GameField/field/37");
			Assert.Equal("booklet_4", At(37).name);
			Assert.Equal(1, Count("energy_1") + Count("chest"));
			// Two booklet_4 do not merge, and neither tile moves.
			s.Run("drag GameField/field/45 GameField/field/37");
			Assert.True(At(37).name == "booklet_4" && At(45).name == "booklet_4");
			// A locked tile neither moves to an empty cell nor swaps with a tile dropped on it.
			s.RunScript("drag GameField/field/23 GameField/field/24\ndrag GameField/field/45 GameField/field/23");
			Assert.True(At(23).name == "optic_1" && At(23).locked);
			Assert.Equal("booklet_4", At(45).name);
			// An equal tile merges into the locked one, giving an unlocked optic_2.
			s.Run("drag GameField/field/38 GameField/field/23");
			Assert.True(At(23).name == "optic_2" && !At(23).locked);
		}
	}

	[Fact]
	public void B4_TheInfoPanel_NameAndText_SellAndUndo_DuplicateForGems_UnlockForGems_WatchAnAdToFreeABubble()
	{
		using (var game = new TestGame())
		{
			var s = Board(game, "Lvl=2");
			Items(s, true, "basket_2", "basket_2");
			var info = s.RunScript("tap GameField/field/37\nshow GameField/infoWindow");
			Assert.Contains("infoHeader \"Basket. Level 2\"", info);
			Assert.Contains("info \"Merge two to make the next level.\"", info);
			Assert.Contains("duplicatePrice \"10\"", info);
			// Sell removes the tile; undo brings it back.
			s.Run("tap GameField/infoWindow/sell");
			Assert.Null(At(37));
			s.Run("tap GameField/infoWindow/undo");
			Assert.Equal("basket_2", At(37).name);
			// Duplicating a basket_2 costs 10 gems, so 50 becomes 40; the unlock then takes 25,
			// leaving 15.
			s.Run("tap GameField/infoWindow/duplicate");
			Assert.Equal(3, Count("basket_2"));
			Assert.Equal(40, Backend.GetInt("Gems"));
			s.RunScript(Optic + "\ntap GameField/infoWindow/unlock");
			Assert.False(At(23).locked);
			Assert.Equal(15, Backend.GetInt("Gems"));

			s.Run("drag GameField/field/30 GameField/field/37");
			// Merging the two basket_2 leaves a tile in a bubble; First picks the lowest cell
			// whose tile has one.
			int bubble = Enumerable.Range(0, 63).First(i => At(i)?.bubble != null);
			info = s.RunScript("tap GameField/field/" + bubble + "\nshow GameField/infoWindow");
			Assert.Contains("in a bubble", info);
			Assert.Contains("info \"Merge it to free it, or watch an ad.\"", info);
			// No ad is available, so watch only shows a message.
			Assert.Contains("No ad is ready.", s.RunScript("tap GameField/infoWindow/watch\nshow GameField/messageBox"));
		}
	}

	[Fact]
	public void B4_TooFewGemsOpenTheBank_AnUnlockSurvivesARestart()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			Items(s, true, "basket_4");
			// Gems: 50 less the duplicate and the 25-gem unlock leaves 5, so duplicating basket_4
			// cost 20.
			s.RunScript("tap GameField/field/37\ntap GameField/infoWindow/duplicate\n" + Optic + "\ntap GameField/infoWindow/unlock");
			Assert.Equal(5, Backend.GetInt("Gems"));
			// A second duplicate with only 5 gems opens the shop and changes nothing: still two
			// basket_4 and 5 gems.
			s.RunScript("tap GameField/field/37\ntap GameField/infoWindow/duplicate");
			Assert.Contains("title \"Shop\"", s.Run("show GameField/bankWindow"));
			Assert.Equal(2, Count("basket_4"));
			Assert.Equal(5, Backend.GetInt("Gems"));

			s = Restart(game);
			Assert.False(At(23).locked);
		}
	}

	[Fact]
	public void B5_TheItemInfoWindowShowsTheMergeChainAndWhatTheTileMakes()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// Two taps: one selects, and one makes an item that lands on 24.
			Taps(s, Bag, 2);
			var made = At(24).name;
			var window = s.RunScript("tap GameField/infoWindow/infoButton\nshow GameField/itemInfo");
			// The window text is cut at creates: before it is the bag's merge chain, and from it
			// on is what the bag makes.
			string chain = window.Substring(0, window.IndexOf("creates")), makes = window.Substring(window.IndexOf("creates"));
			Assert.Contains("title \"Bag\"", chain);
			Assert.Equal(4, Regex.Matches(chain, "unknown").Count);
			Assert.Contains("icon <bag_5>\n        lvl \"5\"", chain);
			Assert.StartsWith("creates \"Makes\"", makes);
			Assert.Equal(2, Regex.Matches(makes, "unknown").Count);
			Assert.Contains("icon <" + made + ">", makes);
			// Closes the window and opens the same view for the made item, whose lower part now
			// says what it is made from.
			window = s.RunScript("tap itemInfo/frame/close\ntap GameField/field/24\ntap GameField/infoWindow/infoButton\nshow GameField/itemInfo");
			Assert.Contains("creates \"Made from\"", window);
			Assert.Contains("icon <bag_", window);
		}
	}

	[Fact]
	public void B6_ADropOnTheStorageButtonStoresTheTile_TheWindowPlacesItBackAndBuysASlot_AFullStorageSaysSo()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// Seven taps: one selects and six make items, the first of them on 24.
			Taps(s, Bag, 7);
			var stored = At(24).name;
			s.Run("drag GameField/field/24 GameField/bottomUI/storage");
			Assert.Null(At(24));
			var window = s.RunScript("tap GameField/bottomUI/storage\nshow GameField/storageWindow");
			Assert.Contains("icon <" + stored + ">", window);
			// Six slots before buying, and buying one more costs 25.
			Assert.Equal(6, window.Split("slot(Clone)").Length - 1);
			Assert.Contains("price \"25\"", window);
			s.Run("tap \"storageWindow/frame/container/slot(Clone)/place\"");
			Assert.Equal(stored, At(24).name);
			// Storage is saved as an empty string once its only tile is placed back.
			Assert.Equal("", Backend.GetString("Storage"));
			// After wait 1 the window opens again; buy takes 25 gems (50 down to 25) and gives a
			// seventh slot.
			window = s.RunScript("wait 1\ntap GameField/bottomUI/storage\ntap buy\nshow GameField/storageWindow");
			Assert.Equal(7, window.Split("slot(Clone)").Length - 1);
			Assert.Equal(25, Backend.GetInt("Gems"));

			s.Run("tap storageWindow/frame/close");
			// Stores the six made items one by one.
			foreach (var cell in new[] { 24, 30, 32, 38, 25, 37 })
				s.Run("drag GameField/field/" + cell + " GameField/bottomUI/storage");
			// The saved Storage holds one ;-separated entry per stored tile.
			Assert.Equal(6, Backend.GetString("Storage").Split(';', StringSplitOptions.RemoveEmptyEntries).Length);
			// The next drop, bag_5 from 31, is refused with the full message and the bag stays on
			// 31.
			var msg = s.RunScript("drag GameField/field/31 GameField/bottomUI/storage\nshow \"GameField/boardIsFull(Clone)\"");
			Assert.Contains("The inventory is full!", msg);
			Assert.Equal("bag_5", At(31).name);
		}
	}

	[Fact]
	public void B7_AddedItemsQueueBehindTheInventoryButtonWhichPutsThemOnTheBoard_AFullBoardSaysSo()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			Items(s, false, "bag_1", "chest");
			// The icon shows the first queued item, bag_1, and the count covers both items.
			Assert.Contains("inventoryIcon <bag_1>\n  inventoryCountLabel <inventoryCountLabel>\n    inventoryCount \"2\"", s.Run("show GameField/inventory"));
			// The first inventory tap puts bag_1 on 37, and chest moves up to the icon.
			Assert.DoesNotContain("covered", s.Run("tap GameField/inventory"));
			Assert.Equal("bag_1", At(37).name);
			Assert.Contains("inventoryIcon <chest>", s.Run("show GameField/inventory"));
			// Nine taps: one selects, and eight items fill the eight cells still empty (nine free,
			// less bag_1 on 37).
			Taps(s, Bag, 9);
			Assert.Equal(0, Count(null));
			// With no empty cell left, the inventory keeps chest and its count stays 1.
			Assert.Contains("The board is full!", s.RunScript("tap GameField/inventory\nshow \"GameField/boardIsFull(Clone)\""));
			Assert.Contains("inventoryCount \"1\"", s.Run("show GameField/inventory"));
		}
	}

	[Fact]
	public void B8_EnergyGrowsByOneEveryTwoMinutesUpTo100_UnlimitedEnergyWhileItLasts()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// Five taps: one selects and four items cost 4 energy, 100 down to 96; the timer then
			// shows just under two minutes.
			Taps(s, Bag, 5);
			Assert.Equal(96, Backend.GetInt("Energy"));
			Assert.Contains("energyTime \"01:5", s.Run("show GameField/topUI/addEnergy"));
			// A restart after five minutes, then after an hour: the saved start of the energy timer lies that far back.
			Backend.SetString("EnergyStart", DateTime.Now.AddMinutes(-5).ToBinary().ToString());
			// Five minutes back gives two whole two-minute steps, adding 2 (96 to 98); a minute of
			// the third step has passed, so the timer reads under one minute.
			s = Restart(game);
			Assert.Equal(98, Backend.GetInt("Energy"));
			Assert.Contains("energyTime \"00:5", s.Run("show GameField/topUI/addEnergy"));
			// An hour back would add 30, but energy stops at 100 and EnergyStart is removed.
			Backend.SetString("EnergyStart", DateTime.Now.AddMinutes(-60).ToBinary().ToString());
			s = Restart(game);
			// Tapped here as Board does, since Restart does not leave the map mode.
			s.Run("tap GameField/bottomUI/maingame");
			Assert.Equal(100, Backend.GetInt("Energy"));
			Assert.False(Backend.HasKey("EnergyStart"));

			Items(s, true, "unlimenergy_1");
			// Select the tile, then use it: unlimited energy starts, and the counter shows the
			// infinity object with a timer.
			s.RunScript("tap GameField/field/37\ntap GameField/field/37");
			Assert.Contains("infinity <infinity>\n  energyTimeFrame <energyTimeFrame>\n    energyTime \"1", s.Run("show GameField/topUI/addEnergy"));
			// Three taps make two items, and energy stays at 100.
			Taps(s, Bag, 3);
			Assert.Equal(100, Backend.GetInt("Energy"));
			// The saved end of unlimited energy is set one second back; after the restart the key
			// is gone, and two taps (one item) bring energy to 99.
			Backend.SetString("UnlimEnergy", DateTime.Now.AddSeconds(-1).ToBinary().ToString());
			s = Restart(game);
			Assert.False(Backend.HasKey("UnlimEnergy"));
			Taps(s, Bag, 2);
			Assert.Equal(99, Backend.GetInt("Energy"));
		}
	}

	[Fact]
	public void B9_ExperienceFillsTheLevelBar_AFullBarOpensTheLevelWindowWithRewards_TheDeveloperPanelAddsAndOpensANewCafe()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// At level 1 the bar needs 1 experience point; the reward shown is shelf_5, and
			// getReward is off.
			var window = s.RunScript("tap GameField/topUI/addLvl\nshow GameField/levelWindow");
			Assert.Contains("lvlExp \"0/1\"", window);
			Assert.Contains("icon <shelf_5>", window);
			Assert.Contains("getReward <getReward> [button off]", window);
			Taps(s, "tap showDebug", 5);
			// The panel adds 100 gems (50 to 150), 2 stars kept under Coins, and the one
			// experience point that fills the bar.
			s.RunScript("type debugWindow/gems 100\ntype debugWindow/stars 2\ntype debugWindow/exp 1\ntap debugWindow/addGemsStars");
			Assert.Equal(150, Backend.GetInt("Gems"));
			Assert.Equal(2, Backend.GetInt("Coins"));
			window = s.Run("show GameField/levelWindow");
			Assert.Contains("newLvl \"2\"", window);
			Assert.Contains("getReward <getReward> [button]", window);
			// Lvl stays 1 until the reward is taken.
			Assert.Equal(1, Backend.GetInt("Lvl"));
			Assert.DoesNotContain("error", s.Run("tap levelWindow/frame/getReward"));
			Assert.Contains("inventoryIcon <shelf_5>", s.Run("show GameField/inventory"));
			// The bar of the new level starts empty.
			Assert.Contains("lvl \"2\"\n  lvlFill <lvlFill 0.00>", s.Run("show GameField/topUI/addLvl"));

			// The developer panel's levels control opens the new cafe window with its rewards.
			s.RunScript("tap GameField/topUI/addLvl\ntap debugWindow/levels");
			window = s.Run("show GameField/newcafeWindow");
			Assert.Contains("icon <chest>\n      slot(Clone) <slot>\n        icon <basket_4>\n      slot(Clone) <slot>\n        icon <safe_1>\n      slot(Clone) <slot>\n        icon <unlimenergy_1>", window);
			s.Run("tap newcafeWindow/frame/getReward");
			Assert.Equal(1, Backend.GetInt("Location"));
			// Five items: shelf_5 from the level reward plus the four cafe rewards.
			Assert.Contains("inventoryCount \"5\"", s.Run("show GameField/inventory"));
			s.RunScript("type debugWindow/item bag_1\ntap debugWindow/addItem");
			// One more item makes six.
			Assert.Contains("inventoryCount \"6\"", s.Run("show GameField/inventory"));
			s.RunScript("tap debugWindow/levels\nkey Escape");
			// Location moves to 2 and the count to 10 (6 plus the four rewards again), though
			// getReward is not tapped this time.
			Assert.Equal(2, Backend.GetInt("Location"));
			Assert.Contains("inventoryCount \"10\"", s.Run("show GameField/inventory"));
		}
	}

	[Fact]
	public void B10_MergeHintsPulseAPairOfEqualTiles()
	{
		using (var game = new TestGame())
		{
			var s = Board(game);
			// Placed on 37, 30 and 45, so the shelf_1 pair sits on 37 and 45, and booklet_1, with
			// no partner, sits on 30.
			Items(s, true, "shelf_1", "booklet_1", "shelf_1");
			float pair = 0, other = 0;
			// Sixty waits of 0.1: pair keeps the largest scale both pair tiles had at the same
			// moment (the smaller of the two), and other keeps the largest scale of the lone tile.
			for (int i = 0; i < 60; i++)
			{
				s.Run("wait 0.1");
				pair = Math.Max(pair, Math.Min(At(37).transform.localScale.y, At(45).transform.localScale.y));
				other = Math.Max(other, At(30).transform.localScale.y);
			}
			Assert.True(At(37).name == "shelf_1" && At(45).name == "shelf_1" && At(30).name == "booklet_1");
			// Both pair tiles grew past 1.1 together, while the lone tile never left scale 1.
			Assert.True(pair > 1.1f);
			Assert.Equal(1f, other);
		}
	}
}
