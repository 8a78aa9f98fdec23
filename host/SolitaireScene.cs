// The "solitaire" scene (a mission's PlayLevel with "solitaire:BACK" loads it through Solitaire.Play): the table
// backgrounds (Solitaire.background, the mission's BACK picks one by name), the field container, the card template, the
// card parts CardsConstructor finds by name, the UI (deck, hand, draw, wild card, undo, pause, end), the tools that
// follow the pointer (hammer, sword), the win window and the fader. Positions are from the centre of the screen. The level
// comes from Assets/Resources/Solitaire (Backend "level"); the lose window is the board's message box, and the card back
// follows Backend "back", which the options' card-back buttons set. Cards are all "card(Clone)": a typed tap names a face-up
// card by its rank part ("b8(Clone)" black eight, "ra(Clone)" red ace, "!sp3(Clone)" hammer, "!sp8(Clone)" sword).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class SolitaireScene
{
	// Card backs, one a card-back button in the options.
	const int Backs = 3;

	public static void Build()
	{
		HiddenObjectScenes.Camera();
		GameObject root = Wiring.Canvas("Solitaire");
		Solitaire solitaire = root.AddComponent<Solitaire>();
		solitaire.raycaster = root.GetComponent<GraphicRaycaster>();
		solitaire.levels = new List<TextAsset>(Resources.LoadAll<TextAsset>("Solitaire"));
		solitaire.background = new[] { "green", "blue", "red" }
			.Select(name => Wiring.Image(name, root.transform, 0, 0, Screen.width, Screen.height).gameObject).ToArray();
		for (int i = 0; i < Backs; i++)
			solitaire.backs.Add(Sprite.Placeholder("cardback_" + i, 100, 140));
		solitaire.container = Wiring.Ui("container", root.transform, 0, -40, 0, 0);
		solitaire.cardTemplate = CardTemplate(root.transform);
		Constructor(root.transform);
		Interface(root.transform, solitaire);

		solitaire.hammer = HiddenObjectScenes.Decor("hammer", root.transform, 0, 0, 90, 90).gameObject;
		solitaire.sword = HiddenObjectScenes.Decor("sword", root.transform, 0, 0, 90, 90).gameObject;
		solitaire.hammerFx = HiddenObjectScenes.Decor("hammerFx", root.transform, 0, 0, 120, 120).gameObject;
		solitaire.swordFx = HiddenObjectScenes.Decor("swordFx", root.transform, 0, 0, 120, 120).gameObject;
		solitaire.scarabFx = HiddenObjectScenes.Decor("scarabFx", root.transform, 0, 0, 120, 120).gameObject;
		solitaire.hammerFx.SetActive(false);
		solitaire.swordFx.SetActive(false);
		solitaire.scarabFx.SetActive(false);

		HiddenObjectScenes.WinWindow(root.transform);
		HiddenObjectScenes.Fader(root.transform);
	}

	// A card: its back, its face (the button; CardsConstructor's parts go under it), the padlock with its count, grass,
	// stone and chains over it, the shadow and the fader. Solitaire reads taps through the back and the face, whose parent
	// is the card; the overlays take none.
	static Card CardTemplate(Transform parent)
	{
		GameObject go = Wiring.Ui("card", parent, 0, 0, 100, 140);
		go.AddComponent<CanvasGroup>();
		Card card = go.AddComponent<Card>();
		card.shadow = HiddenObjectScenes.Decor("shadow", go.transform, 0, 0, 100, 140);
		card.back = Wiring.Image("back", go.transform, 0, 0, 100, 140);
		Image face = Wiring.Image("face", go.transform, 0, 0, 100, 140);
		card.face = face.transform;
		card.btn = face.gameObject.AddComponent<Button>();
		card.grass = HiddenObjectScenes.Decor("grass", go.transform, 0, -30, 100, 80).gameObject;
		card.stone = HiddenObjectScenes.Decor("stone", go.transform, 0, 0, 100, 140).gameObject;
		card.chains = HiddenObjectScenes.Decor("chains", go.transform, 0, 0, 100, 140).gameObject;
		card.padlock = HiddenObjectScenes.Decor("padlock", go.transform, 0, 0, 60, 60).gameObject;
		card.count = Wiring.Text("count", card.padlock.transform, 0, -5, 40, 30, "");
		card.count.raycastTarget = false;
		card.fader = HiddenObjectScenes.Decor("fader", go.transform, 0, 0, 100, 140);
		return card;
	}

	// The parts of a card's face that CardsConstructor copies: the blank face "back", the ranks ("ba", "b2".."b10",
	// "bj", "bq", "bk"; red "r…"), the small ranks in the corner ("sm_…"), the suits, the wild card "!sp0", the hammer
	// "!sp3", the sword "!sp8" and the scarab.
	static void Constructor(Transform parent)
	{
		GameObject go = Wiring.Ui("cards", parent, 0, 0, 0, 0);
		Wiring.Image("back", go.transform, 0, 0, 100, 140);
		foreach (string name in new[] { "!sp0", "!sp3", "!sp8", "scarab" })
			Wiring.Image(name, go.transform, 0, 0, 80, 120);
		string[] ranks = { "a", "2", "3", "4", "5", "6", "7", "8", "9", "10", "j", "q", "k" };
		foreach (string colour in new[] { "b", "r" })
			foreach (string rank in ranks)
			{
				Wiring.Image(colour + rank, go.transform, 0, 10, 60, 60);
				Wiring.Image("sm_" + colour + rank, go.transform, -34, 52, 24, 24);
			}
		foreach (string suit in new[] { "hearts", "clubs", "diamonds", "spades" })
			Wiring.Image(suit, go.transform, 0, -42, 40, 40);
		go.AddComponent<CardsConstructor>();
	}

	// The UI: at the bottom the deck (draw by tapping it), the hand beside it, the wild card, undo and end; at the top the
	// gems, the pause button and the combo.
	static void Interface(Transform parent, Solitaire solitaire)
	{
		GameObject go = Wiring.Ui("ui", parent, 0, 0, Screen.width, Screen.height);
		go.AddComponent<CanvasGroup>();
		UI ui = go.AddComponent<UI>();
		float bottom = -Screen.height / 2f + 90, top = Screen.height / 2f - 30;

		GameObject hand = Wiring.Ui("handContainer", go.transform, 0, bottom, 0, 0);
		ui.handContainer = hand.transform;
		ui.deck = Wiring.Ui("deck", hand.transform, -120, 0, 0, 0).transform;
		ui.hand = Wiring.Ui("hand", hand.transform, 60, 0, 0, 0).transform;
		ui.nextcard = Wiring.Button("nextcard", hand.transform, -172, 0, 210, 150);
		ui.nextcard.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
		ui.cardsLeft = Wiring.Text("cardsLeft", hand.transform, -320, 0, 80, 40, "");

		GameObject joker = Wiring.Ui("jokerContainer", go.transform, 260, bottom, 0, 0);
		ui.jokerContainer = joker;
		ui.joker = Wiring.Button("joker", joker.transform, 0, 0, 100, 140, "wildcard");
		ui.jokerRecharge = HiddenObjectScenes.Decor("jokerRecharge", ui.joker.transform, 0, -60, 90, 10);
		solitaire.wildPrice = Wiring.Text("wildPrice", ui.joker.transform, 0, -85, 90, 30, "");

		ui.undo = Wiring.Button("undoMove", go.transform, -480, bottom, 140, 70, "undo");
		ui.undo.gameObject.AddComponent<CanvasGroup>();
		solitaire.undoPrice = Wiring.Text("undoPrice", ui.undo.transform, 0, -50, 90, 30, "");
		ui.endhand = Wiring.Button("giveUp", go.transform, 480, bottom, 160, 70, "endgame");
		ui.cards5 = Wiring.Button("cards5", go.transform, 400, bottom + 100, 100, 60);

		ui.coinIcon = HiddenObjectScenes.Decor("coinIcon", go.transform, -Screen.width / 2f + 40, top, 40, 40).gameObject;
		ui.gold = Wiring.Text("gold", go.transform, -Screen.width / 2f + 130, top, 120, 40, "");
		ui.addmoregold = Wiring.Button("addmoregold", go.transform, -Screen.width / 2f + 220, top, 40, 40);
		ui.multiplier = Wiring.Text("multiplier", go.transform, 0, top, 200, 40, "");
		ui.undoCount = Wiring.Text("undoCount", go.transform, -480, bottom + 50, 100, 30, "");
		ui.pause = Wiring.Button("pause", go.transform, Screen.width / 2f - 40, top, 40, 40);

		GameObject bonus = Wiring.Ui("bonus", go.transform, 0, 0, 100, 40);
		bonus.AddComponent<CanvasGroup>();
		Bonus template = bonus.AddComponent<Bonus>();
		template.bonus = Wiring.Text("bonus", bonus.transform, 10, 0, 80, 40, "");
		template.plus = HiddenObjectScenes.Decor("plus", bonus.transform, -40, 0, 20, 20).gameObject;
		template.minus = HiddenObjectScenes.Decor("minus", bonus.transform, -40, 0, 20, 20).gameObject;
		ui.goldTemplate = template;
		ui.coinObject = HiddenObjectScenes.Decor("coinObject", go.transform, 0, 0, 40, 40).gameObject;
		Wiring.Wire(ui);
	}
}
