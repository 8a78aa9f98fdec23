// The board's windows in the boot scene (children of GameField, each hidden by its own Start until shown): item info,
// storage, energy, the bank (daily deals, chests, remove-ads and starter-kit sections), starter kits, remove ads, bundles
// on sale, a customer's card, the collection, the star window, the level window (with the developer
// panel behind five taps on "showDebug"), the new cafe, the cafe map, the delivery rush, the weekly event, the options.
// Each is a Win (see BootScene.cs): "back" is the shade over the screen, the content is under "frame".
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class BootScene
{
	static void BuildWindows(GameField gf, Transform r, EventButton eventButton)
	{
		gf.itemInfo = BuildItemInfo(r);
		gf.storageWindow = BuildStorage(r);
		gf.energyWindow = BuildBuyEnergy(r);
		// The character card before the bank: its level-up opens the bank when gems are short, which must show over it.
		gf.customerInfo = BuildCustomerInfo(r);
		gf.charactersInfo = BuildCharacters(r);
		gf.bankWindow = BuildBank(r);
		gf.bankWindow1 = gf.bankWindow;
		gf.starterKit = BuildStarterKits(r);
		gf.noAds = BuildNoAds(r);
		gf.bundleOnSale = BuildBundleOnSale(r);
		gf.coinsWindow = BuildCoins(r);
		gf.levelWindow = BuildNewLevel(r);
		gf.newcafeWindow = BuildNewCafe(r);
		gf.locationsWindow = BuildLocations(r);
		gf.deliveryInfoWindow = BuildDeliveryRush(r);
		GameObject rush = Wiring.Ui("deliveryRushInfo", r, 0, 0, 0, 0);
		rush.SetActive(false);
		gf.deliveryRushInfo = rush.AddComponent<DeliveryRushInfo>();
		eventButton.theFair = BuildTheFair(r, eventButton);
		gf.options = BuildOptions(r);
	}

	// A merge chain (the selected tile marked) and what the tile makes or what makes it.
	static ItemInfo BuildItemInfo(Transform parent)
	{
		Win w = new Win("itemInfo", parent, 1.3f, 760, 460);
		ItemInfo info = w.Script<ItemInfo>();
		info.frame = w.frame;
		info.back = w.back;
		info.close = w.Close();
		info.title = w.Text("title", 0, 190, 600, 50);
		info.container = w.Grid("container", 0, 110, 720, 100, 80, 8);
		info.creates = w.Text("creates", 0, 10, 600, 40);
		info.container1 = w.Grid("container1", 0, -80, 720, 100, 80, 8);
		Image slot = w.Image("slot", 0, 0, 80, 80);
		info.slot = slot.gameObject.AddComponent<ItemInfoSlot>();
		info.slot.frame = slot;
		info.slot.back = w.Image("back", 0, 0, 76, 76, slot.transform);
		info.slot.icon = w.Image("icon", 0, 0, 64, 64, slot.transform);
		info.slot.unknown = w.Text("unknown", 0, 0, 64, 64, "?", slot.transform).gameObject;
		info.slot.lvl = w.Text("lvl", 28, -28, 24, 24, "", slot.transform);
		return info;
	}

	// The stored tiles: place one back, see its info, buy a slot more.
	static Storage BuildStorage(Transform parent)
	{
		Win w = new Win("storageWindow", parent, 2.6f, 560, 420);
		Storage storage = w.Script<Storage>();
		storage.frame = w.frame;
		storage.back = w.back;
		storage.close = w.Close();
		w.Key("title", 0, 175, 400, 40, "storage");
		storage.container = w.Grid("container", 0, 20, 440, 330, 100, 4);
		Image slot = w.Image("slot", 0, 0, 100, 100);
		storage.slot = slot.gameObject.AddComponent<StorageSlot>();
		storage.slot.place = w.Button("place", 0, 0, 100, 100, null, slot.transform);
		storage.slot.icon = w.Image("icon", 0, 0, 64, 64, slot.transform);
		storage.slot.info = w.Button("info", 35, 35, 30, 30, "i", slot.transform);
		storage.slot.buy = w.Button("buy", 0, 0, 90, 60, null, slot.transform);
		storage.slot.price = w.Text("price", 0, 0, 80, 40, "", storage.slot.buy.transform);
		return storage;
	}

	// 100 energy for gems, or energy for an ad.
	static BuyEnergy BuildBuyEnergy(Transform parent)
	{
		Win w = new Win("energyWindow", parent, 2.6f, 520, 320);
		BuyEnergy energy = w.Script<BuyEnergy>();
		energy.frame = w.frame;
		energy.back = w.back;
		energy.close = w.Close();
		w.Key("title", 0, 120, 400, 40, "energy");
		energy.energy1 = w.Button("energy1", -120, -20, 200, 140);
		w.Text("amount", 0, 30, 180, 30, "+100", energy.energy1.transform);
		energy.price = w.Text("price", 0, -30, 180, 30, "", energy.energy1.transform);
		energy.energy2 = w.Button("energy2", 120, -20, 200, 140);
		energy.count = w.Text("count", 0, 30, 180, 30, "", energy.energy2.transform);
		w.Key("free", 0, -30, 180, 30, "free", energy.energy2.transform);
		return energy;
	}

	// The bank: daily deals (Shop), chests, the remove-ads and starter-kit sections. The sections stand in place in the
	// frame; "content", which the bank scrolls to a section, is an empty object here.
	static Bank BuildBank(Transform parent)
	{
		Win w = new Win("bankWindow", parent, 1.12f, 1100, 660);
		Bank bank = w.Script<Bank>();
		bank.frame = w.frame;
		bank.back = w.back;
		bank.close = w.Close();
		bank.restore = w.Ui("restore", 0, 0, 0, 0);
		bank.content = (RectTransform)w.Ui("content", 0, 0, 0, 0).transform;
		bank.bundles = new BundleSlot[0];
		w.Key("title", 0, 300, 400, 40, "shop");

		// The daily deals: a frame of the bank's frame, not a window of its own (no back or close, no fading).
		GameObject deals = w.Ui("shop", -230, 20, 560, 520);
		Shop shop = deals.AddComponent<Shop>();
		bank.shop = shop;
		shop.frame = (RectTransform)deals.transform;
		w.Key("title", 0, 230, 400, 40, "dailydeals", deals.transform);
		shop.container = w.Grid("container", 0, 40, 480, 320, 150, 3, deals.transform);
		shop.refresh = w.Text("refresh", -110, -220, 300, 40, "", deals.transform);
		shop.refreshNow = w.Button("refreshNow", 150, -220, 180, 50, null, deals.transform);
		w.Text("price", 0, 0, 160, 40, "20", shop.refreshNow.transform);
		Image slot = w.Image("slot", 0, 0, 150, 150, deals.transform);
		Transform s = slot.transform;
		shop.slot = slot.gameObject.AddComponent<ShopSlot>();
		shop.slot.icon = w.Image("icon", 0, 25, 64, 64, s);
		shop.slot.left = w.Text("left", 0, -15, 140, 26, "", s);
		shop.slot.buyFree = w.Button("buyFree", 0, -52, 130, 40, "free", s);
		shop.slot.buyCoin = w.Button("buyCoin", 0, -52, 130, 40, null, s);
		shop.slot.priceCoin = w.Text("priceCoin", 0, 0, 120, 36, "", shop.slot.buyCoin.transform);
		shop.slot.buyGem = w.Button("buyGem", 0, -52, 130, 40, null, s);
		shop.slot.priceGem = w.Text("priceGem", 0, 0, 120, 36, "", shop.slot.buyGem.transform);
		shop.slot.checkmark = w.Image("checkmark", 45, 45, 40, 40, s).gameObject;

		GameObject chestSection = w.Ui("chests", 330, 150, 380, 220);
		Chests chests = chestSection.AddComponent<Chests>();
		w.Key("title", 0, 90, 300, 36, "chests", chestSection.transform);
		chests.buy1 = w.Button("buy1", -90, -20, 160, 140, null, chestSection.transform);
		chests.chest1 = w.Image("chest1", 0, 20, 80, 80, chests.buy1.transform).gameObject;
		chests.chest1Price = w.Text("chest1Price", 0, -45, 140, 30, "", chests.buy1.transform);
		chests.buy10 = w.Button("buy10", 90, -20, 160, 140, null, chestSection.transform);
		chests.chest10 = w.Image("chest10", 0, 20, 80, 80, chests.buy10.transform).gameObject;
		chests.chest10Price = w.Text("chest10Price", 0, -45, 140, 30, "", chests.buy10.transform);

		// Remove ads, as a section (no close button, no frame: NoAds neither hides nor fades it).
		GameObject noads = w.Ui("noads", 330, -60, 380, 120);
		w.Key("title", 0, 30, 300, 36, "removeads", noads.transform);
		bank.noads = noads.AddComponent<NoAds>();
		bank.noads.timer = w.Text("timer", 0, -20, 300, 36, "", noads.transform);

		bank.SK1 = w.Image("SK1", 230, -220, 180, 100).gameObject;
		bank.SKTimer1 = w.Text("SKTimer1", 0, -30, 160, 30, "", bank.SK1.transform);
		bank.SK2 = w.Image("SK2", 430, -220, 180, 100).gameObject;
		bank.SKTimer2 = w.Text("SKTimer2", 0, -30, 160, 30, "", bank.SK2.transform);
		return bank;
	}

	// The two starter kits (nothing can be bought: the buy buttons have no purchase behind them).
	static StarterKits BuildStarterKits(Transform parent)
	{
		Win w = new Win("starterKit", parent, 0.91f, 900, 560);
		StarterKits kits = w.Script<StarterKits>();
		kits.frame = w.frame;
		kits.close = w.Close();
		w.Key("title", 0, 240, 400, 40, "starterkits");
		kits.timer = w.Text("timer", 0, 200, 300, 36);
		kits.lastChance = w.Key("lastChance", 0, 200, 400, 36, "offerexpire").gameObject;
		kits.chef = w.Image("chef", -380, -200, 100, 140).gameObject;
		kits.slot1 = Kit(w, "slot1", -220, out kits.buy1, out kits.soldout1);
		kits.slot2 = Kit(w, "slot2", 220, out kits.buy2, out kits.soldout2);
		kits.slot2_expensive = Kit(w, "slot2_expensive", 220, out kits.buy2_expensive, out kits.soldout2_expensive);
		kits.set1 = w.Image("set1", -220, 60, 300, 120).gameObject;
		kits.set2 = w.Image("set2", 220, 60, 300, 120).gameObject;
		return kits;
	}

	static GameObject Kit(Win w, string name, float x, out GameObject buy, out GameObject soldout)
	{
		Button slot = w.Button(name, x, -20, 380, 380);
		buy = w.Button("buy", 0, -150, 200, 60, null, slot.transform).gameObject;
		soldout = w.Image("soldout", 0, 0, 200, 80, slot.transform).gameObject;
		return slot.gameObject;
	}

	// The remove-ads offer with its 48 hour timer (no purchase).
	static NoAds BuildNoAds(Transform parent)
	{
		Win w = new Win("noAds", parent, 1.4f, 600, 400);
		NoAds noAds = w.Script<NoAds>();
		noAds.frame = w.frame;
		noAds.close = w.Close();
		noAds.restore = w.Ui("restore", 0, 0, 0, 0);
		w.Key("title", 0, 160, 400, 40, "removeads");
		noAds.timer = w.Text("timer", 0, 100, 300, 36);
		return noAds;
	}

	// The bundles on sale, one a step (BundleOnSale 1..4), each with its 24 hour timer (no purchase).
	static BundleOnSale BuildBundleOnSale(Transform parent)
	{
		Win w = new Win("bundleOnSale", parent, 1.4f, 960, 460);
		BundleOnSale sale = w.Script<BundleOnSale>();
		sale.frame = w.frame;
		sale.close = w.Close();
		sale.bundles = new List<BundleSlot>();
		for (int i = 0; i < 4; i++)
		{
			Image image = w.Image("bundle" + (i + 1), -345 + 230 * i, -10, 210, 320);
			BundleSlot slot = image.gameObject.AddComponent<BundleSlot>();
			slot.bundleId = i + 1;
			slot.saleFrame = w.Image("saleFrame", 0, 0, 210, 320, image.transform).gameObject;
			slot.timer = w.Text("timer", 0, 130, 200, 30, "", image.transform);
			slot.buttonSale = w.Button("buttonSale", 0, -120, 180, 50, null, image.transform).gameObject;
			slot.buttonNormal = w.Button("buttonNormal", 0, -120, 180, 50, null, image.transform).gameObject;
			sale.bundles.Add(slot);
		}
		return sale;
	}

	// A collectable character's card: level, experience, orders; level up for gems (with a confirmation).
	static CustomerInfo BuildCustomerInfo(Transform parent)
	{
		Win w = new Win("customerInfo", parent, 1.456f, 900, 620);
		CustomerInfo info = w.Script<CustomerInfo>();
		info.frame = w.frame;
		info.back = w.back;
		info.close = w.Close();
		info.header = w.Text("header", 0, 270, 600, 50);
		info.framevip = w.Image("framevip", -300, 120, 230, 230).gameObject;
		info.vipCard = w.Image("vipCard", -300, 120, 220, 220).gameObject;
		info.vipCard1 = w.Image("vipCard1", -300, -90, 120, 60).gameObject;
		info.vipCard2 = w.Image("vipCard2", -300, -150, 120, 60).gameObject;
		info.avatar = w.Image("avatar", -300, 120, 200, 200);
		info.fx = w.Image("fx", -300, 120, 260, 260).gameObject;
		info.fx1 = w.Image("fx1", 100, 60, 420, 60).gameObject;
		info.lvlIcon = w.Image("lvlIcon", -390, 20, 60, 60).gameObject;
		info.lvl = w.Text("lvl", 0, 0, 60, 60, "", info.lvlIcon.transform);
		info.nextLvl = w.Text("nextLvl", -210, 20, 60, 60);
		// The description's parent is moved to (0, 0) on Show: it stands there already.
		GameObject about = w.Ui("about", 0, 0, 0, 0);
		info.info = w.Text("info", 100, 180, 500, 100, "", about.transform);
		info.plate = w.Ui("plate", 100, 60, 420, 40);
		info.bar = w.Image("bar", 100, 60, 420, 30).gameObject;
		info.expFill = w.Image("expFill", 0, 0, 410, 24, info.bar.transform);
		info.expProgress = w.Text("expProgress", 0, 0, 200, 30, "", info.bar.transform);
		info.currency = new[] { w.Image("star", 20, 0, 40, 40).gameObject, w.Image("coin", 20, 0, 40, 40).gameObject };
		info.coins = w.Text("coins", 100, 0, 120, 40);
		info.ordersleft = w.Text("ordersleft", 260, 0, 120, 40);
		info.currentOrders = w.Text("currentOrders", 260, -40, 120, 30);
		info.levelupOrders = w.Text("levelupOrders", 360, -40, 80, 30);
		info.missingCards = w.Text("missingCards", 360, 0, 80, 40);
		info.container = w.Grid("container", 0, -120, 600, 90, 80, 6);
		info.icon = w.Image("icon", 0, 0, 80, 80).gameObject;
		info.upgrade = w.Button("upgrade", 250, -250, 220, 60, "levelup");
		info.upgradePrice = w.Text("upgradePrice", 0, -40, 150, 30, "", info.upgrade.transform);
		info.addLvl = w.Button("addLvl", -380, -260, 50, 40);
		info.addPlates = w.Button("addPlates", -320, -260, 50, 40);
		info.help1 = w.Button("help1", 0, 0, 600, 200, "collection");
		info.help2 = w.Button("help2", 0, 0, 600, 200, "collection");
		info.help3 = w.Button("help3", 0, 0, 600, 200, "collection");
		info.help4 = w.Button("help4", 0, 0, 600, 200, "levelup");
		info.help4_levelup = w.Button("help4_levelup", 250, -250, 220, 60, "levelup");
		info.confirmation = Wiring.Image("confirmation", w.frame, 0, 0, 500 / w.scale, 300 / w.scale).gameObject;
		Transform c = info.confirmation.transform;
		w.Key("title", 0, 100, 400, 40, "levelup", c);
		info.missingCardsConfirmation = w.Text("missingCardsConfirmation", 0, 30, 300, 40, "", c);
		info.upgradeConfirm = w.Button("upgradeConfirm", -100, -90, 160, 56, "ok", c);
		info.upgradeClose = w.Button("upgradeClose", 100, -90, 160, 56, "cancel", c);
		return info;
	}

	// The collection: one slot a collectable character (unlocked ones open their card).
	static Characters BuildCharacters(Transform parent)
	{
		Win w = new Win("charactersInfo", parent, 1f, 1000, 620);
		Characters characters = w.Script<Characters>();
		characters.frame = w.frame;
		characters.back = w.back;
		characters.close = w.Close();
		w.Key("title", 0, 270, 400, 50, "collection");
		characters.content = w.Grid("content", 0, 20, 880, 420, 200, 4);
		Image slot = Wiring.Image("slot", w.frame, 0, 0, 200, 200);
		characters.slot = slot.gameObject.AddComponent<CharacterSlot>();
		characters.slot.button = slot.gameObject.AddComponent<Button>();
		characters.slot.avatar = Pic("avatar", slot.transform, 0, 20, 140, 140);
		characters.slot.unknown = Label("unknown", slot.transform, 0, 20, 140, 140, "?").gameObject;
		characters.slot.lvl = Label("lvl", slot.transform, -70, 80, 50, 30);
		characters.slot.ordersleft = Label("ordersleft", slot.transform, 0, -75, 180, 30);
		return characters;
	}

	// The star window of the renovation (play from there).
	static Coins BuildCoins(Transform parent)
	{
		Win w = new Win("coinsWindow", parent, 1.56f, 600, 400);
		Coins coins = w.Script<Coins>();
		coins.frame = w.frame;
		coins.back = w.back;
		coins.close = w.Close();
		w.Key("title", 0, 150, 400, 40, "stars");
		coins.play = w.Button("play", 0, -120, 220, 60, "play");
		return coins;
	}

	// The level window: the level bar, the next level's reward, and the developer panel behind five taps on showDebug.
	static NewLevel BuildNewLevel(Transform parent)
	{
		Win w = new Win("levelWindow", parent, 2.6f, 640, 520);
		NewLevel level = w.Script<NewLevel>();
		level.frame = w.frame;
		level.back = w.back;
		level.close = w.Close();
		level.title = w.Key("title", 0, 220, 400, 40, "level");
		level.lvlObj = w.Ui("lvlObj", 0, 140, 0, 0);
		level.lvl = w.Text("lvl", -200, 0, 80, 50, "", level.lvlObj.transform);
		level.lvlFill = w.Image("lvlFill", 40, 0, 320, 30, level.lvlObj.transform);
		level.lvlExp = w.Text("lvlExp", 40, 0, 200, 30, "", level.lvlObj.transform);
		level.newLvlIcon = w.Image("newLvlIcon", 0, 150, 120, 120).gameObject;
		level.newLvl = w.Text("newLvl", 0, 0, 100, 60, "", level.newLvlIcon.transform);
		level.container = w.Grid("container", 0, 40, 400, 100, 90, 4);
		Image slot = w.Image("slot", 0, 0, 90, 90);
		level.slot = slot.gameObject.AddComponent<NewLevelSlot>();
		level.slot.icon = w.Image("icon", 0, 0, 64, 64, slot.transform);
		level.getReward = w.Button("getReward", 0, -120, 240, 60, "claim");
		level.showDebug = w.Button("showDebug", -290, -230, 40, 40);

		// The developer panel, beside the frame on the left.
		Image debug = Wiring.Image("debugWindow", w.frame, -505, 0, 340 / w.scale, 600 / w.scale);
		level.debugWindow = debug.gameObject;
		Transform d = debug.transform;
		level.gems = w.Input("gems", -85, 250, 150, 40, d);
		level.stars = w.Input("stars", -85, 200, 150, 40, d);
		level.exp = w.Input("exp", -85, 150, 150, 40, d);
		level.addGemsStars = w.Button("addGemsStars", 85, 200, 150, 50, null, d);
		level.item = w.Input("item", -85, 80, 150, 40, d);
		level.addItem = w.Button("addItem", 85, 80, 150, 50, null, d);
		level.levels = w.Button("levels", 0, 10, 300, 40, "newcafe", d);
		level.activateEvents = w.Button("activateEvents", 0, -40, 300, 40, "thefair", d);
		level.showInt = w.Button("showInt", -85, -100, 150, 40, null, d);
		level.showReward = w.Button("showReward", 85, -100, 150, 40, null, d);
		level.showBanner = w.Button("showBanner", -85, -150, 150, 40, null, d);
		level.showMaxDebugger = w.Button("showMaxDebugger", 85, -150, 150, 40, null, d);
		level.verboseLogs = w.Button("verboseLogs", -85, -200, 150, 40, null, d);
		level.disableDeveloperMode = w.Button("disableDeveloperMode", 85, -200, 150, 40, null, d);
		return level;
	}

	// The new cafe and its rewards.
	static NewCafe BuildNewCafe(Transform parent)
	{
		Win w = new Win("newcafeWindow", parent, 2.6f, 600, 420);
		NewCafe cafe = w.Script<NewCafe>();
		cafe.frame = w.frame;
		cafe.title = w.Text("title", 0, 160, 400, 40);
		cafe.container = w.Grid("container", 0, 40, 400, 100, 90, 4);
		Image slot = w.Image("slot", 0, 0, 90, 90);
		cafe.slot = slot.gameObject.AddComponent<NewLevelSlot>();
		cafe.slot.icon = w.Image("icon", 0, 0, 64, 64, slot.transform);
		cafe.getReward = w.Button("getReward", 0, -130, 240, 60, "claim");
		return cafe;
	}

	// The cafe map of the renovation (not played here).
	static Locations BuildLocations(Transform parent)
	{
		Win w = new Win("locationsWindow", parent, 1f, 900, 560);
		Locations locations = w.Script<Locations>();
		locations.frame = w.frame;
		locations.back = w.back;
		locations.close = w.Close();
		locations.locations = new LocationSlot[0];
		return locations;
	}

	// The delivery rush's info window (never shown here: its buttons stay hidden).
	static DeliveryRush BuildDeliveryRush(Transform parent)
	{
		Win w = new Win("deliveryInfoWindow", parent, 2.6f, 500, 360);
		DeliveryRush rush = w.Script<DeliveryRush>();
		rush.frame = w.frame;
		rush.back = w.back;
		rush.awesome = w.Button("awesome", 0, -120, 200, 60, "ok");
		return rush;
	}

	// The weekly event: its reward ladder (a slot a reward of TheFair.rewardsList, earned by the event's experience),
	// let's go (loads the event scene), claim once it is over.
	static TheFair BuildTheFair(Transform parent, EventButton eventButton)
	{
		Win w = new Win("theFair", parent, 2.73f, 640, 580);
		TheFair fair = w.Script<TheFair>();
		fair.eventButton = eventButton;
		fair.frame = w.frame;
		fair.back = w.back;
		fair.close = w.Close();
		w.Key("title", 0, 260, 400, 40, "thefair");
		fair.currency = w.Text("currency", 230, 260, 120, 40);
		GameObject scroll = w.Ui("scroll", 0, 20, 580, 380);
		fair.scrollRect = scroll.AddComponent<ScrollRect>();
		fair.content = (RectTransform)w.Ui("content", 0, 0, 0, 0, scroll.transform).transform;
		fair.rewards = w.Grid("rewards", 0, 0, 520, 380, 120, 4, fair.content);
		Image slot = w.Image("slot", 0, 0, 120, 120);
		fair.slot = slot.gameObject;
		w.Text("price", 0, -45, 110, 26, "", slot.transform);
		w.Image("icon", 0, 10, 64, 64, slot.transform);
		w.Image("check", 40, 40, 30, 30, slot.transform);
		w.Text("amount", 30, -15, 60, 26, "", slot.transform);
		fair.more = w.Button("more", 0, 0, 120, 120, "next");
		fair.startinObj = w.Ui("startinObj", 0, -190, 0, 0);
		fair.startin = w.Text("startin", 0, 0, 300, 36, "", fair.startinObj.transform);
		fair.endinObj = w.Ui("endinObj", 0, -190, 0, 0);
		fair.endin = w.Text("endin", 0, 0, 300, 36, "", fair.endinObj.transform);
		fair.needLvlObj = w.Key("needLvlObj", 0, -190, 400, 36, "level").gameObject;
		fair.letsgo = w.Button("letsgo", 0, -245, 220, 56, "letsgo");
		fair.claim = w.Button("claim", 0, -245, 220, 56, "claim");
		fair.closeButton = w.Button("closeButton", 0, -245, 220, 56, "ok");
		Image revenue = Wiring.Image("revenue", w.frame, 0, 0, 400 / w.scale, 240 / w.scale);
		fair.revenue = revenue.gameObject;
		fair.earnings = w.Text("earnings", 0, 30, 200, 40, "", revenue.transform);
		fair.closeRevenue = w.Button("closeRevenue", 0, -70, 160, 50, "ok", revenue.transform);
		return fair;
	}

	// The options: sound and music on/off and volume, skip time, windowed/full screen ("vibrate" buttons), system cursor,
	// card back; "contactus" goes to the menu (quit there), "endhand" ends a mini-game, "restart" restarts the solitaire.
	static Options BuildOptions(Transform parent)
	{
		Win w = new Win("options", parent, 2.08f, 760, 580);
		Options options = w.Script<Options>();
		OnTop(options);
		options.frame = w.frame;
		options.back = w.back;
		options.close = w.Close();
		w.Key("title", 0, 250, 400, 40, "options");
		w.Key("soundLabel", -280, 180, 160, 40, "sound");
		options.soundOff = w.Button("soundOff", -130, 180, 100, 44);
		options.soundOn = w.Button("soundOn", -130, 180, 100, 44);
		options.sfxVolume = w.Slider("sfxVolume", 130, 180, 260, 30);
		w.Key("musicLabel", -280, 120, 160, 40, "music");
		options.musicOff = w.Button("musicOff", -130, 120, 100, 44);
		options.musicOn = w.Button("musicOn", -130, 120, 100, 44);
		options.musicVolume = w.Slider("musicVolume", 130, 120, 260, 30);
		w.Key("skipTimeLabel", -280, 60, 160, 40, "skiptime");
		options.skipTime = w.Slider("skipTime", 50, 60, 260, 30);
		options.skipTimer = w.Text("skipTimer", 260, 60, 120, 40);
		w.Key("fullscreenLabel", -280, 0, 160, 40, "fullscreen");
		options.vibrateOff = w.Button("vibrateOff", -130, 0, 100, 44);
		options.vibrateOn = w.Button("vibrateOn", -130, 0, 100, 44);
		w.Key("cursorLabel", 70, 0, 160, 40, "systemcursor");
		options.cursorOff = w.Button("cursorOff", 230, 0, 100, 44);
		options.cursorOn = w.Button("cursorOn", 230, 0, 100, 44);
		options.cursor = new Texture2D(32, 32);
		options.cursor.name = "cursor";
		w.Key("cardbackLabel", -280, -80, 160, 40, "cardback");
		options.cover = new Button[3];
		for (int i = 0; i < options.cover.Length; i++)
			options.cover[i] = w.Button("cover" + (i + 1), -130 + 110 * i, -80, 90, 120);
		options.cheatsOn = w.Image("cheatsOn", 330, 250, 40, 40).gameObject;
		options.gameOptions = w.Ui("gameOptions", 0, 0, 0, 0);
		options.solitaireOptions = w.Ui("solitaireOptions", 0, 0, 0, 0);
		options.restart = w.Button("restart", -200, -220, 200, 56, "restart");
		options.contactus = w.Button("contactus", 0, -220, 200, 56, "menu");
		options.endhand = w.Button("endhand", 0, -220, 200, 56, "endgame");
		return options;
	}
}
