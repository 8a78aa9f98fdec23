/*
 * Runs a solitaire round in which field cards laid out from an XML level are cleared onto a hand
 * pile when their rank is one step from the hand's top card, backed by a draw deck, undo
 * snapshots, hammer and sword tools, and win/lose checks. LoadLevel builds a 52-card deck, places
 * the field cards, deals them with staggered coroutines and then draws the first hand card.
 * ClickCard, NewHandCard and the tool strike push a GameState before moving cards, so RestoreState
 * can pop it. Update handles the tools and checks for victory or loss each frame, while static
 * members carry the play and win flags and the chosen background across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Solitaire : MonoBehaviour {
  /// <summary>
  /// Shown on the wild button at Start, and compared with the stored "Gems" count in the loss check
  /// in Update.
  /// </summary>
  public static int WILD_PRICE;
  public static int UNDO_PRICE;

  /// <summary>
  /// Set in Start and cleared in OnDestroy; the static helpers do nothing while it is null.
  /// </summary>
  public static Solitaire instance;

  public List<TextAsset> levels;
  public GameObject[] background;

  /// <summary>
  /// Matched against the names of the background objects in LoadLevel; only the object whose name
  /// equals it stays active.
  /// </summary>
  public static string activeBack;

  public List<Sprite> cards;
  public List<Sprite> backs;

  public Card cardTemplate;
  public GameObject container;

  public GameObject hammer;
  public GameObject sword;

  public GameObject scarabFx, swordFx, hammerFx;
  public Scarab scarab;

  public Text undoPrice;
  public Text wildPrice;

  /// <summary>
  /// Cards on the table, in level-file order first (so overlap indices from the XML point into it),
  /// then the chain overlays added at load.
  /// </summary>
  [HideInInspector]
  public List<Card> field;
  /// <summary>
  /// Cards played so far; the last entry is the current hand card (see HandCard) and the only one
  /// left visible.
  /// </summary>
  List<Card> hand;
  [HideInInspector]
  public List<Card> deck;

  /// <summary>
  /// Undo stack of snapshots; SaveState pushes and RestoreState pops the newest.
  /// </summary>
  List<GameState> states;

  int levelId;

  /// <summary>
  /// combo counts plays since the last draw and can be cleared by ResetCombo; maxCombo is reset
  /// only on a draw and is passed to every field card by ShowTopCards.
  /// </summary>
  int combo;
  int maxCombo;
  /// <summary>
  /// Whether the last played card's cardId / 13 was 1 or 3.
  /// </summary>
  bool black;

  /// <summary>
  /// hiddenCard is the tool card hidden while its hammer or sword is held; hitCard is the card that
  /// tool will strike.
  /// </summary>
  Card hiddenCard;
  Card hitCard;

  public GraphicRaycaster raycaster;
  PointerEventData m_PointerEventData;
  EventSystem m_EventSystem;

  /// <summary>
  /// Tool-strike countdown: 2 while the swing winds up, then falling to 0, at which point the
  /// strike is applied.
  /// </summary>
  float animateTool;

  [HideInInspector]
  public bool gameFinished = false;

  int totalScarabs;
  int collectedScarabs;

  int collectedGold;

  int backId;

  #region Static
  static bool isPlaying = false;
  static bool isWon = false;

  /// <summary>
  /// The second argument to LoadScene is passed through as is; the play flag is raised and any
  /// earlier win cleared.
  /// </summary>
  public static void Play(string back) {
    activeBack = back;
    Backend.instance.LoadScene("solitaire", 90);
    isPlaying = true;
    isWon = false;
  }

  public static void UpdateCardsBack() {
    if (instance != null)
      instance.UpdateBacks();
  }

  public static void Restart() {
    if (instance != null) {
      // Reloads the level number stored under "level", not the one currently loaded by the cheat
      // keys.
      instance.LoadLevel(Backend.GetInt("level", 0));
    }
  }

  public static bool IsPlaying() {
    return isPlaying;
  }

  public static bool IsWon() {
    return isWon;
  }

  public static void ResetWonFlag() {
    isWon = false;
  }

  public static void EndGame(bool won) {
    isPlaying = false;
    isWon = won;
    GameField.EndGame();
  }
  #endregion


  void OnDestroy() {
    instance = null;
  }

  void Start() {
    // Read before LoadLevel, which uses it to pick the back sprite for every new card.
    backId = Backend.GetInt("back", 0);

    MusicManager.Play("track_" + Random.Range(1, 4));

    // Must be set before LoadLevel, which reads UI and other singletons but also expects callers
    // to reach this object through instance.
    instance = this;
    // The template stays inactive so it never shows on the table; every clone is activated
    // explicitly.
    cardTemplate.gameObject.SetActive(false);
    LoadLevel(Backend.GetInt("level", 0));

    hammer.SetActive(false);
    sword.SetActive(false);

    m_EventSystem = GetComponent<EventSystem>();

    undoPrice.text = UNDO_PRICE.ToString();
    wildPrice.text = WILD_PRICE.ToString();
  }

  void LoadLevel(int id) {
    Debug.Log("Load level " + id);

    // Negative ids fall back to level 0, and ids past the list pick a random level, e.g. id 30
    // with 20 levels loads a random one of 0..19.
    if (id < 0) {
      id = 0;
    }

    if (id >= levels.Count) {
      id = Random.Range(0, levels.Count);
    }

    gameFinished = false;
    totalScarabs = 0;
    collectedScarabs = 0;

    // Cancels pending deal and game-over callbacks from an earlier load so they cannot act on the
    // cards destroyed below.
    StopAllCoroutines();

    // A fresh undo stack, so undo can never reach into a previous level.
    states = new List<GameState>();

    foreach (GameObject b in background) {
      b.SetActive(activeBack == b.name);
    }

    // clear elements
    if (hand != null) {
      foreach (Card t in hand) {
        Destroy(t.gameObject);
      }
    }

    if (deck != null) {
      foreach (Card t in deck) {
        Destroy(t.gameObject);
      }
    }

    if (field != null) {
      foreach (Card t in field) {
        Destroy(t.gameObject);
      }
    }

    XmlDocument xmlDoc = new XmlDocument();
    xmlDoc.LoadXml(levels[id].text);
    XmlNodeList cardNodes = xmlDoc.GetElementsByTagName("card");

    hand = new List<Card>();
    deck = new List<Card>();
    field = new List<Card>();

    // One card per id 0..51; val is the rank index i % 13, e.g. id 27 gives val 1.
    for (int i = 0; i < 52; i++) {
      Card c = Card.Instantiate(cardTemplate);
      c.gameObject.SetActive(true);
      c.GenerateCard(i);
      c.back.sprite = backs[backId];
      c.val = i % 13;
      c.cardId = i;
      deck.Add(c);
    }

    // Share of the deck, from the bottom, that gets shuffled: level 0 gives 0%, level 1 40%, level
    // 3 80%, and level 4 or later, or any level already finished, 100%.
    int percTakeCards = (id + 1) * 20;
    if (id == 0) percTakeCards = 0;
    if (percTakeCards > 100) percTakeCards = 100;
    if (Backend.GetInt("levelfinished" + id, 0) == 1) percTakeCards = 100;

    // With 0% both indices are always 0, so the deck keeps its built order; with 40% only indices
    // 0..19 (52 * 40 / 100 = 20, upper bound exclusive) are swapped, while field and hand cards
    // are taken from the end.
    for (int i = 0; i < 100; i++) {
      int idx = Random.Range(0, deck.Count * percTakeCards / 100);
      int idx2 = Random.Range(0, deck.Count * percTakeCards / 100);

      Card tempCard = deck[idx];
      deck[idx] = deck[idx2];
      deck[idx2] = tempCard;
    }

    float minX = 100000;
    float maxX = -100000;

    float minY = 100000;
    float maxY = -100000;

    // Each card node becomes one field card; placement stops once the deck runs out. Required
    // attributes that are missing or non-numeric make int.Parse or the attribute lookup throw.
    foreach (XmlNode cardNode in cardNodes) {
      if (deck.Count == 0) {
        break;
      }

      int idNum = -1;

      if (cardNode.Attributes["id"] != null) {
        idNum = int.Parse(cardNode.Attributes["id"].Value);
      }

      // Level coordinates are scaled by 1.6 and y is negated, so larger file y values sit lower on
      // screen.
      float posX = int.Parse(cardNode.Attributes["x"].Value) * 1.6f;
      float posY = -int.Parse(cardNode.Attributes["y"].Value) * 1.6f;
      int rot = int.Parse(cardNode.Attributes["rotation"].Value);

      // Folds the rotation into 0..360, e.g. 450 becomes 90 and -90 becomes 270.
      while (rot > 360) {
        rot -= 360;
      }

      while (rot < 0) {
        rot += 360;
      }

      // Each overlap value is the index of a covering card in this level's card order; -1 means no
      // card.
      int over1 = int.Parse(cardNode.Attributes["overlap"].Value);
      int over2 = int.Parse(cardNode.Attributes["overlap2"].Value);
      int over3 = int.Parse(cardNode.Attributes["overlap3"].Value);
      int over4 = int.Parse(cardNode.Attributes["overlap4"].Value);

      int combo = int.Parse(cardNode.Attributes["combo"].Value);

      bool show = int.Parse(cardNode.Attributes["show"].Value) > 0;
      bool chains = int.Parse(cardNode.Attributes["chains"].Value) > 0;
      bool locked = cardNode.Attributes["locked"] != null && int.Parse(cardNode.Attributes["locked"].Value) > 0;
      bool grass = cardNode.Attributes["ice"] != null && int.Parse(cardNode.Attributes["ice"].Value) > 0;

      Card card = null;

      // Ids 52 and 57 in the file are treated like an absent id, so those slots take a card from
      // the deck.
      if (idNum == 52) idNum = -1;

      if (idNum == 57) idNum = -1;

      // The file's show value is discarded: only cards with an explicit id start face up, while
      // deck-drawn cards stay face down until uncovered.
      show = false;

      if (idNum == -1) {
        card = deck[deck.Count - 1];
        deck.Remove(card);
      } else {
        show = true;

        if (idNum == 57) {
          idNum = -1;
          totalScarabs++;
        }

        card = Card.Instantiate(cardTemplate);
        card.GenerateCard(idNum);
        card.cardId = idNum;
        card.val = idNum % 13;
      }

      card.gameObject.SetActive(true);
      card.transform.SetParent(container.transform);
      card.transform.SetAsLastSibling();

      card.transform.localPosition = new Vector2(posX, posY);
      card.transform.localEulerAngles = new Vector3(0, 0, rot);

      if (over1 != -1) card.overlapId.Add(over1);
      if (over2 != -1) card.overlapId.Add(over2);
      if (over3 != -1) card.overlapId.Add(over3);
      if (over4 != -1) card.overlapId.Add(over4);

      card.SetGrass(grass);
      card.SetLock(combo);
      card.SetStone(locked);
      card.SetChains(chains);

      if (show) card.Show(true);

      // Tracks the bounding box of the raw positions, used below to center the layout.
      if (posX > maxX) maxX = posX;
      if (posY > maxY) maxY = posY;
      if (posX < minX) minX = posX;
      if (posY < minY) minY = posY;

      field.Add(card);
    }

    float centerX = (maxX + minX) / 2;
    float centerY = (maxY + minY) / 2;

    List<Card> chainsAdd = new List<Card>();

    // Turns overlap indices into card references, ignoring indices outside the field, then centers
    // every card on the bounding box and lifts it by 130.
    foreach (Card c in field) {
      foreach (int o in c.overlapId) {
        if (o >= 0 && o < field.Count)
          c.overlap.Add(field[o]);
      }

      c.transform.localPosition += new Vector3(-centerX, -centerY + 130, 0);
      c.transform.localScale = Vector3.one;

      // A chained card is replaced by a visible clone placed just above it in draw order and added
      // to the original's overlap, so the hidden original stays covered until the clone is
      // cleared; cardToEnable links the clone back to it.
      if (c.defaultChains) {
        Card chainCard = Card.Instantiate(c);
        chainCard.transform.SetParent(container.transform);
        chainCard.transform.SetSiblingIndex(c.transform.GetSiblingIndex() + 1);
        chainCard.transform.localScale = Vector3.one;
        chainCard.transform.localPosition = c.transform.localPosition;
        chainCard.transform.localEulerAngles = c.transform.localEulerAngles;

        c.overlap.Add(chainCard);
        c.SetChains(false);
        chainCard.SetChains(true);
        c.gameObject.SetActive(false);
        chainCard.cardToEnable = c;

        chainsAdd.Add(chainCard);
      }
    }

    // Clones are appended after the loop because adding to field while enumerating it would throw.
    foreach (Card c in chainsAdd) {
      field.Add(c);
    }

    foreach (Card c in deck) {
      c.transform.SetParent(UI.instance.deck);
      c.transform.SetAsLastSibling();
    }

    float aspect = (float)Camera.main.pixelWidth / (float)Camera.main.pixelHeight;

    // Scales the field against a 4:3 reference: aspect 4:3 gives 1.3 and 16:9 gives about 0.975.
    float fieldScale = 1.333333333f / aspect * 1.3f;

    container.transform.localScale = new Vector3(fieldScale, fieldScale, fieldScale);

    float currentTime = 0.0f;

    StartCoroutine(waitThenCallback(0.1f, () => {
      AudioManager.Sfx("shuffle");
    }));

    // Field cards start 800 units above their slot and fly in 0.05 s apart; each lambda captures
    // its own loop variable, so every callback moves its own card.
    foreach (Card card in field) {
      Vector3 targetPos = card.transform.localPosition;
      card.transform.localPosition = new Vector3(0, targetPos.y + 800, 0);

      StartCoroutine(waitThenCallback(currentTime, () => {
        card.MoveTo(targetPos, card.transform.localEulerAngles.z, card.IsVisible(), false);
      }));

      currentTime += 0.05f;
    }

    // Sets the deck cards' fan positions, which the loop below uses as the target slots.
    RearrangeHand();

    foreach (Card card in deck) {
      Vector3 targetPos = card.transform.localPosition;
      card.transform.localPosition = new Vector3(0, targetPos.y - 300, 0);

      StartCoroutine(waitThenCallback(currentTime, () => {
        card.MoveTo(targetPos, card.transform.localEulerAngles.z, card.IsVisible(), false);
      }));

      currentTime += 0.05f;
    }

    // One second after the last card is dealt the uncovered cards are turned; one more second
    // later the first hand card is drawn with enforce set, skipping the moving-card check.
    currentTime += 1.0f;

    StartCoroutine(waitThenCallback(currentTime, () => {
      ShowTopCards();
    }));

    currentTime += 1.0f;


    StartCoroutine(waitThenCallback(currentTime, () => {
      NewHandCard(true);
    }));
  }

  IEnumerator waitThenCallback(float time, UnityAction callback) {
    yield return new WaitForSeconds(time);
    callback();
  }

  /// <summary>
  /// Hand and deck cards with cardId 52 or higher are left out of the snapshot, while every field
  /// card is kept; pile codes are 0 hand, 1 deck, 2 field.
  /// </summary>
  void SaveState() {
    GameState gs = new GameState();

    gs.combo = combo;
    gs.maxCombo = maxCombo;

    gs.cards = new List<CardState>();

    foreach (Card c in hand) {
      if (c.cardId >= 52) continue;
      gs.cards.Add(c.Save(0));
    }

    foreach (Card c in deck) {
      if (c.cardId >= 52) continue;
      gs.cards.Add(c.Save(1));
    }

    foreach (Card c in field) {
      gs.cards.Add(c.Save(2));
    }

    states.Add(gs);
  }

  public bool CanUndo() {
    return states.Count > 0;
  }

  public int GetLeftScarabs() {
    return totalScarabs - collectedScarabs;
  }

  public int GetTotalScarabs() {
    return totalScarabs;
  }

  public int GetCollectedScarabs() {
    return collectedScarabs;
  }

  public int GetCollectedGold() {
    return collectedGold;
  }

  public int GetLeftCards() {
    int count = 0;

    foreach (Card c in field) {
      if (c.gameObject.activeSelf) {
        count++;
      }
    }

    return count;
  }

  /// <summary>
  /// Returns the scarab share (1 when the level has no scarabs) and, only when all scarabs are
  /// collected, adds up to 2 for an empty field: 0 cards left gives 3, 1 left about 2.33, 3 or more
  /// left exactly 1, and half the scarabs 0.5.
  /// </summary>
  public float GetStars() {
    int left = GetLeftCards();
    if (left > 3) {
      left = 3;
    }

    float scarabsStar = GetTotalScarabs() == 0 ? 1f : (float)GetCollectedScarabs() / (float)GetTotalScarabs();
    float afterLevelStar = (3 - left) / 3f * 2;

    if (scarabsStar >= 1.0f) {
      scarabsStar += afterLevelStar;
    }

    return scarabsStar;
  }

  /// <summary>
  /// Refused while anything is animating; rebuilds the three piles in snapshot order, and
  /// SetAsLastSibling restores the draw order for hand and deck cards.
  /// </summary>
  public bool RestoreState() {
    if (states.Count == 0 || HasMovingCard()) return false;

    var gs = states[states.Count - 1];

    combo = gs.combo;
    maxCombo = gs.maxCombo;

    deck.Clear();
    hand.Clear();
    field.Clear();

    foreach (CardState c in gs.cards) {
      c.self.Restore(c);

      switch (c.pile) {
        case 0:
          hand.Add(c.self);
          c.self.transform.SetAsLastSibling();
          break;
        case 1:
          deck.Add(c.self);
          c.self.transform.SetAsLastSibling();
          break;
        case 2:
          field.Add(c.self);
          break;
      }
    }

    states.Remove(gs);
    UI.instance.cardsLeft.text = deck.Count.ToString();

    RearrangeHand();
    ShowTopCards();

    return true;
  }

  /// <summary>
  /// Fans the deck 7 units apart, ending at x 0 for the top card, with at most 15 steps of spread:
  /// 3 cards sit at -14, -7, 0, while with 20 cards the fan starts at -98 and the later cards stack
  /// at 0. Moving cards keep their place and take no slot.
  /// </summary>
  void RearrangeHand() {
    float cardOffset = 7;
    float xOffset = -deck.Count * cardOffset;

    if (xOffset < -15 * cardOffset) {
      xOffset = -15 * cardOffset;
    }

    foreach (Card c in deck) {
      if (c.moving) continue;

      xOffset += cardOffset;

      if (xOffset > 0) xOffset = 0;

      c.btn.enabled = false;
      c.transform.localScale = Vector3.one;
      c.transform.localPosition = new Vector3(xOffset, 0, 0);
      c.gameObject.SetActive(true);
    }

    foreach (Card c in hand) {
      if (c.moving) continue;

      c.transform.localScale = Vector3.one;
      c.transform.localEulerAngles = Vector3.zero;
      // Hand cards live under the deck container, so the hand slot is the hand's x relative to the
      // deck's x.
      c.transform.localPosition = new Vector3(UI.instance.hand.transform.localPosition.x - UI.instance.deck.localPosition.x, 0, 0);
    }

    if (hand.Count > 0) {
      HandCard().gameObject.SetActive(true);
      HandCard().Show(true);
    }
  }

  public int GetDeckCount() {
    return deck.Count;
  }

  /// <summary>
  /// Draws five random ids with replacement, so duplicates of existing cards are possible.
  /// </summary>
  public bool Add5Cards() {
    if (HasMovingCard()) return false;

    for (int i = 0; i < 5; i++) {
      int id = Random.Range(0, 52);

      Card c = Card.Instantiate(cardTemplate);
      c.gameObject.SetActive(true);
      c.back.sprite = backs[backId];
      c.GenerateCard(id);
      c.val = id % 13;
      c.cardId = id;

      deck.Add(c);
    }

    foreach (Card c in deck) {
      c.transform.SetParent(UI.instance.deck);
      c.transform.SetAsLastSibling();
    }

    RearrangeHand();

    // Each new card is also written as a deck card into every saved snapshot, so undo keeps it
    // instead of losing it.
    foreach (Card c in deck.GetRange(deck.Count - 5, 5)) {
      foreach (GameState gs in states) {
        gs.cards.Insert(0, c.Save(1));
      }
    }

    float currentTime = 0.5f;

    // The whole deck, old cards included, replays the fly-in from 300 below, starting 0.5 s later
    // and 0.05 s apart.
    foreach (Card card in deck) {
      Vector3 targetPos = card.transform.localPosition;
      card.transform.localPosition = new Vector3(0, targetPos.y - 300, 0);

      StartCoroutine(waitThenCallback(currentTime, () => {
        card.MoveTo(targetPos, card.transform.localEulerAngles.z, card.IsVisible(), false);
      }));

      currentTime += 0.05f;
    }

    return true;
  }

  /// <summary>
  /// Unlike Add5Cards this does not wait for moving cards; the card goes to the bottom of the deck
  /// (index 0, leftmost) and flies there from the world position pos.
  /// </summary>
  public bool Add1Card(Vector3 pos) {
    int id = Random.Range(0, 52);

    Card c = Card.Instantiate(cardTemplate);
    c.gameObject.SetActive(true);
    c.GenerateCard(id);
    c.val = id % 13;
    c.cardId = id;
    c.back.sprite = backs[backId];

    int siblingIndex = 0;
    deck.Insert(siblingIndex, c);

    c.transform.SetParent(UI.instance.deck);
    c.transform.SetSiblingIndex(siblingIndex);
    RearrangeHand();

    foreach (GameState gs in states) {
      gs.cards.Insert(siblingIndex, c.Save(1));
    }

    Vector3 targetPos = c.transform.localPosition;    
    c.transform.position = pos;

    c.MoveTo(targetPos, c.transform.localEulerAngles.z, c.IsVisible(), false);

    return true;
  }

  /// <summary>
  /// The card is built with cardId 52 and becomes the new hand card; while it is on top, CanPlay
  /// accepts any field card. It flies to the current hand card, so the hand must not be empty.
  /// </summary>
  public bool AddJoker(Vector3 pos) {
    if (HasMovingCard()) return false;

    Card c = Card.Instantiate(cardTemplate);
    c.gameObject.SetActive(true);
    c.GenerateCard(52);
    c.val = 0;
    c.Show(true);
    c.back.sprite = backs[backId];

    c.cardId = 52;
    c.btn.enabled = false;

    c.transform.position = pos;
    c.transform.SetParent(UI.instance.deck);
    c.transform.localScale = Vector3.one;

    c.MoveTo(HandCard().transform.localPosition, 0, true, false);

    hand.Add(c);

    return true;
  }

  public void ResetCombo() {
    combo = 0;
  }

  public bool IsLastComboBlack() {
    return black;
  }

  public int GetCombo() {
    return combo;
  }

  /// <summary>
  /// Rank values wrap, so 12 and 0 are adjacent: a 5 plays on a 4 or a 6 and a 12 on a 0, but a 5
  /// does not play on a 7. Ids 55, 60 and 65 pass before any rank test.
  /// </summary>
  public bool CanPlay(Card cardToRemove) {
    if (gameFinished || hand.Count == 0) return false;

    if (cardToRemove.cardId == 60 || cardToRemove.cardId == 65 || cardToRemove.cardId == 55) {
      return true;
    }

    int val1 = cardToRemove.val;
    int val2 = HandCard().val;

    if (HandCard().cardId == 52) return true;

    if (val1 - val2 == -1 || val1 - val2 == 1 || val1 == 0 && val2 == 12 || val1 == 12 && val2 == 0) {
      return true;
    }

    if (Backend.GetInt("Cheats", 0) == 1) {
      return true;
    }

    if (GameManager.instance != null && GameManager.instance.cheats == 1) {
      return true;
    }

    return false;
  }

  public List<Card> GetPlayableCards() {
    List<Card> cards = new List<Card>();

    foreach (Card c in field) {
      if (c.cardId >= 52) continue;
      if (c.CanPlay()) {
        cards.Add(c);
      }
    }

    return cards;
  }

  /// <summary>
  /// Returns null when nothing has been drawn yet; several callers use the result without checking.
  /// </summary>
  public Card HandCard() {
    if (hand.Count == 0) return null;
    return hand[hand.Count - 1];
  }

  /// <summary>
  /// True during a tool strike, while a tool is held, or while any card in the three piles is
  /// moving; input actions use it to wait.
  /// </summary>
  public bool HasMovingCard() {
    if (animateTool > 0.0f) return true;
    if (hammer.activeSelf || sword.activeSelf) return true;
    if (deck.Find(c => c.moving) != null) return true;
    if (field.Find(c => c.moving) != null) return true;
    if (hand.Find(c => c.moving) != null) return true;
    return false;
  }

  public void NewHandCard(bool enforce = false) {
    if (deck.Count == 0) return;
    if (!enforce && HasMovingCard()) return;

    // The very first draw of a level is not saved, so undo cannot take the hand back to empty;
    // every field card still playable at draw time gets Missed().
    if (hand.Count > 0) {
      SaveState();

      foreach (Card c in field) {
        if (c.CanPlay()) {
          c.Missed();
        }
      }
    }

    Card card = deck[deck.Count - 1];

    // Records the deck position, lets RearrangeHand compute the hand slot, then snaps back so
    // MoveTo animates from deck to hand.
    Vector3 pos1 = card.transform.localPosition;

    deck.Remove(card);
    hand.Add(card);
    RearrangeHand();

    card.Hide(true);

    Vector3 pos2 = card.transform.localPosition;
    card.transform.localPosition = pos1;

    card.MoveTo(pos2, 0, true, false);

    UI.instance.cardsLeft.text = deck.Count.ToString();

    card.transform.SetAsLastSibling();

    combo = 0;
    maxCombo = 0;

    AudioManager.Sfx("card");
  }

  /// <summary>
  /// Once a hand card lands, every other settled hand card is hidden so only the top one shows.
  /// </summary>
  public void CardFinishedMoving(Card card) {
    if (hand.Contains(card)) {
      foreach (Card c in hand) {
        if (!c.moving) {
          c.gameObject.SetActive(false);
        }
      }

      HandCard().gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Cards with nothing left on top are turned face up; every field card is given the current
  /// maxCombo.
  /// </summary>
  public void ShowTopCards() {
    foreach (Card c in field) {
      if (c.overlap.Count == 0) {
        c.Show(false);
      }

      c.SetCombo(maxCombo);
    }
  }

  /// <summary>
  /// Ids 55 and 60 pass CanPlay but are refused here, since they act as tool cards picked up in
  /// Update.
  /// </summary>
  public bool ClickCard(Card cardToRemove) {
    if (!CanPlay(cardToRemove)) {
      return false;
    }

    if (cardToRemove.cardId == 55) return false;
    if (cardToRemove.cardId == 60) return false;
    if (hammer.activeSelf || sword.activeSelf) return false;

    SaveState();
    AudioManager.Sfx("card");

    // Clearing the card from every overlap list is what uncovers the cards beneath it.
    foreach (Card c in field) {
      c.overlap.Remove(cardToRemove);
    }

    cardToRemove.SetChains(false);
    cardToRemove.transform.SetParent(HandCard().transform.parent);

    // Picks the end rotation for the flight: left of the hand slot, 30° ends at -360 and 270° at
    // 0; right of it, 30° ends at 360 and 270° at 0.
    float angle = cardToRemove.transform.localEulerAngles.z;
    float angleOffset = 0;

    if (angle < 180) {
      angleOffset = -360;
    }

    if (hand[0].transform.localPosition.x < cardToRemove.transform.localPosition.x) {
      angleOffset = 360;

      if (angle > 180) {
        angleOffset = 0;
      }
    }

    cardToRemove.MoveTo(hand[0].transform.localPosition, angleOffset, true, false);

    hand.Add(cardToRemove);
    field.Remove(cardToRemove);

    // For example cardId 20 gives 20 / 13 = 1, so black is set, while cardId 30 gives 2 and clears
    // it.
    black = (cardToRemove.cardId / 13 == 1 || cardToRemove.cardId / 13 == 3);

    combo++;
    maxCombo++;

    ShowTopCards();

    return true;
  }

  /// <summary>
  /// The first message box callback reloads the stored level and the last one ends the game as
  /// lost, each after the delay.
  /// </summary>
  public void LooseGame(float delay) {
    gameFinished = true;

    StartCoroutine(waitThenCallback(delay, () => {
      GameField.instance.messageBox.Show("gameover", "gameover_text", () => {
        LoadLevel(Backend.GetInt("level", 0));
      }, true, false, () => {
        EndGame(false);
      });
    }));
  }

  /// <summary>
  /// Remaining deck cards fly up from the top one at a time, 0.2 s apart, worth 1, 2, 3... gold: 3
  /// cards give 6 gold. The gold is added at once, while the Win box waits for the flights plus
  /// additionalDelay.
  /// </summary>
  public void WinGame(float additionalDelay = 0) {
    gameFinished = true;

    int counter = 1;
    float delay = 0;

    for (int i = deck.Count - 1; i >= 0; i--) {
      Card card = deck[i];
      int val = counter;

      StartCoroutine(waitThenCallback(delay, () => {
        card.MoveTo(card.transform.localPosition + Vector3.up * 200, card.transform.localEulerAngles.z, false, false, val, true);
      }));

      collectedGold += counter;
      counter++;
      delay += 0.2f;
    }

    delay += additionalDelay;

    StartCoroutine(waitThenCallback(delay, () => {
      Win.instance.Show(GetCollectedGold());
    }));
  }

  void UpdateBacks() {
    // Runs every frame from Update, so the early return keeps it cheap unless the stored back
    // changed.
    if (backId == Backend.GetInt("back", 0)) return;
    backId = Backend.GetInt("back", 0);

    foreach (Card c in hand) {
      c.back.sprite = backs[backId];
    }

    foreach (Card c in deck) {
      c.back.sprite = backs[backId];
    }

    foreach (Card c in field) {
      c.back.sprite = backs[backId];
    }
  }

  void Update() {
    UpdateBacks();

    // On press, the first uncovered card under the pointer with id 55 is hidden and turns into the
    // hammer, and id 60 into the sword.
    if (!hammer.activeSelf && !sword.activeSelf && Input.GetMouseButtonDown(0) && !GameField.instance.IsPaused()) {
      m_PointerEventData = new PointerEventData(m_EventSystem);
      List<RaycastResult> res = new List<RaycastResult>();

      m_PointerEventData.position = Input.mousePosition;
      raycaster.Raycast(m_PointerEventData, res);

      Card tool = null;

      foreach (RaycastResult r in res) {
        if (r.gameObject.transform.parent == null) continue;
        var c = r.gameObject.transform.parent.GetComponent<Card>();
        if (c == null) continue;

        if (c.cardId == 55 && c.overlap.Count == 0) {
          tool = c;
          break;
        }

        if (c.cardId == 60 && c.overlap.Count == 0) {
          tool = c;
          break;
        }
      }

      if (tool != null && tool.cardId == 55) {
        hammer.SetActive(true);
        tool.gameObject.SetActive(false);
        hiddenCard = tool;
      }

      if (tool != null && tool.cardId == 60) {
        sword.SetActive(true);
        tool.gameObject.SetActive(false);
        hiddenCard = tool;
      }
    }

    // On release, uncovered cards are collected under the pointer and 10% of the screen height
    // above it; the first stone card for the hammer or grass card for the sword becomes the
    // target. With no target the tool card is put back.
    if (animateTool <= 0.0f && hiddenCard != null) {
      if (hammer.activeSelf || sword.activeSelf) {
        if (Input.GetMouseButtonUp(0)) {
          m_PointerEventData = new PointerEventData(m_EventSystem);
          List<Card> results = new List<Card>();
          List<RaycastResult> res = new List<RaycastResult>();

          m_PointerEventData.position = Input.mousePosition;
          raycaster.Raycast(m_PointerEventData, res);

          foreach (RaycastResult r in res) {
            if (r.gameObject.transform.parent == null) continue;
            var c = r.gameObject.transform.parent.GetComponent<Card>();

            if (c != null && c.overlap.Count == 0) {
              results.Add(c);
            }
          }

          res.Clear();

          m_PointerEventData.position = Input.mousePosition + Vector3.up * Camera.main.pixelHeight * 0.1f;
          raycaster.Raycast(m_PointerEventData, res);

          foreach (RaycastResult r in res) {
            if (r.gameObject.transform.parent == null) continue;
            var c = r.gameObject.transform.parent.GetComponent<Card>();

            if (c != null && !results.Contains(c) && c.overlap.Count == 0) {
              results.Add(c);
            }
          }

          hitCard = results.Find(c => hammer.activeSelf && c.defaultStone || sword.activeSelf && c.defaultGrass);

          if (hitCard == null) {
            hiddenCard.gameObject.SetActive(true);
            hiddenCard = null;
            hammer.SetActive(false);
            sword.SetActive(false);
          } else {
            animateTool = 2;
          }
        }
      }
    }

    // The countdown holds at 2 while the tools turn at 90°/s until both angles pass 90, then falls
    // at 4 per second (2 to 0 in 0.5 s), swinging back above 1.2 and forward between 0.8 and 0.2.
    if (animateTool > 0.0f) {
      if (animateTool < 2.0f || (hammer.transform.localEulerAngles.z > 90 && sword.transform.localEulerAngles.z > 90)) {
        animateTool -= Time.deltaTime * 4;
      } else {
        hammer.transform.localEulerAngles += Vector3.forward * Time.deltaTime * 90;
        sword.transform.localEulerAngles += Vector3.forward * Time.deltaTime * 90;
      }

      if (animateTool > 1.2f && animateTool < 2.0f) {
        hammer.transform.localEulerAngles -= Vector3.forward * Time.deltaTime * 130 * animateTool;
        sword.transform.localEulerAngles -= Vector3.forward * Time.deltaTime * 130 * animateTool;
      }

      if (animateTool < 0.8f && animateTool > 0.2f) {
        hammer.transform.localEulerAngles += Vector3.forward * Time.deltaTime * 100 / animateTool;
        sword.transform.localEulerAngles += Vector3.forward * Time.deltaTime * 100 / animateTool;
      }

      if (animateTool <= 0.0f) {
        AudioManager.Sfx(hammer.activeSelf ? "hammer1" : "unlock");

        GameObject fx = hammer.activeSelf ? hammerFx : swordFx;

        GameObject effect = GameObject.Instantiate(fx);
        effect.transform.position = Vector3.zero;
        effect.transform.SetParent(hammerFx.transform.parent);

        // The effect is placed at the hit card plus the template's own local offset, on the z
        // plane of scarabFx, and destroyed after 3 s.
        effect.transform.position = new Vector3(hitCard.transform.position.x + fx.transform.localPosition.x, hitCard.transform.position.y + fx.transform.localPosition.y, scarabFx.transform.position.z);
        effect.transform.localScale = fx.transform.localScale;

        effect.SetActive(true);
        GameObject.Destroy(effect, 3);

        // The tool card is re-enabled only for SaveState, so the undo snapshot records it as still
        // on the table, then hidden again and removed from every overlap.
        hiddenCard.gameObject.SetActive(true);

        SaveState();

        hiddenCard.gameObject.SetActive(false);

        foreach (Card c in field) {
          c.overlap.Remove(hiddenCard);
        }

        hitCard.RemoveStone();
        hitCard.RemoveGrass();

        ShowTopCards();

        hammer.SetActive(false);
        sword.SetActive(false);
      }
    } else {
      // While held, the tools follow the pointer and rock ±30° on a sine of the game time.
      if (hammer.activeSelf) {
        hammer.transform.position = Input.mousePosition;
        hammer.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.fixedTime * 4) * 30);
      }

      if (sword.activeSelf) {
        sword.transform.position = Input.mousePosition;
        sword.transform.localEulerAngles = new Vector3(0, 0, Mathf.Sin(Time.fixedTime * 4) * 30);
      }
    }

    if (Input.GetKeyDown(KeyCode.W)) {
      if (Backend.GetInt("Cheats", 0) == 1) {
        Win.instance.Show(GetCollectedGold());
      }
    }

    // The end checks wait until nothing moves: an empty field wins, while an empty deck with too
    // few gems for a wild and no joker on top loses.
    if (!gameFinished && !HasMovingCard()) {
      // victory
      if (field.Find(c => c.gameObject.activeSelf) == null) {
        WinGame(1);
      } else
        // loose
        if (GetDeckCount() == 0 && Backend.GetInt("Gems", 0) < WILD_PRICE && HandCard().cardId != 52) {
        LooseGame(1);
      }
    }

    // With the Cheats flag set, the arrow keys step through levels, clamped to the list bounds.
    if (Backend.GetInt("Cheats", 0) == 1) {
      if (Input.GetKeyDown(KeyCode.LeftArrow)) {
        levelId--;

        if (levelId < 0) levelId = 0;
        LoadLevel(levelId);
      }

      if (Input.GetKeyDown(KeyCode.RightArrow)) {
        levelId++;

        if (levelId >= levels.Count) levelId = levels.Count - 1;
        LoadLevel(levelId);
      }
    }
  }
}
