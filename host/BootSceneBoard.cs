// The boot scene's board: the GameField canvas (kept across loads by GameField itself, and with it everything under it).
// Screen layout (1366x768): the 7x9 cells in the middle (a GridLayoutGroup, cells named "0".."62" row by row from the
// upper left), the customers in a column on the left, the inventory and the event button at the lower left, the info
// panel of the selected tile on the right with the bottom bar's buttons below it, the top bar across the top; then the
// windows, the story windows, the message box, the tutorial overlay and the tooltip on top.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class BootScene
{
	static void BuildGameField()
	{
		GameObject root = Wiring.Ui("GameField", null, W / 2f, H / 2f, W, H);
		root.AddComponent<GraphicRaycaster>();
		Transform r = root.transform;
		GameField gf = root.AddComponent<GameField>();

		// The cafes of the renovation (not played here: GameField.Awake turns every Location off); their count is how far
		// the developer panel can unlock new cafes (NewCafe rewards at cafes 1, 2 and 4).
		gf.locations = new Location[5];
		for (int i = 0; i < gf.locations.Length; i++)
		{
			GameObject cafe = new GameObject("cafe_" + (i + 1));
			cafe.transform.SetParent(r, false);
			gf.locations[i] = cafe.AddComponent<Location>();
		}

		// Templates the scripts copy: inactive, so only their copies run.
		GameObject templates = Wiring.Ui("templates", r, 0, 0, 0, 0);
		templates.SetActive(false);
		Transform tp = templates.transform;
		gf.fieldCell1 = Cell("fieldCell1", tp);
		gf.fieldCell2 = Cell("fieldCell2", tp);
		BuildSequences(gf, tp);
		gf.characters = Customers(gf, r);
		gf.customerSlot = CustomerSlotTemplate(tp);
		gf.lootBox = LootBoxTemplate(tp);
		Text full = Wiring.Text("boardIsFull", tp, 0, 0, 600, 60, "boardisfull");
		full.raycastTarget = false;
		full.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
		full.gameObject.AddComponent<LocalizedString>();
		full.gameObject.AddComponent<FullBoardMessage>();
		gf.boardIsFull = full.gameObject;

		// The board: GameField.Awake makes the 63 cells under it.
		Transform field = Wiring.Ui("field", r, 0, -20, 7 * 72, 9 * 72).transform;
		GridLayoutGroup grid = field.gameObject.AddComponent<GridLayoutGroup>();
		grid.cellSize = new Vector2(72, 72);
		grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		grid.constraintCount = GameField.fieldWidth;
		gf.fieldTransform = field;

		BuildCustomers(gf, r);
		EventButton eventButton = BuildLowerLeft(gf, r);
		BuildInfoPanel(gf, r);
		BuildTopBar(gf, r);
		BuildBottomBar(gf, r);

		// The selection frame and the marks GameField copies onto tiles (hidden by its Start), and the hint hand.
		gf.selection = Pic("selection", r, 0, 0, 76, 76).gameObject;
		gf.checkmark = Pic("checkmark", r, 0, 0, 26, 26).gameObject;
		gf.locked = Pic("locked", r, 0, 0, 64, 64).gameObject;
		gf.bubble = Pic("bubble", r, 0, 0, 70, 70).gameObject;
		gf.energyIcon = Pic("energyIcon", r, 0, 0, 20, 20).gameObject;
		gf.timerIcon = Pic("timerIcon", r, 0, 0, 20, 20).gameObject;
		gf.hand = Pic("hand", r, 0, 0, 60, 60).gameObject.AddComponent<CanvasGroup>();

		GameObject sounds = Wiring.Ui("sfx", r, 0, 0, 0, 0);
		gf.sfxList = Sources(sounds.transform, SfxNames);
		AudioSource Sound(string name) => Array.Find(gf.sfxList, s => s.name == name);
		gf.sfxBtn = Sound("btn");
		gf.sfxMerge = Sound("merge");
		gf.sfxWoosh = Sound("woosh");
		gf.sfxBox = Sound("box");
		gf.sfxOrder = Sound("order");
		gf.sfxChapter = Sound("chaptertitle");
		gf.sfxMissionApply = Sound("missionapply");
		gf.sfxNewLvl = Sound("newlvl");
		// The music by the names the chapters' locations give (GameField.UpdateMusic); the first plays from the start.
		GameObject music = Wiring.Ui("music", r, 0, 0, 0, 0);
		gf.music = Sources(music.transform, "dreamland", "puzzle").Select(s => s.gameObject.AddComponent<AudioFader>()).ToArray();
		foreach (AudioFader fader in gf.music)
			fader.isMusic = true;

		// The "wow" pictures a served order shows.
		gf.vowels = new[] { Pic("wow1", r, 0, 100, 300, 120).gameObject, Pic("wow2", r, 0, 100, 300, 120).gameObject };

		BuildWindows(gf, r, eventButton);
		BuildStoryWindows(r);
		gf.messageBox = MenuScene.BuildMessageBox(r);
		OnTop(gf.messageBox);
		BuildTutorial(r);
		BuildTooltip(r);
		Wiring.Wire(gf);
		// The event bundle belongs to an event board: the main board, which has the bundles on sale, has none.
		UnityEngine.Object.DestroyImmediate(gf.eventBundleOnSale.gameObject);
		gf.eventBundleOnSale = null;
	}

	// A cell of the board: its image takes the taps (FieldCell.Start gives it the FieldButton), the glow shows where a
	// dragged tile may merge.
	static FieldCell Cell(string name, Transform parent)
	{
		Image image = Wiring.Image(name, parent, 0, 0, 72, 72);
		FieldCell cell = image.gameObject.AddComponent<FieldCell>();
		cell.glow = Pic("glow", image.transform, 0, 0, 72, 72).gameObject;
		cell.glow.SetActive(false);
		return cell;
	}

	// The customers' column at the left edge, from the top down (customersArea must not start left of its parent:
	// GameField moves it right while its x is below 0). Its first child is the tutorial customer (hidden at start).
	static void BuildCustomers(GameField gf, Transform r)
	{
		Transform customers = Wiring.Ui("customers", r, 20 - W / 2f, 684 - H / 2f, 0, 0).transform;
		RectTransform area = (RectTransform)Wiring.Ui("customersArea", customers, 0, 0, 400, 530).transform;
		area.pivot = new Vector2(0f, 1f);
		GridLayoutGroup grid = area.gameObject.AddComponent<GridLayoutGroup>();
		grid.cellSize = new Vector2(400, 100);
		grid.spacing = new Vector2(0, 6);
		grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		grid.constraintCount = 1;
		gf.customersArea = area;
		gf.tutorialCustomer = Wiring.Button("tutorialCustomer", area, 200, -50, 400, 100);
	}

	// The inventory (the queue of items to place; tapping it puts the first on the board), the points the tutorial's hand
	// moves between ("GameField/inv2" to "GameField/inv1"), the event button and the (hidden) delivery rush button.
	static EventButton BuildLowerLeft(GameField gf, Transform r)
	{
		Button inventory = Wiring.Button("inventory", r, 100 - W / 2f, 80 - H / 2f, 100, 80);
		gf.inventory = inventory.gameObject;
		gf.inventoryIcon = Pic("inventoryIcon", inventory.transform, 0, 0, 64, 64);
		gf.inventoryCountLabel = Pic("inventoryCountLabel", inventory.transform, 40, 30, 36, 28).gameObject;
		gf.inventoryCount = Label("inventoryCount", gf.inventoryCountLabel.transform, 0, 0, 36, 28);
		Wiring.Ui("inv1", r, 100 - W / 2f, 80 - H / 2f, 0, 0);
		Wiring.Ui("inv2", r, 100 - W / 2f, 200 - H / 2f, 0, 0);

		GameObject go = Wiring.Ui("eventButton", r, 240 - W / 2f, 80 - H / 2f, 110, 80);
		EventButton eventButton = go.AddComponent<EventButton>();
		eventButton.eventName = "FairEvent";
		eventButton.eventScene = "fair";
		eventButton.boardPrefix = "Fair";
		eventButton.showWhenActiveOnly = true;
		eventButton.button = Wiring.Button("button", go.transform, 0, 0, 110, 80, "thefair");
		eventButton.active = Wiring.Ui("active", eventButton.button.transform, 0, -30, 0, 0);
		eventButton.timer = Label("timer", eventButton.active.transform, 0, 0, 110, 24);
		eventButton.inactive = Wiring.Ui("inactive", eventButton.button.transform, 0, -30, 0, 0);
		eventButton.timerto = Label("timerto", eventButton.inactive.transform, 0, 0, 110, 24);
		gf.deliveryRushPlay = Wiring.Button("deliveryRushPlay", r, 360 - W / 2f, 80 - H / 2f, 100, 80);
		return eventButton;
	}

	// The info panel of the selected tile: its name and level, its text, and the actions on it.
	static void BuildInfoPanel(GameField gf, Transform r)
	{
		Image panel = Wiring.Image("infoWindow", r, 460, 90, 400, 420);
		Transform p = panel.transform;
		gf.infoWindow = panel.gameObject;
		gf.infoHeaderCenter = Label("infoHeaderCenter", p, 0, 150, 380, 40);
		gf.infoIcon = Wiring.Button("infoIcon", p, -140, 130, 90, 90).gameObject;
		gf.infoImage = Pic("infoImage", gf.infoIcon.transform, 0, 0, 64, 64);
		gf.infoHeader = Label("infoHeader", p, 40, 150, 260, 40);
		gf.infoButton = Wiring.Button("infoButton", p, 160, 100, 50, 50, "i");
		gf.info = Label("info", p, 0, 30, 380, 100);
		gf.sell = Wiring.Button("sell", p, -125, -60, 120, 50, "sell");
		gf.sellPrice = Label("sellPrice", gf.sell.transform, 0, -34, 120, 20);
		gf.duplicate = Wiring.Button("duplicate", p, 0, -60, 120, 50, "duplicate");
		gf.duplicatePrice = Label("duplicatePrice", gf.duplicate.transform, 0, -34, 120, 20);
		gf.skip = Wiring.Button("skip", p, 125, -60, 120, 50, "skip");
		gf.skipPrice = Label("skipPrice", gf.skip.transform, 0, -34, 120, 20);
		gf.skipTime = Label("skipTime", gf.skip.transform, 0, 34, 120, 20);
		gf.undo = Wiring.Button("undo", p, -125, -140, 120, 50, "undo");
		gf.unlock = Wiring.Button("unlock", p, 0, -140, 120, 50, "unlock");
		gf.unlockPrice = Label("unlockPrice", gf.unlock.transform, 0, -34, 120, 20);
		gf.open = Wiring.Button("open", p, 125, -140, 120, 50);
		gf.openTime = Label("openTime", gf.open.transform, 0, -34, 120, 20);
		gf.watch = Wiring.Button("watch", p, 0, -185, 160, 40);
		gf.watchTimer = Label("watchTimer", gf.watch.transform, 100, 0, 60, 20);
	}

	// The top bar (GameField fades it and moves it up while the story runs): level, stars, energy, gems, shop, options.
	static void BuildTopBar(GameField gf, Transform r)
	{
		GameObject bar = Wiring.Ui("topUI", r, 0, 0, 0, 0);
		bar.AddComponent<CanvasGroup>();
		Transform t = bar.transform;
		gf.topUI = t;
		float y = 718 - H / 2f;
		gf.addLvl = Wiring.Button("addLvl", t, 90 - W / 2f, y, 150, 50);
		gf.lvl = Label("lvl", gf.addLvl.transform, -50, 0, 50, 40);
		gf.lvlFill = Pic("lvlFill", gf.addLvl.transform, 25, 0, 90, 20);
		gf.addCoins = Wiring.Button("addCoins", t, 270 - W / 2f, y, 150, 50);
		Pic("star", gf.addCoins.transform, -50, 0, 40, 40);
		gf.coins = Label("coins", gf.addCoins.transform, 20, 0, 90, 40);
		gf.addEnergy = Wiring.Button("addEnergy", t, 450 - W / 2f, y, 150, 50);
		Pic("energyIcon", gf.addEnergy.transform, -50, 0, 40, 40);
		gf.energy = Label("energy", gf.addEnergy.transform, 20, 0, 90, 40);
		gf.infinity = Pic("infinity", gf.addEnergy.transform, 20, 0, 40, 30).gameObject;
		gf.energyTimeFrame = Pic("energyTimeFrame", gf.addEnergy.transform, 0, -36, 110, 24).gameObject;
		gf.energyTime = Label("energyTime", gf.energyTimeFrame.transform, 0, 0, 110, 24);
		gf.addCrystals = Wiring.Button("addCrystals", t, 630 - W / 2f, y, 150, 50);
		Pic("gem", gf.addCrystals.transform, -50, 0, 40, 40);
		gf.crystals = Label("crystals", gf.addCrystals.transform, 20, 0, 90, 40);
		gf.shop = Wiring.Button("shop", t, 1180 - W / 2f, y, 120, 50, "shop");
		gf.shopNotification = Pic("shopNotification", gf.shop.transform, 50, 20, 20, 20).gameObject;
		gf.settings = Wiring.Button("settings", t, 1310 - W / 2f, y, 80, 50);
	}

	// The bottom bar's buttons under the info panel, three rows of four (GameField shows and hides them by mode).
	static void BuildBottomBar(GameField gf, Transform r)
	{
		GameObject bar = Wiring.Ui("bottomUI", r, 0, 100, 0, 0);
		bar.AddComponent<CanvasGroup>();
		Transform b = bar.transform;
		gf.bottomUI = b;
		gf.storage = BarButton(b, "storage", 0, 0, "storage");
		gf.map = BarButton(b, "map", 1, 0, null);
		gf.mapNotification = Pic("mapNotification", gf.map.transform, 35, 20, 20, 20).gameObject;
		gf.play = BarButton(b, "play", 2, 0, "play");
		gf.cafes = BarButton(b, "cafes", 3, 0, "mission");
		gf.collectables = BarButton(b, "collectables", 0, 1, "collection");
		gf.renovation = BarButton(b, "renovation", 1, 1, null);
		gf.renovationBack = BarButton(b, "renovationBack", 2, 1, null);
		// Back from the map mode (GameField.Start and each star switch to it) to the board's buttons: storage, map, shop.
		gf.maingame = BarButton(b, "maingame", 3, 1, null);
		gf.maingame.onClick.AddListener(gf.CompleteTutorial);
		gf.starterKits = BarButton(b, "starterKits", 0, 2, "starterkits");
		gf.removeAds = BarButton(b, "removeAds", 1, 2, "removeads");
		gf.bundleOnSales = BarButton(b, "bundleOnSales", 2, 2, null);
		gf.deliveryRushMainScreen = BarButton(b, "deliveryRushMainScreen", 3, 2, null);
	}

	// Column 0..3 from x = 993, row 0..2 from y = 200 down (screen pixels; the bar itself stands 100 px up).
	static Button BarButton(Transform bar, string name, int column, int row, string label)
	{
		return Wiring.Button(name, bar, 993 + 100 * column - W / 2f, 200 - 70 * row - H / 2f - 100, 90, 60, label);
	}
}
