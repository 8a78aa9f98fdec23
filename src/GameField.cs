/*
 * Runs the merge board: a 7 by 9 grid of cells holding tiles that the player drags, merges, sells,
 * stores and hands to customers, along with the top and bottom HUD, the sale offers and the push
 * notifications. One persistent instance, kept in the static instance field, builds the cells in
 * Awake, wires the buttons and restores the board and customers from saved strings in Start, then
 * drives the per-frame work in Update: energy regeneration, offer timers, bubble ads, the hint
 * hand and deferred order checks. Drag, Dragging, EndDrag, Tap and Enter take the FieldButton of
 * the cell involved and decide merges, swaps, feeding and storing. After a change they call Save
 * or set updateOrders, and Update then runs UpdateOrders to match board tiles against the customer
 * slots again. Board, customers, storage and inventory are saved as delimited strings under keys
 * that begin with boardPrefix, so several boards can share one save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class GameField : MonoBehaviour
{

	/// <summary>
	/// Only the entries whose name contains the active scene name are shown by InitBackground.
	/// </summary>
	[SerializeField] public UnityEngine.GameObject[] backgrounds;
	[SerializeField] public Location[] locations;
	[SerializeField] public SpriteCharacter[] characters;
	/// <summary>
	/// A positive value is the upper limit UpdateCustomers applies to its computed customer count;
	/// zero or less applies no limit.
	/// </summary>
	[SerializeField] public int limitCustomers;
	public static bool startInCafeMode = false;
	[SerializeField] public UnityEngine.GameObject[] vowels;
	[SerializeField] public RectTransform customersArea;
	/// <summary>
	/// Seconds left of the automatic scroll of the customer strip; StartMoveCustomersArea sets it
	/// to 2 and MoveCustomersArea counts it down.
	/// </summary>
	private float moveCustomersArea = 0f;
	[SerializeField] public Transform customersAreaTransform;
	[SerializeField] public CustomerSlot customerSlot;
	[SerializeField] public CanvasGroup fieldCG;
	[SerializeField] public CanvasGroup backCG;
	/// <summary>
	/// Two cell templates; Awake alternates them by cell index, so with an odd width of 7 every row
	/// starts on the other template and the grid forms a checkerboard.
	/// </summary>
	[SerializeField] public FieldCell fieldCell1;
	[SerializeField] public FieldCell fieldCell2;
	public Transform fieldTransform;
	[HideInInspector]
	public List<FieldCell> field;
	[HideInInspector]
	public List<FieldCell> fieldGlow;
	[SerializeField] public MergeSequence[] sequence;
	/// <summary>
	/// One random entry is spawned beside a merge that produces the last level of a sequence; Start
	/// may replace the list from remote config.
	/// </summary>
	[SerializeField] public Tile[] containerOnMergeMax;
	[SerializeField] public Tile[] onMergeRandomTile;
	/// <summary>
	/// Percent chance, compared with a roll from 0 to 99, that a merge reaching level 3 or higher
	/// spawns one of onMergeRandomTile.
	/// </summary>
	[SerializeField] public int onMergeRandomChance;
	[SerializeField] public bool disableCardFromBubble;
	/// <summary>
	/// The board has 7 x 9 = 63 cells; every loop over the grid and every index y * fieldWidth + x
	/// relies on these two values.
	/// </summary>
	public static int fieldWidth = 7;
	public static int fieldHeight = 9;
	[SerializeField] public UnityEngine.GameObject inventory;
	[SerializeField] public Text inventoryCount;
	[SerializeField] public UnityEngine.GameObject inventoryCountLabel;
	[SerializeField] public Image inventoryIcon;
	[SerializeField] public UnityEngine.GameObject boardIsFull;
	[SerializeField] public Button infoButton;
	[SerializeField] public Text info;
	[SerializeField] public Text infoHeader;
	[SerializeField] public Text infoHeaderCenter;
	[SerializeField] public Image infoImage;
	[SerializeField] public UnityEngine.GameObject infoIcon;
	[SerializeField] public UnityEngine.GameObject infoWindow;
	[SerializeField] public Button sell;
	[SerializeField] public Text sellPrice;
	[SerializeField] public Button watch;
	[SerializeField] public Text watchTimer;
	[SerializeField] public Button duplicate;
	[SerializeField] public Text duplicatePrice;
	[SerializeField] public Button unlock;
	[SerializeField] public Text unlockPrice;
	[SerializeField] public Button skip;
	[SerializeField] public Text skipPrice;
	[SerializeField] public Text skipTime;
	[SerializeField] public Button open;
	[SerializeField] public Text openTime;
	[SerializeField] public Button undo;
	[SerializeField] public Button tutorialCustomer;
	public static float TimeScale = 2;
	private bool updateTutorial = false;
	[SerializeField] public ItemInfo itemInfo;
	[SerializeField] public Storage storageWindow;
	[SerializeField] public BuyEnergy energyWindow;
	[SerializeField] public Bank bankWindow;
	[SerializeField] public Bank bankWindow1;
	[SerializeField] public StarterKits starterKit;
	[SerializeField] public NoAds noAds;
	[SerializeField] public Options options;
	[SerializeField] public BundleOnSale bundleOnSale;
	[SerializeField] public EventBundleOnSale eventBundleOnSale;
	[SerializeField] public CustomerInfo customerInfo;
	[SerializeField] public Characters charactersInfo;
	[SerializeField] public Coins coinsWindow;
	[SerializeField] public NewLevel levelWindow;
	[SerializeField] public Locations locationsWindow;
	[SerializeField] public MessageBox messageBox;
	[SerializeField] public NewCafe newcafeWindow;
	[SerializeField] public DeliveryRush deliveryInfoWindow;
	[SerializeField] public DeliveryRushInfo deliveryRushInfo;
	[SerializeField] public Button deliveryRushMainScreen;
	[SerializeField] public Button deliveryRushPlay;
	public UnityEngine.GameObject deliveryRushPlayContainer;
	public Text coins;
	public Text energy;
	public Text crystals;
	public Text lvl;
	public Text energyTime;
	public UnityEngine.GameObject infinity;
	public Button addCoins;
	public Button addEnergy;
	public Button addCrystals;
	public Button addLvl;
	public Button map;
	public Button play;
	public Button storage;
	public Button settings;
	public Button shop;
	public Button renovation;
	public Button cafes;
	public Button renovationBack;
	public Button starterKits;
	public Button removeAds;
	public Button bundleOnSales;
	public Button maingame;
	public Button collectables;
	public Image lvlFill;
	public UnityEngine.GameObject energyTimeFrame;
	public UnityEngine.GameObject shopNotification;
	public UnityEngine.GameObject mapNotification;
	/// <summary>
	/// The tile currently wrapped in a bubble; a new bubble is only created while this is null, so
	/// at most one exists.
	/// </summary>
	private Tile bubbleAd = null;
	/// <summary>
	/// Positive values are the cooldown before a new bubble may appear; once a bubble spawns it is
	/// set to 0 and counts into negative seconds, and the bubble is removed at -60.
	/// </summary>
	private float bubbleAdDelay = 10f;
	public AudioSource sfxMerge;
	public AudioSource sfxWoosh;
	/// <summary>
	/// The tile being dragged; it is reparented to this object during the drag and follows the
	/// pointer in Update.
	/// </summary>
	private Tile activeTile = null;
	/// <summary>
	/// The tile selected by the previous tap, so that a second tap on the same tile can activate
	/// it.
	/// </summary>
	private Tile selectedTile = null;
	/// <summary>
	/// The tile whose details the info panel currently shows, read back by CurrentInfoTile and
	/// refreshed by Update.
	/// </summary>
	private Tile infoTile;
	private bool canShowExtraOffers = false;
	public AudioSource sfxBtn;
	public AudioSource sfxBox;
	public AudioSource sfxOrder;
	public AudioSource sfxChapter;
	public AudioSource sfxMissionApply;
	public AudioSource sfxNewLvl;
	public UnityEngine.GameObject fader;
	public CanvasGroup backFader;
	public UnityEngine.GameObject selection;
	public UnityEngine.GameObject cursor;
	public UnityEngine.GameObject checkmark;
	public UnityEngine.GameObject locked;
	public UnityEngine.GameObject energyIcon;
	public UnityEngine.GameObject timerIcon;
	public UnityEngine.GameObject bubble;
	public UnityEngine.GameObject specialEnergyIcon;
	private NavigationComponent world;
	/// <summary>
	/// Seconds until Update rebuilds the info panel; UpdateInfo sets it to 1 for charging tiles and
	/// bubbles so their countdowns stay current.
	/// </summary>
	private float updateInfo;
	private FieldButton parentCell;
	private Vector3 parentPos;
	private FieldButton currentCell;
	private Vector3 mousePosition;
	/// <summary>
	/// The closest pair of mergeable tiles found by UpdateHintsNow; hintTile accumulates seconds
	/// until both tiles play their hint animation.
	/// </summary>
	private TilePair hintTiles;
	private float hintTile;
	private bool init;
	public LootBox lootBox;
	public Transform topUI;
	public Transform bottomUI;
	/// <summary>
	/// Prepended to board-specific save keys such as Board, Customers, Storage, Lvl and Coins so
	/// separate boards keep separate progress.
	/// </summary>
	[SerializeField] public string boardPrefix = "";
	/// <summary>
	/// Seconds until each offer may first pop up; after the no-ads offer shows, Update restarts the
	/// others at 1, 2 and 3 seconds so they appear one after another.
	/// </summary>
	private float noAdsDelay = 1f;
	private float starterKitDelay = 2f;
	private float bundleOnSaleDelay = 3f;
	private float eventsDelay = 4f;

	public string boardConfig;
	public bool determinatedDrop;
	public string boardDroplist;
	public string[] boardCustomers;
	public static float boardDisableShowingOffers = 0;

	public static float easeInOutBack(float x)
    {
		// The curve is shifted forward by 0.3 and clamped at 1, so any input of 0.7 or more
		// returns exactly 1.
		x += 0.3f;
        if (x > 1f) x = 1f;
        // Standard back-easing overshoot constants; c2 is about 2.595.
        float c1 = 1.70158f;
        float c2 = c1 * 1.525f;

        float result = x < 0.5f
          ? (Mathf.Pow(2 * x, 2) * ((c2 + 1) * 2 * x - c2)) / 2
          : (Mathf.Pow(2 * x - 2, 2) * ((c2 + 1) * (x * 2 - 2) + c2) + 2) / 2;
        // Negative results from the backswing are clamped, so input 0 (shifted to 0.3) yields
        // about -0.079 and returns 0.
        if (result < 0f) result = 0f;
        return result;
    }

    /// <summary>
    /// Experience needed to reach each level, parsed from remote config in Init; GetLvlExp only
    /// uses it when it has more than two entries.
    /// </summary>
    private List<int> lvlForExp;
    public int GetLvlExp(int lvl)
    {
		// Past the end of the table the last step is repeated: with [0, 10, 30], level 3 gives 30
		// + 20 * 1 = 50 and level 4 gives 30 + 20 * 2 = 70.
		if (lvlForExp != null && lvlForExp.Count > 2)
        {
			if (lvl < lvlForExp.Count)
            {
				return lvlForExp[lvl];
            }
            return lvlForExp[lvlForExp.Count-1] + (lvlForExp[lvlForExp.Count - 1] - lvlForExp[lvlForExp.Count - 2]) * (lvl - lvlForExp.Count + 1);
        }
		// Boards with a config and no table use a flat 5000 experience per level.
		if (!string.IsNullOrEmpty(boardConfig))
		{
			return 5000 * lvl;
		}

        if (lvl <= 0)
			return 0;
		if (lvl == 1)
			return 1;
		if (lvl == 2)
			return 10;
		// Default curve from level 3 on, with integer division: level 3 needs 11, level 6 needs 30
		// - 4 + 9 / 3 = 29, level 10 needs 46 + 49 / 3 = 62.
		return lvl * 5 - 4 + (lvl - 3) * (lvl - 3) / 3;
	}

	public Tile CurrentInfoTile()
	{
		return infoTile;
	}

	public void Sfx(string sfx, float pitch = 1f)
	{
		// Sounds are suppressed for the first two seconds of play time, which silences the button
		// clicks fired while Start sets up the screen.
		if (Time.time < 2f) return;

		// SfxVolume is stored as 0 to 100; sources play at half of that fraction.
		float vol = Backend.GetInt("SfxVolume", 0) / 100f;

        if (Backend.HasKey("NoSound")) return;

		// Every source in sfxList whose GameObject name matches is restarted, so a repeated sound
		// cuts off its previous play.
		foreach (AudioSource audioSource in sfxList)
		{
			if (audioSource.name == sfx)
			{
				audioSource.Stop();
				audioSource.volume = vol * 0.5f;
				audioSource.pitch = pitch;
				audioSource.Play();
			}
		}
	}

	IEnumerator waitThenCallback(float time, UnityAction callback)
	{
		yield return new UnityEngine.WaitForSeconds(time);
		callback();
	}

	/// <summary>
	/// Unity calls this after a scene loads; the cached world reference is dropped and, while a
	/// mini-game is running, the background of that scene is shown.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		world = null;
		if (IsPlaying())
		{
			InitBackground();
		}
	}

	/// <summary>
	/// Shows item details for the cell's tile without selecting it; crates and other tiles with
	/// disableDrag are ignored.
	/// </summary>
	public void Info(FieldButton btn)
	{
		Tile tile = btn.GetComponentInChildren<Tile>();
		if (tile != null)
		{
			if (!tile.disableDrag)
			{
				UpdateInfo(tile);
			}
		}
	}

	public void Map()
	{
		map.onClick.Invoke();
	}

	public bool IsPlaying()
	{
		return Solitaire.IsPlaying() || HiddenObjectScene.IsPlaying();
	}

	public bool IsRenovating()
	{
		return renovationBack.gameObject.activeSelf;
	}

	/// <summary>
	/// Selection logic: the first tap selects a tile and shows its info, a second tap on the same
	/// unlocked tile asks the tile to act, and a tap on an empty cell or a fixed tile clears the
	/// selection.
	/// </summary>
	public void Tap(FieldButton btn)
	{
		// Any tap restarts the timer for the hint pulse.
		hintTile = 0;

		Tile tile = btn.GetComponentInChildren<Tile>();
		selection.transform.position = btn.transform.position;
		if (tile != null)
		{
			if (!tile.disableDrag)
			{
				selection.SetActive(true);
				tile.Jelly();
				if (!tile.locked)
				{
					if (selectedTile != null)
					{
						// The second tap only reaches Tile.Tap when the tutorial is finished (-1),
						// at steps 1 or 3, or at step 9 on a tile named shelf_5.
						if (selectedTile == tile && (Backend.GetInt("Tutorial", 0) == -1 || Backend.GetInt("Tutorial", 0) == 1 || Backend.GetInt("Tutorial", 0) == 3 || (Backend.GetInt("Tutorial", 0) == 9 && tile.name == "shelf_5")))
						{
							// When Tile.Tap returns false the tile is lifted off its cell onto
							// this object, the selection and info are cleared and the board is
							// saved without it.
							if (!selectedTile.Tap(this))
							{
								selection.SetActive(false);
								selectedTile.transform.SetParent(this.transform);
								selectedTile = null;
								UpdateInfo();
								Save();
								return;
							}
						}
					}
					selectedTile = tile;
				}
				UpdateInfo(tile);
				return;
			}
		}
		selection.SetActive(false);
		selectedTile = null;
		UpdateInfo();
	}

	public string GetNextReward(int lvl)
	{
		if (lvl == 1)
			return "shelf_5";
		return "unlimenergy_1";
	}

	public int GetCaseReward()
	{
		return 200;
	}

	/// <summary>
	/// Rebuilds the info panel for a tile, or the placeholder text when given null, and rewires the
	/// action buttons with closures that capture this tile.
	/// </summary>
	public void UpdateInfo(Tile _tile = null)
	{
		updateInfo = 0f;
		infoTile = _tile;
		// Every action button is hidden first; the branches below only show the ones that apply to
		// this tile.
		undo.gameObject.SetActive(false);
		unlock.gameObject.SetActive(false);
		skip.gameObject.SetActive(false);
		open.gameObject.SetActive(false);
		watch.gameObject.SetActive(false);
		duplicate.gameObject.SetActive(false);
		if (_tile == null)
		{
			sell.gameObject.SetActive(false);
			infoHeaderCenter.text = LocalizedString.Localize("taptoseeinformation", false);
			info.text = "";
			infoHeader.text = "";
			infoButton.gameObject.SetActive(false);
			infoIcon.SetActive(false);
			return;
		}
		infoHeaderCenter.text = "";
		// The tile is found by name in the merge sequences; its index i gives the level, so a tile
		// in no sequence leaves the panel with only the buttons hidden.
		foreach (MergeSequence seq in sequence)
		{
			for (int i = 0; i < seq.tiles.Length; i++)
			{
				if (seq.tiles[i].name == _tile.name)
				{
					infoIcon.SetActive(true);
					infoImage.sprite = _tile.GetComponent<Image>().sprite;
					infoImage.SetNativeSize();
					// Generator tiles (maxEnergy above 0) can only be sold when
					// Backend.DisableGeneratorSell is false.
					bool canSellGenerator = _tile.maxEnergy == 0 || !Backend.DisableGeneratorSell;
					sell.gameObject.SetActive(!_tile.locked && !_tile.disableSell && canSellGenerator && _tile.bubble == null && string.IsNullOrEmpty(_tile.script));
					// Sell and duplicate prices grow with the level: the third tile in a sequence
					// (i = 2) sells for 3 and costs 3 times the item or generator duplicate price.
					int price = i + 1;
					sellPrice.text = "+" + price.ToString();
					int _duplicatePrice = price * (!seq.IsEnergy() ? Backend.DuplicaterItemPrice : Backend.DuplicaterGeneratorPrice);
					duplicatePrice.text = _duplicatePrice.ToString();
					infoButton.gameObject.SetActive(true);
					string text = "";
					// A positive remaining recharge time switches the panel to the skip-recharge
					// offer and hides selling.
					int remain = (int)_tile.RemainTime();
					if (remain > 0)
					{
						updateInfo = 1f;
						sell.gameObject.SetActive(false);
						skip.gameObject.SetActive(true);
						// Gems to skip scale with whole minutes left, at least 1: with
						// RechargeGems 1, 150 seconds costs 2 gems and 30 seconds costs 1.
						int gems = Backend.RemoteGetInt("RechargeGems", 1) * remain / 60;
						if (gems < 1)
						{
							gems = 1;
						}
						// The buttons persist across calls, so old listeners are removed before a
						// new one is added; otherwise one click would run every earlier closure.
						skip.onClick.RemoveAllListeners();
						skipPrice.text = gems.ToString();
						// For 150 seconds this shows "02" minutes and "30" seconds with the
						// localized suffixes; under a minute only seconds are shown.
						int minutes = remain / 60;
						int seconds = remain % 60;
						if (minutes == 0)
						{
							skipTime.text = seconds.ToString("D2") + LocalizedString.Localize("sshort", false);
						}
						else
						{
							skipTime.text = minutes.ToString("D2") + LocalizedString.Localize("mshort", false) + " " + seconds.ToString("D2") + LocalizedString.Localize("sshort", false);
						}
						skip.onClick.AddListener(delegate ()
						{
							Sfx("btn", 1f);
							if (Backend.GetInt("Gems", 0) >= gems)
							{
								Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - gems);
								GameEvents.Event("spend_hard", gems.ToString(), "recharge", "");
								// After paying, the recharge ends at once and the panel is rebuilt
								// for the same tile.
								_tile.EndRecharge();
								UpdateInfo(_tile);
								Save();
								return;
							}
							Bank.Show(1);
						});
					}
					else
					{
						// Duplicating needs the same conditions as selling and also a tile with an
						// empty container list.
						duplicate.gameObject.SetActive(!_tile.locked && !_tile.disableSell && canSellGenerator && _tile.bubble == null && string.IsNullOrEmpty(_tile.script) && _tile.container.Length == 0);
						duplicate.onClick.RemoveAllListeners();
						duplicate.onClick.AddListener(delegate ()
						{
							Sfx("btn", 1f);
							if (Backend.GetInt("Gems", 0) >= _duplicatePrice)
							{
								// The copy goes to the free cell nearest the tile; gems are only
								// taken when Spawn found a free cell, otherwise the board-full
								// message appears.
								if (Spawn(_tile.transform.position, _tile, false, 100f, 1f) != null)
								{
									Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - _duplicatePrice);
									GameEvents.Event("spend_hard", _duplicatePrice.ToString(), "duplicate", "");
									Save();
									return;
								}
								Message("");
								return;
							}
							Bank.Show(1);
						});
						sell.onClick.RemoveAllListeners();
						sell.onClick.AddListener(delegate ()
						{
							Sfx("btn", 1f);
							// The original cell and the tile name are captured before the tile is
							// hidden so the undo button can put a tile back.
							FieldButton undoCell = _tile.transform.parent.GetComponent<FieldButton>();
							_tile.transform.SetParent(this.transform);
							_tile.Hide();
							string undoTile = _tile.name;
							currentCell = null;
							selection.SetActive(false);
							UpdateInfo();
							updateOrders = true;
							Save();
							undo.gameObject.SetActive(true);
							undo.onClick.RemoveAllListeners();
							undo.onClick.AddListener(delegate ()
							{
								Sfx("btn", 1f);
								// Undo spawns a new instance of the sequence template with that
								// name into the remembered cell, then selects it and saves.
								Tile restored = Spawn(FindTile(undoTile), undoCell.gameObject, false);
								updateOrders = true;
								Tap(undoCell);
								UpdateInfo(restored);
								Save();
							});
						});
					}
					// The header is the localized sequence name, a bubble note, and either the
					// level number or the max-level text for unlocked tiles.
					text = LocalizedString.Localize(FindSequenceFromTile(_tile.name).name, false);
					if (_tile.bubble != null)
					{
						text += LocalizedString.Localize("inbubble", false);
					}
					text += ". ";
					if (!_tile.locked)
					{
						if (i < seq.tiles.Length - 1)
						{
							text = text + LocalizedString.Localize("level", false) + " " + (i + 1).ToString();
						}
						else
						{
							text += LocalizedString.Localize("maxlevel", false);
						}
					}
					infoHeader.text = text;
					text = "";
					// The body text is chosen in order of priority: locked, charging, then
					// level-specific hints; a bubble replaces all of them further down.
					if (_tile.locked)
					{
						text += LocalizedString.Localize("lockedmergeorspend", false);
						unlock.gameObject.SetActive(true);
						unlockPrice.text = Backend.UnlockCellPrice.ToString();
						unlock.onClick.RemoveAllListeners();
						unlock.onClick.AddListener(delegate ()
						{
							Sfx("btn", 1f);
							if (Backend.GetInt("Gems", 0) >= Backend.UnlockCellPrice)
							{
								Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - Backend.UnlockCellPrice);
								GameEvents.Event("spend_hard", Backend.UnlockCellPrice.ToString(), "unlock", "");
								// Buying the unlock clears the lock flag and destroys the lock
								// overlay kept in bag.
								_tile.locked = false;
								Destroy(_tile.bag);
								_tile.bag = null;
								UpdateInfo(_tile);
								Save();
								return;
							}
							Bank.Show(1);
						});
					}
					else if (remain > 0)
					{
						text = text + LocalizedString.Localize("charging", false) + ". ";
						if (i < seq.tiles.Length - 1)
						{
							text += LocalizedString.Localize("mergeorwait", false);
						}
					}
					else
					{
						if (i == seq.tiles.Length - 1)
						{
							// A max-level tile only gets a hint when it is energy-based, has a
							// script containing "add", or has container contents.
							if (_tile.energy || _tile.script.Contains("add") || _tile.container.Length != 0)
							{
								if (string.IsNullOrEmpty(_tile.desc))
								{
									text += LocalizedString.Localize("taptogetitems", false);
								}
								else
								{
									text += LocalizedString.Localize(_tile.desc, false);
								}
							}
						}
						else if (_tile.container.Length != 0 || !string.IsNullOrEmpty(_tile.script))
						{
							text += LocalizedString.Localize("mergeortaptogetitems", false);
						}
						else
						{
							text += LocalizedString.Localize("mergetocreatenextlevel", false);
						}
						// A special-energy tile with no energy left shows its own empty-energy
						// description instead.
						if (_tile.currentEnergy <= 0 && _tile.specialEnergy != null && _tile.specialEnergy.Length != 0 && !string.IsNullOrEmpty(_tile.descNoEnergy))
						{
							text = LocalizedString.Localize(_tile.descNoEnergy, false);
						}
					}
					if (_tile.bubble != null)
					{
						text = LocalizedString.Localize("destroybubble", false);
						// While a bubble is up bubbleAdDelay is negative and counts down, so at
						// -25 the timer reads 60 - 25 = 35 seconds; the value is clamped to 0..60.
						int timeLeft = 60 - (int)Mathf.Abs(bubbleAdDelay);
						if (timeLeft > 60)
						{
							timeLeft = 60;
						}
						if (timeLeft < 0)
						{
							timeLeft = 0;
						}
						watchTimer.text = timeLeft.ToString() + LocalizedString.Localize("sshort", false);
						watch.gameObject.SetActive(true);
						watch.onClick.RemoveAllListeners();
						updateInfo = 1f;
						watch.enabled = true;
						watch.onClick.AddListener(delegate ()
						{
							if (AdManager.IsAdReady("rewardedVideo"))
							{
								// The button is disabled and the bubble timer reset to 0 while the
								// ad runs, so the bubble is not removed by UpdateAds during
								// playback.
								watch.enabled = false;
								bubbleAdDelay = 0f;
								AdManager.ShowAd("rewardedVideo", delegate (bool res)
								{
									// Only a completed rewarded video pops the bubble, restarts
									// the bubble cooldown and triggers an order check.
									if (res)
									{
										GameEvents.Event("rv_finish", "bubble", "", "");
										instance.Sfx("order", 1f);
										Destroy(_tile.bubble);
										_tile.bubble = null;
										bubbleAd = null;
										bubbleAdDelay = Backend.BubbleAd;
										UpdateInfo(_tile);
										updateOrders = true;
									}
								});
								return;
							}
							messageBox.Show("shop", "adisnotready", null, false, false, null);
						});
					}
					info.text = text;
					// The sequence is copied into a local so both info buttons open the item
					// window for this sequence.
					MergeSequence currentSequence = seq;
					infoIcon.GetComponent<Button>().onClick.RemoveAllListeners();
					infoIcon.GetComponent<Button>().onClick.AddListener(delegate ()
					{
						Sfx("btn", 1f);
						itemInfo.Show(this, currentSequence, _tile.name);
					});
					infoButton.onClick.RemoveAllListeners();
					infoButton.onClick.AddListener(delegate ()
					{
						Sfx("btn", 1f);
						itemInfo.Show(this, currentSequence, _tile.name);
					});
					return;
				}
			}
		}
	}

	/// <summary>
	/// While a tile is dragged, the cell under the pointer becomes the drop target that EndDrag
	/// uses.
	/// </summary>
	public void Enter(FieldButton btn)
	{
		if (activeTile != null)
		{
			currentCell = btn;
		}
	}

	public void Message(string text = "")
	{
		// Clones the board-full label template, optionally with new text, and shows it centred on
		// this object.
		UnityEngine.GameObject msg = Instantiate(boardIsFull);
		if (text.Length > 0)
		{
			msg.GetComponent<Text>().text = text;
		}
		msg.transform.SetParent(this.transform);
		msg.transform.localScale = Vector3.one;
		msg.transform.localPosition = Vector3.zero;
		msg.SetActive(true);
	}

	/// <summary>
	/// Builds a fresh board when none is saved: one starter tile in the centre cell, chosen by
	/// boardConfig, and crates everywhere outside a small open area.
	/// </summary>
	private void LoadDefault()
	{
		for (int y = 0; y < fieldHeight; y++)
		{
			for (int x = 0; x < fieldWidth; x++)
			{
				UnityEngine.GameObject cell = field[y * fieldWidth + x].gameObject;
				if (boardConfig == "fair")
				{
					if (x == 3 && y == 4)
					{
						Spawn(FindSequence("tent").tiles[0], cell);
					}
				}
				else if (boardConfig == "christmas")
				{
					if (x == 3 && y == 4)
					{
						Spawn(FindSequence("christmashouse").tiles[0], cell);
					}
				} else
				{
					if (x == 3 && y == 4)
					{
						Spawn(FindSequence("bag").tiles[4], cell);
					}
					if (x == 2 && y == 3)
					{
						Spawn(FindSequence("optic").tiles[0], cell, true);
					}
				}
				// The open area is x 2 to 4 and y 3 to 5 plus the cells (3, 2) and (3, 6); those
				// 11 cells stay free of crates and the other 52 cells get the first crate tile.
				if (x < 3 && y < 3 || x >= 4 && y < 3 || x < 3 && y > 5 || x >= 4 && y > 5 || x < 2 || x > 4 || y < 2 || y > 6)
				{
					MergeSequence seq = FindSequence("crate");
					Spawn(seq.tiles[0], cell);
				}
			}
		}
	}

	/// <summary>
	/// Returns a generator of the named sequence already on the board, else the first template in
	/// that sequence with a recharge timer, else null.
	/// </summary>
	public Tile FindAnyGeneratorOfType(string _name)
	{
		foreach (FieldCell fieldCell in field)
		{
			Tile t = fieldCell.GetComponentInChildren<Tile>();
			if (t != null && t.maxEnergy > 0)
			{
				MergeSequence s = FindSequenceFromTile(t.name);
				if (s != null && s.name == _name)
				{
					return t;
				}
			}
		}
		MergeSequence sequence = FindSequence(_name);
		if (sequence != null)
		{
			foreach (Tile t in sequence.tiles)
			{
				if (t.rechargeTimer > 0)
				{
					return t;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Lists the names of sequences whose generator tiles can drop a tile of the named sequence;
	/// without any only timed generators count and the first match is returned.
	/// </summary>
	public List<string> FindGenerator(string _name, bool any = false)
	{
		List<string> gens = new List<string>();
		MergeSequence sequence = FindSequence(_name);
		foreach (MergeSequence seq in this.sequence)
		{
			foreach (Tile t in seq.tiles)
			{
				// With any set, recharge is not required and every match is collected, so the same
				// sequence name can appear more than once.
				if (t.maxEnergy > 0 && (t.rechargeTimer > 0 || any))
				{
					foreach (Tile c in t.container)
					{
						MergeSequence s = FindSequenceFromTile(c.name);
						if (s != null)
						{
							if (s == sequence)
							{
								gens.Add(seq.name);
								if (!any) return gens;
							}
						}
					}
				}
			}
		}
		// An empty result becomes a single empty string so callers can read element 0 without
		// checking the count.
		if (gens.Count == 0)
		{
			gens.Add("");
		}
		return gens;
	}

	public Tile FindTile(string _name)
	{
		foreach (MergeSequence seq in sequence)
		{
			foreach (Tile t in seq.tiles)
			{
				if (t.name == _name)
				{
					return t;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Counts, up to and including the named tile, the tiles of its sequence that are orderable at
	/// the player's level and location; if b is not orderable in a, b, c then c has value 2.
	/// </summary>
	public int OrderValue(string _name)
	{
		int playerLvl = Backend.GetInt("Lvl", 0);
		int playerLocation = Backend.GetInt(instance.boardPrefix + "Location", 0);
		foreach (MergeSequence seq in sequence)
		{
			int ind = 0;
			foreach (Tile t in seq.tiles)
			{
				if (t.availableForOrder && t.minLvlForOrder <= playerLvl && t.minLocation <= playerLocation)
					ind++;
				if (t.name == _name)
				{
					return ind;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// One-based position of the tile in its sequence, or 0 for an unknown name.
	/// </summary>
	public int TileLvl(string _name)
	{
		foreach (MergeSequence seq in sequence)
		{
			int l = 0;
			foreach (Tile t in seq.tiles)
			{
				l++;
				if (t.name == _name)
				{
					return l;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Counts energy tiles in the sequence up to and including the named one.
	/// </summary>
	public int TileGeneratorLvl(string _name)
	{
		foreach (MergeSequence seq in sequence)
		{
			int l = 0;
			foreach (Tile t in seq.tiles)
			{
				if (t.energy)
				{
					l++;
				}
				if (t.name == _name)
				{
					return l;
				}
			}
		}
		return 0;
	}

	public string TileSequenceName(string _name)
	{
		foreach (MergeSequence seq in sequence)
		{
			foreach (Tile t in seq.tiles)
			{
				if (t.name == _name)
				{
					return seq.name;
				}
			}
		}
		return "";
	}

	/// <summary>
	/// The square of the one-based position: a level 3 tile is worth 9. EndDrag adds this to a
	/// special-energy tile's energy.
	/// </summary>
	public int TileValue(string _name)
	{
		foreach (MergeSequence seq in sequence)
		{
			int l = 1;
			foreach (Tile t in seq.tiles)
			{
				if (t.name == _name)
				{
					return l * l;
				}
				l++;
			}
		}
		return 0;
	}

	/// <summary>
	/// True only when the name is the last tile of its sequence; hint search skips such tiles since
	/// they cannot merge further.
	/// </summary>
	public bool TileMaxLvl(string _name)
	{
		foreach (MergeSequence seq in sequence)
		{
			int l = 0;
			foreach (Tile t in seq.tiles)
			{
				l++;
				if (t.name == _name && l == seq.tiles.Length)
				{
					return true;
				}
			}
		}
		return false;
	}


	// Also when play is tapped in the menu: the board and customers of the profile chosen there replace those on the cells.
	public void Load()
	{
		// Characters are reset through Awake before their customers are rebuilt below.
		foreach (SpriteCharacter c in characters)
			c.Awake();
		// Tiles and slots are detached before Destroy, which only takes effect at the end of the
		// frame, so lookups made during the rebuild no longer find them.
		foreach (Tile t in fieldTransform.GetComponentsInChildren<Tile>())
		{
			t.transform.SetParent(null);
			Destroy(t.gameObject);
		}
		foreach (CustomerSlot cs in customersArea.GetComponentsInChildren<CustomerSlot>())
		{
			cs.transform.SetParent(null);
			Destroy(cs.gameObject);
		}
		// With no saved board a default layout is built and saved customers are not restored.
		if (string.IsNullOrEmpty(Backend.GetString(boardPrefix + "Board", "")))
		{
			LoadDefault();
			return;
		}
		// Each entry is x,y,name,locked,energy,rechargeEnd; for example "3,4,bag_5,0,2," puts an
		// unlocked bag_5 with 2 energy and no recharge at (3, 4).
		foreach (string tileData in Backend.GetString(boardPrefix + "Board", "").Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries))
		{
			string[] data = tileData.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
			int x = 0;
			int y = 0;
			// Entries with fewer than three fields, bad coordinates or unknown tile names are
			// skipped, and so are names containing "xp" or "coin".
			if (data.Length >= 3 && int.TryParse(data[0], out x) && int.TryParse(data[1], out y) && FindTile(data[2]) != null && !data[2].Contains("xp") && !data[2].Contains("coin"))
			{
				bool locked = data.Length >= 4 ? data[3] == "1" : false;
				int currentEnergy = data.Length >= 5 ? int.Parse(data[4]) : 0;
				string rechargeEnd = data.Length >= 6 ? data[5] : "";
				Tile t = Spawn(FindTile(data[2]), field[y * fieldWidth + x].gameObject, locked);
				// A timed generator saved empty with no recharge end starts a recharge of
				// rechargeTimer minutes from the current server time.
				if (currentEnergy == 0 && t.maxEnergy > 0 && string.IsNullOrEmpty(rechargeEnd) && t.rechargeTimer > 0)
				{
					rechargeEnd = (Backend.currentTime.AddMinutes(t.rechargeTimer)).ToBinary().ToString();
				}
				t.rechargeEnd = rechargeEnd;
				t.currentEnergy = currentEnergy;
				t.UpdateSpecialEnergy();
				if (!string.IsNullOrEmpty(rechargeEnd))
				{
					t.StartRecharge();
				}
			}
		}

		// Customer entries are name,order1,order2; names not found fall back to a random
		// character, and collectable characters are not restored here.
		if (!string.IsNullOrEmpty(Backend.GetString(boardPrefix + "Customers", "")))
		{
			foreach (string customerData in Backend.GetString(boardPrefix + "Customers", "").Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				string[] data = customerData.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
				if (data.Length > 0)
				{
					SpriteCharacter c = FindCharacter(data[0]);
					if (c != null && !c.collectable)
					{
						CustomerSlot cs = Instantiate(customerSlot);
						cs.gameObject.SetActive(true);
						cs.transform.SetParent(customersArea);
						cs.transform.localScale = Vector3.one;
						cs.character = c;

						// A saved first order is restored whenever the character still has orders
						// left; with no saved order a new one is only made if the character
						// belongs on the current location.
						if (data.Length >= 2)
						{
							if (c.GetRemainingOrders() > 0)
								cs.Order(this, FindTile(data[1]));
							
						}
						else
						if (c.GetRemainingOrders() > 0 && AvailableOnCurrentLocation(c))
						{
							cs.Order(this);
						}

						// The optional second saved order is added the same way.
						if (data.Length >= 3)
						{
							if (c.GetRemainingOrders() > 0)
								cs.Order(this, FindTile(data[2]));
						}
					}
				}
			}
			SortCustomers();
		}
	}

	/// <summary>
	/// Reorders collectable customer slots among the customer strip children: finished ones go to
	/// the end, then finished legendary ones after them.
	/// </summary>
	public void SortCustomers()
    {
		List<CustomerSlot> cs = new List<CustomerSlot>();
		foreach(Transform r in customersArea)
		{
			CustomerSlot rs = r.GetComponent<CustomerSlot>();
			if (rs != null)
			{
				if (rs.character.collectable)
					cs.Add(rs);
			}
		}
		foreach (CustomerSlot tar in cs)
		{
			if (!tar.character.collectable)
				tar.transform.SetAsLastSibling();
		}
		// SetAsLastSibling in list order keeps the relative order of the moved slots.
		foreach (CustomerSlot tar in cs)
		{
			if (tar.character.GetRemainingOrders() <= 0)
				tar.transform.SetAsLastSibling();
		}
		foreach (CustomerSlot tar in cs)
		{
			if (!tar.character.collectable)
				tar.transform.SetAsLastSibling();
		}
		foreach (CustomerSlot tar in cs)
		{
			if (tar.character.legendary && tar.character.GetRemainingOrders() <= 0)
				tar.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Collects tiles outside bubbles whose recharge end is set, for scheduling recharge
	/// notifications.
	/// </summary>
	public List<Tile> GetAllGenerators()
    {
		List<Tile> gens = new List<Tile>();
		for (int y = 0; y < fieldHeight; y++)
		{
			for (int x = 0; x < fieldWidth; x++)
			{
				Tile t = field[y * fieldWidth + x].GetComponentInChildren<Tile>();
				if (t != null && t.bubble == null && !string.IsNullOrEmpty(t.rechargeEnd))
                {
					gens.Add(t);
				}
			}
		}
		return gens;
	}

	/// <summary>
	/// Writes every tile not in a bubble as x,y,name,locked,energy,rechargeEnd; bubble tiles are
	/// left out, so a bubble does not survive a reload.
	/// </summary>
	public void Save()
	{
		string data = "";
		for (int y = 0; y < fieldHeight; y++)
		{
			for (int x = 0; x < fieldWidth; x++)
			{
				Tile t = field[y * fieldWidth + x].GetComponentInChildren<Tile>();
				if (t != null && t.bubble == null)
				{
					data = data + x.ToString() + "," + y.ToString() + "," + t.name + "," + (t.locked ? 1 : 0).ToString() + "," + t.currentEnergy.ToString() + "," + t.rechargeEnd + ";";
				}
			}
		}
		Backend.SetString(boardPrefix + "Board", data);

		// Backend.Save flushes all keys, including those set earlier by callers.
		Backend.Save();
	}

	/// <summary>
	/// Called while dragging so each compatible cell can update its glow from the dragged tile's
	/// position.
	/// </summary>
	public void Dragging(FieldButton btn)
	{
		if (activeTile != null && fieldGlow != null)
		{
			foreach (FieldCell fieldCell in fieldGlow)
			{
				fieldCell.UpdateGlow(true, activeTile.transform.position);
			}
		}
	}

	/// <summary>
	/// Starts a drag: locked tiles and tiles with disableDrag cannot be picked up, and the
	/// selection is cleared either way.
	/// </summary>
	public void Drag(FieldButton btn)
	{
		selectedTile = null;
		activeTile = btn.GetComponentInChildren<Tile>();
		if (activeTile != null)
		{
			if (activeTile.disableDrag || activeTile.locked)
			{
				activeTile = null;
				return;
			}
			// The original local position and cell are kept so EndDrag can return the tile if the
			// drop does not merge or move it.
			parentPos = activeTile.transform.localPosition;
			parentCell = btn;
			// Reparenting to this object takes the tile out of its cell, so board scans during the
			// drag treat the cell as empty and the tile draws above the grid.
			activeTile.transform.SetParent(this.transform);
			if (cursor != null)
				cursor.transform.SetAsLastSibling();
			// Collects every other cell whose tile could merge with the dragged one, for glow and
			// snapping.
			fieldGlow = new List<FieldCell>();
			foreach (FieldCell f in field)
			{
				Tile t = f.GetComponentInChildren<Tile>();
				if (t != null)
				{
					if (SameType(t, activeTile))
					{
						if (t != activeTile)
						{
							fieldGlow.Add(f);
						}
					}
				}
			}
		}
		selection.SetActive(false);
	}

	/// <summary>
	/// Decides whether two tiles may merge; in EndDrag and the hint search the first argument is
	/// the tile on the target cell.
	/// </summary>
	public bool SameType(Tile t1, Tile t2)
	{
		// A tile inside a bubble never merges.
		if (t1.bubble != null || t2.bubble != null)
		{
			return false;
		}
		if (t1.name == t2.name)
		{
			// After the tutorial any two equal names merge; during steps 2, 4 and 5 only a target
			// in cell "23" (x 2, y 3) or "22" (x 1, y 3) counts, and other steps allow none.
			if (Backend.GetInt("Tutorial", 0) == -1)
			{
				return true;
			} else if (Backend.GetInt("Tutorial", 0) == 2) {
				return t1.transform.parent.name == "23";
			} else if (Backend.GetInt("Tutorial", 0) == 4)
			{
				return t1.transform.parent.name == "22";
			} else if (Backend.GetInt("Tutorial", 0) == 5)
			{
				return t1.transform.parent.name == "22";
			}
		}
		return false;
	}

	/// <summary>
	/// Opens the crate next to a cell, offset by dx and dy, after a merge there; a neighbour
	/// outside the board or a tile without disableDrag is left alone.
	/// </summary>
	private void BreakTile(UnityEngine.GameObject cell, int dx, int dy)
	{
		for (int y = 0; y < fieldHeight; y++)
		{
			for (int x = 0; x < fieldWidth; x++)
			{
				// The merged cell is located by a linear scan because cells do not store their
				// coordinates.
				if (field[y * fieldWidth + x].gameObject == cell)
				{
					int xx = x + dx;
					int yy = y + dy;
					if (xx >= 0 && xx < fieldWidth)
					{
						if (yy >= 0 && yy < fieldHeight)
						{
							Tile t = field[yy * fieldWidth + xx].GetComponentInChildren<Tile>();
							if (t != null && t.disableDrag)
							{
								if (t.container.Length > 0)
								{
									GameEvents.Event("cell", ((yy * fieldWidth + xx)).ToString());
								}
								List<Tile> ts = new List<Tile>();
								int playerLvl = Backend.GetInt(boardPrefix + "Lvl", 0);
								int playerLocation = Backend.GetInt(boardPrefix + "Location", 0);
								// Contents are filtered by the board's level and location; the
								// remote flag DisableGeneratorsFromBoxes also drops tiles of
								// generator sequences.
								foreach (Tile st in t.container)
								{
									if (st.minLvlForOrder <= playerLvl && st.minLocation <= playerLocation)
									{
										if (!Backend.RemoteGetBool("DisableGeneratorsFromBoxes", false) || !IsEnergyTile(st.name))
										{
											ts.Add(st);
										}
									}
								}
								// One random allowed tile replaces the crate, locked when
								// containerLocked is set; if nothing qualifies the crate just
								// disappears.
								if (ts.Count > 0) Spawn(ts[UnityEngine.Random.Range(0, ts.Count)], field[yy * fieldWidth + xx].gameObject, t.containerLocked);
								Destroy(t.gameObject);
							}
						}
					}
					return;
				}
			}
		}
	}

    /// <summary>
    /// A tile counts as energy-related when any tile of its sequence has maxEnergy above 0, so
    /// every level of a generator line qualifies.
    /// </summary>
    private bool IsEnergyTile(string tname)
    {
		MergeSequence sequence = FindSequenceFromTile(tname);
        if (sequence != null)
        {
			for (int i = 0; i < sequence.tiles.Length; i++)
			{
				if (sequence.tiles[i].maxEnergy > 0)
				{
					return true;
				}
			}
        }
        return false;
    }

    /// <summary>
    /// Ends a drag by trying, in order: storing in the inventory, merging, feeding special energy,
    /// swapping, moving to an empty cell, or returning to the original cell.
    /// </summary>
    public void EndDrag(FieldButton btn)
	{
		if (activeTile != null)
		{
			if (fieldGlow != null)
			{
				float dist = 0;
				FieldCell closestGlow = null;
				foreach (FieldCell fieldCell in fieldGlow)
				{
					// UpdateGlow returns a score for each compatible cell; the highest one above
					// 0.8 replaces the hovered cell as the target, so a drop close to a match
					// still merges.
					float d = fieldCell.UpdateGlow(false, activeTile.transform.position);
					if (d > dist)
					{
						dist = d;
						closestGlow = fieldCell;
					}
				}
				if (closestGlow != null)
				{
					if (dist > 0.8f)
					{
						currentCell = closestGlow.GetComponent<FieldButton>();
					}
				}
				fieldGlow = null;
			}
			// A drop over the storage button stores the tile unless it is in a bubble.
			bool cancel = CrossInventory() && activeTile.bubble == null;
			bool tapInfo = false;
			// Kept because activeTile may be replaced by the swapped target below while the info
			// panel should still show the dragged tile.
			Tile actTile = activeTile;
			if (!cancel)
			{
				if (currentCell != null)
				{
					Tile t = currentCell.GetComponentInChildren<Tile>();
					if (t != null)
					{
						if (!t.disableDrag)
						{
							if (SameType(t, activeTile))
							{
								foreach (MergeSequence seq in sequence)
								{
									for (int i = 0; i < seq.tiles.Length; i++)
									{
										if (seq.tiles[i].name == t.name)
										{
											// Only tiles below the last level merge; a max-level
											// pair falls through to the swap logic.
											if (i < seq.tiles.Length - 1)
											{
												// The four neighbours of the target cell open their
												// crates before the merged tile appears.
												BreakTile(currentCell.gameObject, -1, 0);
												BreakTile(currentCell.gameObject, 1, 0);
												BreakTile(currentCell.gameObject, 0, -1);
												BreakTile(currentCell.gameObject, 0, 1);

												parentCell = currentCell;
												t.gameObject.SetActive(false);
												Destroy(t.gameObject);
												Destroy(activeTile.gameObject);
												// The two source tiles are destroyed and the next
												// tile of the sequence is spawned in the target
												// cell.
												Tile merged = Spawn(seq.tiles[i + 1], currentCell.gameObject);

												bool isGen = false;
												MergeSequence mergedSeq = FindSequenceFromTile(merged.name);
												if (mergedSeq != null)
												{
													for (int ti = 0; ti < mergedSeq.tiles.Length; ti++)
													{
														if (mergedSeq.tiles[ti].maxEnergy > 0)
														{
															isGen = true;
														}
													}
												}

												// Analytics fire only the first time each generator
												// or item level is produced; a gen_lvl_ or item_lvl_
												// key marks it as done.
												if (isGen) {
													int ind = TileLvl(merged.name);
													if (Backend.GetInt("gen_lvl_" + mergedSeq.name + "_" + ind.ToString()) == 0)
													{
														GameEvents.Event("gen", mergedSeq.name, ind.ToString());
														Backend.SetInt("gen_lvl_" + mergedSeq.name + "_" + ind.ToString(), 1);
													}
												} else
												{
													int ind = TileLvl(merged.name);
													if (Backend.GetInt("item_lvl_" + mergedSeq.name + "_" + ind.ToString()) == 0)
													{
														GameEvents.Event("item", mergedSeq.name, ind.ToString(), FindGenerator(mergedSeq.name)[0]);
														Backend.SetInt("item_lvl_" + mergedSeq.name + "_" + ind.ToString(), 1);
													}
												}

												// Merges reaching level 3 first roll for a random
												// bonus tile; when that roll fails, a bubble copy
												// may appear instead if its cooldown has passed and
												// the player level is high enough.
												if (TileLvl(merged.name) >= 3)
												{
													if (onMergeRandomTile.Length > 0 && UnityEngine.Random.Range(0, 100) < onMergeRandomChance)
													{
														Spawn(merged.transform.position, onMergeRandomTile[UnityEngine.Random.Range(0, onMergeRandomTile.Length)]);
													}
													else 
													if (!isGen && TileLvl(merged.name) < 6 && bubbleAdDelay <= 0 && merged.maxEnergy == 0 && bubbleAd == null && string.IsNullOrEmpty(merged.script) && Backend.GetInt("Lvl", 0) >= Backend.BubbleAdLvl)
													{
														// A roll of BubbleAdCardChance or more gives a card
														// instead of a copy of the merged tile; with a
														// chance of 70, rolls 70 to 99 give the card.
														bubbleAd = Spawn(merged.transform.position, (UnityEngine.Random.Range(0, 100) >= Backend.BubbleAdCardChance && !this.disableCardFromBubble) ? FindTile("card") : merged);
														if (bubbleAd != null)
														{
															// Zero starts the bubble lifetime countdown; if no
															// free cell existed the cooldown restarts.
															bubbleAdDelay = 0f;
															UnityEngine.GameObject b = Instantiate(bubble);
															b.transform.SetParent(bubbleAd.transform);
															b.transform.localScale = Vector3.one;
															b.transform.localPosition = Vector3.zero;
															b.gameObject.SetActive(true);
															bubbleAd.bubble = b;
														}
                                                        else
                                                        {
															bubbleAdDelay = Backend.BubbleAd;
														}
													}
												}
												// Producing the last level of a sequence (i is
												// length minus 2) also spawns one random tile from
												// containerOnMergeMax.
												if (i == seq.tiles.Length - 2 && containerOnMergeMax.Length > 0)
												{
													Tile bt = containerOnMergeMax[UnityEngine.Random.Range(0, containerOnMergeMax.Length)];
													Spawn(merged.transform.position, bt);
												}
												Tap(currentCell.GetComponent<FieldButton>());
												Vibrate();
												// Pitch rises with level: a level 4 result plays at
												// 0.9 + 0.4 = 1.3.
												Sfx("merge", TileLvl(merged.name) * 0.1f + 0.9f);
												// Merges during tutorial steps 2, 4 and 5 close the
												// current hint and advance the step.
												if (Backend.GetInt("Tutorial", 0) == 2)
												{
													Tutorial.Close(true);
													Backend.SetInt("Tutorial", 3);
												}else
												if (Backend.GetInt("Tutorial", 0) == 4)
												{
													Tutorial.Close(true);
													Backend.SetInt("Tutorial", 5);
												}else
												if (Backend.GetInt("Tutorial", 0) == 5)
												{
													Tutorial.Close(true);
													Backend.SetInt("Tutorial", 6);
												}
												updateOrders = true;
												activeTile = null;
												parentCell = null;
												currentCell = null;
												return;
											}
										}
									}
								}
							}
							// The feeding, swapping and empty-cell moves below are only possible
							// after the tutorial; before it the tile returns to its cell.
							if (!t.locked)
							{
								if (Backend.GetInt("Tutorial", 0) == -1)
								{
									tapInfo = true;
									bool inside = true;
									if (t.specialEnergy != null && t.specialEnergy.Length > 0)
									{
										// Dropping a tile listed in the target's specialEnergy
										// adds its TileValue, the square of its level, to the
										// target's energy and consumes the dropped tile.
										foreach (Tile sp in t.specialEnergy)
										{
											if (sp.name == activeTile.name)
											{
												t.currentEnergy += TileValue(activeTile.name);
												activeTile.Hide();
												t.UpdateSpecialEnergy();
												inside = false;
												activeTile = null;
												parentCell = null;
												currentCell = null;
												Save();
												return;
											}
										}
									}
									// Swap: the dragged tile moves into the target cell, and
									// activeTile becomes the target so the common code below sends
									// it to the original cell.
									if (inside) {
										activeTile.transform.SetParent(t.transform.parent);
										Vector3 pos1 = activeTile.transform.position;
										activeTile.transform.localPosition = activeTile.offset;
										Vector3 pos2 = activeTile.transform.position;

										activeTile.Move(pos1, pos2, 0f, 2f);
										activeTile.transform.localScale = Vector3.one;
										activeTile = t;
									}
								}
							}
						}
					} else
                    {
						// Dropped on an empty cell, the original cell is replaced by that cell so
						// the tile stays where it was dropped.
						if (Backend.GetInt("Tutorial", 0) == -1)
						{
							parentCell = currentCell;
						}
					}
				}
			}

			bool changePosition = true;
			if (cancel)
			{
				changePosition = false;
				for (int y = 0; y < fieldHeight; y++)
				{
					for (int x = 0; x < fieldWidth; x++)
					{
						if (field[y * fieldWidth + x].gameObject == parentCell.gameObject)
						{
							// Storage entries are x,y,name,energy,rechargeEnd; capacity is 5 plus
							// ExtraStorage, so with 2 extra the sixth and seventh items still fit.
							string[] inv = Backend.GetString(boardPrefix + "Storage", "").Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
							int invSize = 5 + Backend.GetInt(boardPrefix + "ExtraStorage", 0);
							if (inv.Length < invSize)
							{
								Backend.SetString(boardPrefix + "Storage", Backend.GetString(boardPrefix + "Storage", "") + x.ToString() + "," + y.ToString() + "," + activeTile.name + "," + activeTile.currentEnergy.ToString() + "," + activeTile.rechargeEnd + ";");
								Destroy(activeTile.gameObject);
								activeTile = null;
								parentCell = null;
								currentCell = null;
								selection.SetActive(false);
								UpdateInfo();
								updateOrders = true;
								return;
							}
							else
							{
								// A full storage shows a message and the tile goes back to its
								// original cell.
								changePosition = true;
								Message("inventoryisfull");
								break;

							}
						}
					}
				}
			}
			if (changePosition)
			{
				activeTile.transform.SetParent(parentCell.transform);

				// World positions before and after reparenting let the tile animate from the drop
				// point to its cell.
				Vector3 pos1 = activeTile.transform.position;
				activeTile.transform.localPosition = activeTile.offset;
				Vector3 pos2 = activeTile.transform.position;

				Save();

				if (currentCell != null)
				{
					// Selecting the target cell refreshes the info panel; after a swap the panel
					// is switched back to the dragged tile.
					Tap(currentCell.GetComponent<FieldButton>());
					if (tapInfo)
					{
						selection.SetActive(true);
						UpdateInfo(actTile);
					}
				}
				else
				{
					UpdateInfo(activeTile);
				}
				activeTile.Move(pos1, pos2, 0f, 2f);
				activeTile.transform.localScale = Vector3.one;
			}
			activeTile = null;
			parentCell = null;
			currentCell = null;
			// The board changed, so the hint search runs again after its delay.
			UpdateHints();
			return;
		}
		selection.SetActive(false);
		UpdateInfo();
	}

	/// <summary>
	/// Opens a loot box for a tile; card and cardqueen open as cards, and cardqueen and chestqueen
	/// use the queen variant.
	/// </summary>
	public void OpenLootBox(Tile t)
	{
		LootBox lb = Instantiate(lootBox);
		lb.gameObject.SetActive(true);
		UpdateInfo();
		currentCell = null;
		selection.SetActive(false);
		lb.Open(this, t, t.tileName == "card" || t.tileName == "cardqueen", t.tileName == "cardqueen" || t.tileName == "chestqueen");
	}

	/// <summary>
	/// Spawns by name at (x, y) or, when that cell is taken, in a random free cell; returns null on
	/// a full board.
	/// </summary>
	public Tile Spawn(int x, int y, string tileName)
	{
		if (field[y * fieldWidth + x].GetComponentInChildren<Tile>() == null)
		{
			return Spawn(FindTile(tileName), field[y * fieldWidth + x].gameObject);
		}
		else
		{
			List<FieldCell> freeCells = new List<FieldCell>();
			foreach (FieldCell f in field)
			{
				if (f.GetComponentInChildren<Tile>() == null)
				{
					freeCells.Add(f);
				}
			}
			if (freeCells.Count > 0)
			{
				return Spawn(FindTile(tileName), freeCells[UnityEngine.Random.Range(0, freeCells.Count)].gameObject);
			}
			return null;
		}
	}

	/// <summary>
	/// Spawns a tile in the free cell nearest a world position, saves, and animates it flying in
	/// from that position; returns null when no cell qualifies.
	/// </summary>
	public Tile Spawn(Vector3 from, Tile tile, bool _locked = false, float _amplitude = 100, float _moveTimescale = 1f)
	{
		List<FieldCell> freeCells = new List<FieldCell>();
		foreach (FieldCell f in field)
		{
			if (f.GetComponentInChildren<Tile>() == null)
			{
				freeCells.Add(f);
			}
		}
		if (freeCells.Count > 0)
		{
			int distance = 100000;
			FieldCell closestCell = null;
			foreach (FieldCell f in freeCells)
			{
				// Cells whose name contains "lock" are passed over; distances are truncated to
				// whole units, so ties go to the first cell in row-major order.
				if (!f.name.Contains("lock"))
				{
					int dist = (int)(f.transform.position - from).magnitude;
					if (dist < distance)
					{
						distance = dist;
						closestCell = f;
					}
				}
			}
			// During tutorial steps 1 and 3 the target is always cell (3, 3), index 24.
			if (Backend.GetInt("Tutorial", 0) == 1 || Backend.GetInt("Tutorial", 0) == 3)
			{
				closestCell = field[3 * fieldWidth + 3];
			}
			if (closestCell != null)
			{
				Tile t = Spawn(tile, closestCell.gameObject, _locked);
				Save();
				t.Move(from, t.transform.position, _amplitude, _moveTimescale);
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// Hint hand state: handT is the delay before each run, handN how many runs remain, and the
	/// hand travels from handA to handB.
	/// </summary>
	private float handT = 0;
	private int handN = 0;
	private Vector3 handA;
	private Vector3 handB;
	public CanvasGroup hand;
	/// <summary>
	/// Seconds until the hint search runs again; UpdateHints sets it to 1 and UpdateHintsNow counts
	/// it down.
	/// </summary>
	private float hintUpdated = 1f;

	/// <summary>
	/// Schedules a new hint search a second later; with the default delay it also hides the hand
	/// and stops its runs.
	/// </summary>
	private void UpdateHints(float delay = 1)
	{
		hintUpdated = 1f;
		if (hand != null && delay == 1)
        {
			handT = 0;
			handN = 0;
			hand.gameObject.SetActive(false);
			hand.alpha = 0;
		}
    }

	/// <summary>
	/// Last seen NoAds value, so the board layout in Update is only recomputed when it changes.
	/// </summary>
	private int prevAds = -1;
	private int prevLocation = -1;
	/// <summary>
	/// Runs every frame: pulses the current hint pair, animates the hand and, once hintUpdated
	/// expires, searches again for the closest mergeable pair.
	/// </summary>
	private void UpdateHintsNow()
	{
		if (hintTiles != null)
		{
			hintTile += Time.deltaTime;
			// The pair pulses every 4 seconds after the tutorial and every second during it.
			if (hintTile >= (Backend.GetInt("Tutorial", 0) == -1 ? 4 : 1))
			{
				hintTiles.a.Hint();
				hintTiles.b.Hint();
				hintTile = 0;
			}
		}

		if (hand != null)
		{
			// Any click, an unfinished tutorial or an open tutorial window stops the hand.
			if (Input.GetMouseButtonDown(0) || Backend.GetInt("Tutorial", 0) != -1 || Tutorial.instance.gameObject.activeSelf)
			{
				if (hand.gameObject.activeSelf)
                {
					handN = 0;
					UpdateHints();
				}
			}
			if (handN > 0)
			{
				// After the wait, the hand appears at handA fully transparent, then fades in at 2
				// per second.
				if (handT > 0)
				{
					handT -= Time.deltaTime;
					if (handT <= 0)
					{
                        if (CanShowHelpHand())
                        {
							hand.gameObject.SetActive(true);
						}
						hand.alpha = 0f;
						hand.transform.position = handA;
					}
				}
				else
				{
					if (hand.alpha >= 1)
					{
						// Once fully visible it moves at the length of A to B per second, so each
						// trip takes about one second.
						hand.transform.position = Vector3.MoveTowards(hand.transform.position, handB, (handB - handA).magnitude * Time.deltaTime);
					}
					// Within one unit of handB it fades out; at zero it jumps back to handA and
					// one run is used up.
					if ((hand.transform.position - handB).magnitude < 1)
                    {
						hand.alpha -= Time.deltaTime * 2;
						if (hand.alpha <= 0)
						{
							hand.transform.position = handA;
							handN--;
							if (handN <= 0)
							{
								hand.gameObject.SetActive(false);
							}
						}
					} else
                    {
						hand.alpha += Time.deltaTime * 2f;
					}
				}
			}
			else
			{
				if (hand.gameObject.activeSelf)
				{
					hand.gameObject.SetActive(false);
				}
			}
		}

		// The search below runs once per expiry of hintUpdated, not every frame.
		if (hintUpdated <= 0)
		{
			return;
		}
		hintUpdated -= Time.deltaTime;
		if (hintUpdated > 0)
		{
			return;
		}
		hintUpdated = 0;

		// Every ordered pair of different movable tiles that can merge is collected; locked and
		// max-level tiles cannot be the first of a pair.
		List<TilePair> possibleMerges = new List<TilePair>();
		foreach (FieldCell fieldCell in field)
		{
			Tile t = fieldCell.GetComponentInChildren<Tile>();
			if (t != null && !t.disableDrag && !t.locked && !TileMaxLvl(t.name))
			{
				foreach (FieldCell fieldCell2 in field)
				{
					if (fieldCell2 != fieldCell)
					{
						Tile t2 = fieldCell2.GetComponentInChildren<Tile>();
						if (t2 != null)
						{
							if (SameType(t2, t))
							{
								if (!t2.disableDrag)
								{
									TilePair tp = new TilePair();
									tp.a = t2;
									tp.b = t;
									possibleMerges.Add(tp);
								}
							}
						}
					}
				}
			}
		}

		hintTile = 0;
		hintTiles = null;
		if (possibleMerges.Count > 0)
		{
			TilePair cp = null;
			float distance = 100000;
			foreach (TilePair tp in possibleMerges)
			{
				// The pair with the shortest distance between its tiles becomes the hint.
				if ((tp.a.transform.position - tp.b.transform.position).magnitude < distance)
				{
					distance = (tp.a.transform.position - tp.b.transform.position).magnitude;
					cp = tp;
				}
			}
			hintTiles = cp;
		}

		if (hintTiles != null)
		{
			if (hand != null)
			{
				hand.alpha = 0f;
				handT = 3;
				// The hand only runs its three loops while CanShowHelpHand holds.
				handN = CanShowHelpHand() ? 3 : 0;
				// The hand always starts at an unlocked tile, so a locked partner is the end
				// point.
				if (!hintTiles.a.locked)
				{
					handA = hintTiles.a.transform.position;
					handB = hintTiles.b.transform.position;
				} else
                {
					handA = hintTiles.b.transform.position;
					handB = hintTiles.a.transform.position;
				}
				hand.transform.localScale = Vector3.one;
			}
		}

        // With no merge available the hand points at the first generator on the board instead; 4
        // minus Lvl runs are set, so level 1 gets 3 and level 4 or more gets none.
        if (hand != null && hintTiles == null)
        {
            foreach (FieldCell fieldCell in field)
            {
                Tile t = fieldCell.GetComponentInChildren<Tile>();
                if (t != null)
                {
                    if (t.maxEnergy > 0)
                    {
                        hand.alpha = 0f;
                        handT = 3;
                        handN = 4 - Backend.GetInt("Lvl", 0);
                        Vector3 halfWidthHeight = Tutorial.GetRectTransformBounds(t.GetComponent<RectTransform>()).extents;
                        handB = t.transform.position;
                        // The start point is offset right and down by the tile's half width on
                        // both axes.
                        handA = handB + Vector3.right * halfWidthHeight.x + Vector3.down * halfWidthHeight.x;
                        return;
                    }
                }
            }
        }
    }

	/// <summary>
	/// Opens the coins window after a delay in seconds, through a coroutine on this object.
	/// </summary>
	public void ShowCoinsWindow(float delay = 1)
	{
		StartCoroutine(waitThenCallback(delay, delegate ()
		{
			coinsWindow.Show(this);
		}));
	}

	/// <summary>
	/// Opens the item window for the first sequence containing the named tile; unknown names do
	/// nothing.
	/// </summary>
	public void ShowInfo(string itemName)
	{
		foreach (MergeSequence seq in sequence)
		{
			foreach (Tile t in seq.tiles)
			{
				if (t.name == itemName)
				{
					itemInfo.Show(this, seq, itemName);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Requests an order check; Update runs it once on its next frame, however many requests came
	/// in.
	/// </summary>
	public void CheckOrders()
    {
		updateOrders = true;
	}

	/// <summary>
	/// Refreshes hints and checkmarks, then for each customer slot clears its matched items, offers
	/// every board tile to it and lets it check completion, then saves.
	/// </summary>
	private void UpdateOrders()
	{
		UpdateHints();
		UpdateBoardCheckmarks();
		foreach (Transform t in customersArea)
		{
			CustomerSlot cs = t.GetComponent<CustomerSlot>();
			if (cs != null)
			{
				cs.ClearOrders();
				foreach (FieldCell g in field)
				{
					Tile a = g.GetComponentInChildren<Tile>();
					if (a != null)
					{
						if (cs.CanServe(a))
						{
							cs.Serve(a);
						}
					}
				}
				cs.CheckOrderComplete(this);
			}
		}
		Save();
	}

    public void RvFinish()
    {
		ResetAdTimer();
    }

    /// <summary>
    /// Sets the earliest time of the next ad from the days since GameStart: less than 2 days uses
    /// AdDelayDay1, 2 to 3 days AdDelayDay2, 3 or more AdDelayDay3.
    /// </summary>
    public void ResetAdTimer()
    {
		int delay = Backend.AdDelayDay1;
        // Parsing assumes GameStart holds a DateTime in ToBinary form.
        System.DateTime date = System.DateTime.FromBinary(long.Parse(Backend.GetString("GameStart", "")));
        System.TimeSpan time = Backend.currentTime - date;
		if (time.TotalDays >= 3)
        {
			delay = Backend.AdDelayDay3;
		} else
        {
			if (time.TotalDays >= 2)
			{
				delay = Backend.AdDelayDay2;
			}
		}
		Backend.SetString("NextAd", Backend.currentTime.AddSeconds(delay).ToBinary().ToString());
	}

    /// <summary>
    /// Counts interstitial completions and, for players with ads, shows the no-ads offer on
    /// completions 1, 4, 7 and so on, or 1, 6, 11 after SKFinish.
    /// </summary>
    public void ItFinish()
    {
		int finishCount = Backend.GetInt("it_finish", 0);
		finishCount++;
		Backend.SetInt("it_finish", finishCount);
		Backend.SetInt("SKReady", 1);
		Backend.SetInt("NAReady", 1);
		if (Backend.GetInt("NoAds", 0) == 0)
		{
			int showCount = 3;
			if (Backend.GetInt("SKFinish", 0) == 1) showCount = 5;
			if (finishCount % showCount == 1)
			{
				noAds.Show("itfinish");
			}
			ResetAdTimer();
		}
	}

	/// <summary>
	/// Counts bubbleAdDelay down every frame in both its cooldown and bubble phases.
	/// </summary>
	public void UpdateAds()
	{
		if (bubbleAdDelay > 0)
		{
			bubbleAdDelay -= Time.deltaTime;
		}
		else
		{
			bubbleAdDelay -= Time.deltaTime;
		}
		if (bubbleAd != null)
		{
			// After 60 seconds in a bubble the tile is removed; the info panel is cleared first if
			// it showed that tile, and the cooldown restarts.
			if (bubbleAdDelay <= -60)
			{
				if (infoTile == bubbleAd)
				{
					UpdateInfo();
					currentCell = null;
					selection.SetActive(false);
				}
				updateOrders = true;
				bubbleAd.transform.SetParent(this.transform);
				bubbleAd.Hide();
				bubbleAd = null;
				bubbleAdDelay = Backend.BubbleAd;
			}
		}
	}

	public bool CanShowAd()
    {
		return false;
    }

	/// <summary>
	/// Takes the ordered items off the board and animates them to the customer slot; only the first
	/// item's arrival pays the reward and removes the slot.
	/// </summary>
	public void CompleteOrder(CustomerSlot slot)
	{
		Wow();
		// Completing an order at tutorial step 6 ends that step and reveals the main interface.
		if (Backend.GetInt("Tutorial", 0) == 6)
		{
			Tutorial.Close(false);
			Backend.SetInt("Tutorial", 7);
			shop.gameObject.SetActive(true);
			topUI.gameObject.SetActive(true);
			map.gameObject.SetActive(true);
			inventory.gameObject.SetActive(true);
			storage.gameObject.SetActive(true);
			infoWindow.SetActive(true);
			UpdateInventory();
		}
		for (int i = 0; i < slot.orders.Count; i++)
		{
			List<Tile> ts = new List<Tile>();
			foreach (FieldCell fieldCell in field)
			{
				// Tiles in bubbles are excluded, and a chosen tile is detached from its cell, so a
				// second order for the same item takes a different tile.
				Tile t = fieldCell.GetComponentInChildren<Tile>();
				if (t != null)
				{
					if (t.name == slot.orders[i].name && t.bubble == null)
					{
						ts.Add(t);
					}
				}
			}
			if (ts.Count > 0)
			{
				Tile t = ts[UnityEngine.Random.Range(0, ts.Count)];
				t.transform.SetParent(this.transform);
				t.enabled = false;
				int id = i;
				UnityEngine.GameObject tg = t.gameObject;
				selection.SetActive(false);
				UpdateInfo();
				Vibrate();
				Sfx("order");
				t.gameObject.AddComponent<TileMove>().Move(slot.slots[id].transform.position, delegate ()
				{
					Destroy(tg);
					// Only the animation for order 0 continues the chain, so the reward is paid
					// once per slot.
					if (id == 0)
					{
						Vibrate();
						UnityEngine.GameObject slotXpIcon = null;
						// Star customers send an experience icon to the coins counter; on arrival
						// one point is added to the board's Coins and, unless the game is
						// complete, the task list opens.
						if (slot.xpIcon != null && slot.character.currency == "star")
						{
							slotXpIcon = Instantiate(slot.xpIcon);
							slotXpIcon.transform.SetParent(this.transform);
							slotXpIcon.transform.localScale = slot.xpIcon.transform.localScale;
							slotXpIcon.transform.position = slot.portrait.transform.position;
							slotXpIcon.SetActive(true);

							slotXpIcon.AddComponent<TileMove>().Move(coins.transform.position, delegate ()
							{
								Destroy(slotXpIcon);

								int exp = 1;
								Backend.SetInt(instance.boardPrefix + "Coins", Backend.GetInt(instance.boardPrefix + "Coins", 0) + exp);
								if (Backend.GetInt("GameComplete", 0) != 1)
								{
									Tasks.instance.Show(delegate ()
									{
										ApplyStar();
									});
								}
							}, 2f, 0.5f);
							slot.portrait.gameObject.SetActive(false);
							slotXpIcon.GetComponent<TileMove>().minScale = slot.xpIcon.transform.localScale.x * 2;
						}
						UnityEngine.GameObject slotCoinIcon = Instantiate(slot.coinIcon);
						slot.coinSlot.SetActive(false);
						slotCoinIcon.transform.SetParent(slot.coinIcon.transform.parent);
						slotCoinIcon.transform.localScale = slot.coinIcon.transform.localScale;
						slotCoinIcon.transform.localPosition = slot.coinIcon.transform.localPosition;
						slotCoinIcon.transform.SetParent(this.transform);
						// Coin customers show the coin effect; other currencies hide the coin
						// image while it travels.
						if (slot.character.currency == "coin")
						{
							slotCoinIcon.transform.Find("fx").gameObject.SetActive(true);
						} else
						{
							slotCoinIcon.GetComponent<Image>().enabled = false;
						}

						// Ad and review checks use the global OrderId counter, while completed
						// orders below increment the board's OrderId.
						if (Backend.GetInt("OrderId", 0) >= Backend.AdOrder && CanShowAd())
						{
							AdManager.ShowAd("video", null);
						} else
							if (Backend.GetInt("OrderId", 0) >= Backend.ReviewOrder)
							{
								if (Backend.GetInt("Review", 0) == 0)
								{
									Backend.SetInt("Review", 1);
								}
							}
						slotCoinIcon.AddComponent<TileMove>().Move(crystals.transform.position, delegate ()
						{
							if (slot.character.currency == "coin")
							{
								// Coin rewards go to the board's Gems on arrival at the crystals
								// counter.
								Backend.SetInt(boardPrefix + "Gems", Backend.GetInt(boardPrefix + "Gems", 0) + slot.GetReward());
							}
							slot.coinIcon.GetComponent<Image>().enabled = false;

							// The slot plays its completion and then is destroyed; UpdateCustomers
							// fills the free place and an order check follows.
							slot.CompleteOrder(delegate ()
							{
								int orderId = Backend.GetInt(boardPrefix + "OrderId");
								orderId++;
								Backend.SetInt(boardPrefix + "OrderId", orderId);
								string completeOrders = slot.orders[0].name;
								if (slot.orders.Count > 1)
									completeOrders = completeOrders + "," + slot.orders[1].name;
								GameEvents.Event("quest", Backend.GetInt(boardPrefix + "OrderId", 0).ToString() + ";done;" + slot.character.name + ";" + slot.character.GetLvl().ToString() + ";" + completeOrders + ";" + slot.GetReward());
								Destroy(slotCoinIcon.gameObject);
								slot.transform.SetParent(null);
								slot.gameObject.SetActive(false);
								Destroy(slot.gameObject);
								UpdateCustomers();
								UpdateInfo();
								updateOrders = true;
							});
						}, 1.5f, 2f);
					}
				}, 0.1f, 2f);

			}
		}
	}

	public void NextOrder()
	{
		UpdateCustomers();
		updateOrders = true;
	}

	/// <summary>
	/// Calls Init on every template and every board tile.
	/// </summary>
	public void ReinitTilesOnBoard()
    {
		foreach (MergeSequence seq in this.sequence)
		{
			foreach (Tile t in seq.tiles)
			{
				t.Init(this);
			}
		}
		foreach (FieldCell fieldCell in field)
		{
			Tile t = fieldCell.GetComponentInChildren<Tile>();
			if (t != null)
			{
				t.Init(this);
			}
		}
	}

	/// <summary>
	/// Removes every tile with that name not in a bubble, then refills customers, requests an order
	/// check and clears the info panel.
	/// </summary>
	public void RemoveTileFromBoard(string name)
	{
		foreach (FieldCell fieldCell in field)
		{
			Tile t = fieldCell.GetComponentInChildren<Tile>();
			if (t != null)
			{
				if (t.bubble == null && t.name == name)
				{
					t.gameObject.transform.SetParent(null);
					Destroy(t.gameObject);
				}
			}
		}
		UpdateCustomers();
		updateOrders = true;
		UpdateInfo();
	}

	public bool HasTileOnBoard(string name)
	{
		foreach (FieldCell fieldCell in field)
		{
			Tile t = fieldCell.GetComponentInChildren<Tile>();
			if (t != null)
			{
				if (t.bubble == null && t.name == name)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void SetUpdateOrders()
	{
		updateOrders = true;
	}

	/// <summary>
	/// Rebuilds the checkmarks: a tile gets one when a delivery rush order needs it or, failing
	/// that, when any customer slot can take it.
	/// </summary>
	public void UpdateBoardCheckmarks()
	{
		foreach (FieldCell fieldCell in field)
		{
			Tile t = fieldCell.GetComponentInChildren<Tile>();
			if (t != null)
			{
				if (t.checkmark != null)
				{
					// Old marks are destroyed first so a tile never carries two.
					Destroy(t.checkmark);
					t.checkmark = null;
				}
				if (t.bubble == null)
				{
					if (deliveryRushInfo != null && deliveryRushInfo.HasTileInOrder(t.name))
					{
						UnityEngine.GameObject mark = Instantiate(checkmark);
						mark.transform.SetParent(t.transform);
						mark.transform.localScale = Vector3.one;
						mark.transform.localPosition = Vector3.zero;
						mark.gameObject.SetActive(true);
						t.checkmark = mark;
					}
				}
				if (t.checkmark == null)
				{
					foreach (Transform t1 in customersArea)
					{
						CustomerSlot cs = t1.GetComponent<CustomerSlot>();
						if (cs != null)
						{
							if (cs.CanServe(t))
							{
								UnityEngine.GameObject mark = Instantiate(checkmark);
								mark.transform.SetParent(t.transform);
								mark.transform.localScale = Vector3.one;
								mark.transform.localPosition = Vector3.zero;
								mark.gameObject.SetActive(true);
								t.checkmark = mark;
								break;
							}
						}
					}
				}
			}
		}

		if (deliveryRushInfo != null)
        {
			deliveryRushInfo.UpdateStatus(this);
        }
	}

	/// <summary>
	/// Creates a tile from a template in a cell, with its overlays: lock, energy, special energy
	/// and recharge timer.
	/// </summary>
	public Tile Spawn(Tile tile, UnityEngine.GameObject cell, bool _locked = false)
	{
		Tile t = Instantiate(tile);
		// Instantiate appends "(Clone)" to the name; restoring it keeps name lookups and saves
		// working.
		t.name = tile.name;
		t.Init(this);
		t.gameObject.SetActive(true);
		t.transform.SetParent(cell.transform);
		t.transform.localScale = Vector3.one;
		t.transform.localPosition = tile.offset;
		t.locked = _locked;
		// Marks the tile as found for any other screen reading this flag.
		Backend.SetInt("Found" + tile.name, 1);
		UpdateHints();

		if (t.locked)
		{
			UnityEngine.GameObject l = Instantiate(locked);
			l.transform.SetParent(t.transform);
			l.transform.localScale = Vector3.one;
			l.transform.localPosition = Vector3.zero;
			l.gameObject.SetActive(true);
			t.bag = l;
		}

		if (t.energy)
		{
			// Energy tiles without special energy get the plain energy icon, those with it get the
			// special icon; the timer icon is added but left inactive.
			if (t.specialEnergy == null || t.specialEnergy.Length == 0)
			{
				UnityEngine.GameObject e = Instantiate(energyIcon);
				e.transform.SetParent(t.transform);
				e.transform.localScale = Vector3.one;
				e.transform.localPosition = Vector3.zero;
				e.gameObject.SetActive(true);
				t._energy = e;
			}
		}

		if (t.energy && t.specialEnergy != null && t.specialEnergy.Length > 0 && specialEnergyIcon != null)
		{
			UnityEngine.GameObject e = Instantiate(specialEnergyIcon);
			e.transform.SetParent(t.transform);
			e.transform.localScale = Vector3.one;
			e.transform.localPosition = Vector3.zero;
			e.gameObject.SetActive(true);
			t._specialEnergy = e;
			t.UpdateSpecialEnergy();
		}

		if (t.rechargeTimer > 0)
		{
			UnityEngine.GameObject e = Instantiate(timerIcon);
			e.transform.SetParent(t.transform);
			e.transform.localScale = Vector3.one;
			e.transform.localPosition = Vector3.zero;
			t.timerIcon = e;
		}

		return t;
	}

	/// <summary>
	/// Linear search by sequence name; null when none matches.
	/// </summary>
	public MergeSequence FindSequence(string name)
	{
		foreach (MergeSequence ms in sequence)
		{
			if (ms.name == name)
			{
				return ms;
			}
		}
		return null;
	}

    /// <summary>
    /// Returns the first sequence containing a tile of that name, or null.
    /// </summary>
    public MergeSequence FindSequenceFromTile(string name)
    {
        foreach (MergeSequence ms in sequence)
        {
            foreach (Tile t in ms.tiles)
            {
                if (t.name == name) return ms;
            }
        }
        return null;
    }

    private void OnDestroy()
	{
	}

	public UnityEngine.GameObject menu;

	/// <summary>
	/// Keeps one GameField across scenes: a second instance destroys its own object once one is
	/// registered.
	/// </summary>
	private void Awake()
	{
		if ((instance != this.gameObject) && (instance != null))
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		// Location objects start hidden.
		foreach (Location location in locations)
		{
			location.gameObject.SetActive(false);
		}
		boardIsFull.SetActive(false);
		field = new List<FieldCell>();
		int cell = 0;
		for (int y = 0; y < fieldHeight; y++)
		{
			for (int x = 0; x < fieldWidth; x++)
			{
				// Cells are named by index, and SameType and the tutorial code depend on those
				// names.
				FieldCell fieldCell = Instantiate(cell % 2 == 0 ? fieldCell1 : fieldCell2);
				fieldCell.name = cell.ToString();
				fieldCell.transform.SetParent(fieldTransform);
				fieldCell.transform.localScale = Vector3.one;
				field.Add(fieldCell);
				cell++;
			}
		}
		// The templates are hidden so only the created cells stay on screen.
		fieldCell1.gameObject.SetActive(false);
		fieldCell2.gameObject.SetActive(false);
	}

	private void InitBackground()
	{
		string s = SceneManager.GetActiveScene().name;
		foreach (UnityEngine.GameObject go in backgrounds)
		{
			go.SetActive(go.name.Contains(s));
		}
	}

	public AudioFader[] music;
	public AudioSource[] sfxList;

	public static GameField instance;
	
	/// <summary>
	/// Safe to call before a GameField exists; it then does nothing.
	/// </summary>
	public static void UpdateMusic(string location)
	{
        if (instance == null) return;

		instance._UpdateMusic(location);
	}

	/// <summary>
	/// Plays the track named for the location and stops all others; an empty name leaves the
	/// current music playing.
	/// </summary>
	public void _UpdateMusic(string location)
	{
		string musicName = ScriptParser.instance.GetLocationMusic(location);
		if (string.IsNullOrEmpty(musicName)) return;
		foreach (AudioFader audioSource in music)
		{
			if (audioSource.name == musicName)
			{
				audioSource.Play();
			}
			else
			{
				audioSource.Stop();
			}
		}
	}

	/// <summary>
	/// Finishes the tutorial and loads the world map when the game is complete, otherwise the scene
	/// stored in ActiveScene.
	/// </summary>
	public static void EndGame()
	{
		Backend.SetInt("Tutorial", -1);
		if (Backend.GetInt("GameComplete", 0) == 1)
		{
			Backend.instance.LoadScene("homap", 90);
		}
		else
		{
			Backend.instance.LoadScene(Backend.GetString("ActiveScene", ""), 90);
		}
	}

    /// <summary>
    /// Stores the current scene so EndGame can return to it, then loads the hidden object scene.
    /// </summary>
    public void PlayHO(string s)
    {
		string sceneName = SceneManager.GetActiveScene().name;
		Backend.SetString("ActiveScene", sceneName);
		Backend.instance.LoadScene(s, 90);
	}

	/// <summary>
	/// Starts the current mission's mini-game; its first cost entry is "type:argument", and only
	/// types ho and solitaire start anything.
	/// </summary>
	public void Play()
    {
		string sceneName = SceneManager.GetActiveScene().name;
		Backend.SetString("ActiveScene", sceneName);
		if (ScriptParser.instance.GetCurrentMissionActionCost() == null) return;
		string[] gamedata = ScriptParser.instance.GetCurrentMissionActionCost()[0].Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);
		switch (gamedata[0])
		{
			case "ho":
				PlayHO(gamedata[1]);
				break;
            case "solitaire":
                Solitaire.Play(gamedata[1]);
				break;
		}
	}

	public static void DeleteBoardKeys(string prefix)
	{
		Backend.DeleteKeys(prefix);
	}

	/// <summary>
	/// When the app is paused, local notifications are scheduled; with the remote TestPush flag a
	/// short-delay test set is sent first.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (Backend.RemoteGetBool("TestPush", false))
			{
				UnityEngine.Debug.Log("------- Test notifications ");
				ScriptParser.instance.SendNotifications(true);
				SendNotifications(true);
				UnityEngine.Debug.Log("-----------------------");
			}

			ScriptParser.instance.SendNotifications();
			SendNotifications();
		}
	}

	/// <summary>
	/// Schedules notifications only after they are enabled and server time is known.
	/// </summary>
	public void SendNotifications(bool test = false)
	{
		if (Backend.GetInt("NotificationsInit", 0) == 0)
		{	return;
		}
		if (!Backend.timeRecieved)
		{
			return;
		}

		if (Backend.GetInt("Energy", 0) < 100)
		{
			// Energy refills one point per 120 seconds, so at 70 energy the notice comes 30 x 120
			// = 3600 seconds later; the test uses 31 seconds.
			int time = (120 * (100 - Backend.GetInt("Energy", 0)));
			System.DateTime now = System.DateTime.Now;
            Backend.SendNotification(now.AddSeconds(test ? 31 : time), LocalizedString.Localize("notification_energy_header", false), LocalizedString.Localize("notification_energy", false), "");
		}

		List<Tile> generators = GetAllGenerators();
		// Each generator still recharging gets a notice at its recharge end, or after 10 seconds
		// in test mode.
		foreach (Tile generator in generators)
		{
			System.DateTime rechargeEnd = System.DateTime.FromBinary(long.Parse(generator.rechargeEnd));
			if (System.DateTime.Compare(Backend.currentTime, rechargeEnd) < 0)
			{
				System.TimeSpan time = rechargeEnd - Backend.currentTime;
				System.DateTime now = System.DateTime.Now;
				Backend.SendNotification(now.AddSeconds(test ? 10 : time.TotalSeconds), LocalizedString.Localize("notification_recharge_header", false), LocalizedString.Localize("notification_recharge", false), "");
			}
		}
	}

	/// <summary>
	/// Wires all HUD buttons once, hides templates and overlays, loads the board, applies remote
	/// merge settings and starts in map mode.
	/// </summary>
	void Start()
	{
		if (tutorialCustomer != null)
			tutorialCustomer.gameObject.SetActive(false);
		Vibration.Init();
		// First launch starts with full energy, 100.
		if (!Backend.HasKey("Energy"))
		{
			Backend.SetInt("Energy", 100);
		}

		starterKits.gameObject.SetActive(false);
		starterKits.onClick.AddListener(delegate ()
		{
			starterKit.Show(this, "main_screen");
		});

		bundleOnSales.gameObject.SetActive(false);
		bundleOnSales.onClick.AddListener(delegate ()
		{
			if (bundleOnSale != null)
			{
				bundleOnSale.Show("main_screen");
			}
			else if (eventBundleOnSale != null)
			{
				eventBundleOnSale.Show("main_screen");
			}
		});

		removeAds.gameObject.SetActive(false);
		removeAds.onClick.AddListener(delegate ()
		{
			noAds.Show("main_screen");
		});

		if (collectables != null)
        {
			collectables.gameObject.SetActive(false);
			collectables.onClick.AddListener(delegate ()
			{
				Sfx("btn", 1);
				charactersInfo.Show(this);
			});
		}

		infinity.SetActive(false);
		menu.SetActive(false);
		// startInCafeMode stays true during startup and is cleared at the end of Start.
		startInCafeMode = true;
		settings.onClick.AddListener(delegate ()
		{
			// Each HUD button ignores clicks while a tutorial window is open.
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1);
			options.Show("");
		});
		addEnergy.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1);
			energyWindow.Show(this);
		});
		addCrystals.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1);
			Bank.Show(1);
		});
		addCoins.onClick.AddListener(delegate ()
		{

			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1);
			// Boards without a config open the task list when coins are available, otherwise a
			// how-to-play message; boards with a config open the fair window.
			if (string.IsNullOrEmpty(boardConfig))
			{
				if (Backend.GetInt(boardPrefix + "Coins", 0) > 0)
				{
					Tasks.instance.Show(delegate ()
					{
						ApplyStar();
					});
				}
				else
				{
					messageBox.Show("howtoplay", "howtoplay3", delegate ()
					{
					});
				}
			} else
			{
				if (!string.IsNullOrEmpty(boardConfig) && TheFair.instance != null)
				{
					TheFair.instance.Show(this);
				}
			}
		});
		addLvl.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1);
			if (string.IsNullOrEmpty(boardConfig))
			{
				levelWindow.Show(this, false);
			}
			else
			{
				if (!string.IsNullOrEmpty(boardConfig) && TheFair.instance != null)
				{
					TheFair.instance.Show(this);
				}
			}
		});

		energyTimeFrame.SetActive(false);
		storage.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1f);
			storageWindow.Show(this);
		});
		shop.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Backend.SetInt("ShopNotification", 0);
			Sfx("btn", 1f);
			Bank.Show(0);
		});
		play.gameObject.SetActive(false);
		renovation.gameObject.SetActive(false);
		cafes.gameObject.SetActive(false);
		renovationBack.gameObject.SetActive(false);
		cafes.onClick.AddListener(delegate ()
		{
			Sfx("btn", 1f);
			if (ScriptParser.instance.ChaptersFinished())
            {
				messageBox.Show("chapter_complete_header", "chapter_complete_text", delegate ()
				{
				});
			} else
            {
				Tasks.instance.Show(delegate ()
				{
					ApplyStar();
				});
			}
		});
		renovation.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("btn", 1f);
			Sfx("window", 1f);
			Tasks.instance.Show(delegate ()
			{
				ApplyStar();
			});
		});
		// Leaving renovation brings the map mode buttons back and rechecks which offer buttons may
		// show.
		renovationBack.onClick.AddListener(delegate ()
		{
			Sfx("btn", 1f);
			Sfx("window", 1f);
			renovationBack.gameObject.SetActive(false);
			cafes.gameObject.SetActive(true);
			if (collectables != null)
				collectables.gameObject.SetActive(true);
			renovation.gameObject.SetActive(true);
			starterKits.gameObject.SetActive(starterKit.CanShow());
			removeAds.gameObject.SetActive(noAds.CanShow());
			if (bundleOnSale != null)
			{
				bundleOnSales.gameObject.SetActive(bundleOnSale.CanShow());
			}
			if (eventBundleOnSale != null)
			{
				bundleOnSales.gameObject.SetActive(eventBundleOnSale.CanShow());
			}
			play.gameObject.SetActive(true);
			if (Backend.ShowAdWhenEndRenovation && CanShowAd())
			{
				AdManager.ShowAd("video", null);
			}
		});
		// Switches to map mode, which Start also triggers: hides board controls, shows renovation,
		// play and offer buttons, and opens renovation at once when the map notification was set.
		map.onClick.AddListener(delegate ()
		{
			if (Tutorial.instance.gameObject.activeSelf)
				return;
			Sfx("window", 1f);
			mode = 1;
			inventory.gameObject.SetActive(false);
			map.gameObject.SetActive(false);
			play.gameObject.SetActive(true);
			storage.gameObject.SetActive(false);
			starterKits.gameObject.SetActive(starterKit.CanShow());
			removeAds.gameObject.SetActive(noAds.CanShow());
			if (bundleOnSale != null)
			{
				bundleOnSales.gameObject.SetActive(bundleOnSale.CanShow());
			}
			if (eventBundleOnSale != null)
			{
				bundleOnSales.gameObject.SetActive(eventBundleOnSale.CanShow());
			}
			renovation.gameObject.SetActive(true);
			shop.gameObject.SetActive(false);
			renovationBack.gameObject.SetActive(false);
			cafes.gameObject.SetActive(true);
			if (collectables != null)
				collectables.gameObject.SetActive(true);
			if (Backend.GetInt(boardPrefix + "MapNotification", 0) == 1)
			{
				renovation.onClick.Invoke();
			}
			Backend.SetInt(boardPrefix + "MapNotification", 0);
		});
		play.onClick.AddListener(delegate ()
		{
			Sfx("btn", 1f);
			Play();
		});

		mousePosition = Input.mousePosition;
		// Sequence templates are hidden; Spawn activates each copy it makes.
		foreach (MergeSequence ms in sequence)
		{
			foreach (Tile t in ms.tiles)
			{
				t.gameObject.SetActive(false);
			}
		}
		if (hand != null)
		{
			hand.gameObject.SetActive(false);
		}
		inventory.gameObject.SetActive(false);
		selection.SetActive(false);
		locked.SetActive(false);
		bubble.SetActive(false);
		checkmark.SetActive(false);
		timerIcon.SetActive(false);
		energyIcon.SetActive(false);
		if (specialEnergyIcon != null)
			specialEnergyIcon.SetActive(false);
		if (deliveryRushPlay != null)
		{
			if (deliveryRushPlayContainer != null)
				deliveryRushPlayContainer.SetActive(false);
			deliveryRushPlay.gameObject.SetActive(false);
			deliveryRushPlay.onClick.AddListener(delegate ()
			{
				if (deliveryRushInfo != null)
				{
					deliveryRushInfo.Show(this);
				}
			});
		}
		if (deliveryRushMainScreen != null)
		{
			deliveryRushMainScreen.gameObject.SetActive(false);
			deliveryRushMainScreen.onClick.AddListener(delegate ()
			{
				if (deliveryInfoWindow != null)
				{
					deliveryInfoWindow.Show(this, delegate ()
					{
						if (deliveryRushInfo != null)
						{
							deliveryRushInfo.Show(this);
						}
					});
				}
			});
		}
		if (cursor != null)
			cursor.SetActive(false);
		customerSlot.gameObject.SetActive(false);
		foreach (UnityEngine.GameObject vowel in vowels)
		{
			vowel.SetActive(false);
		}
		// Load runs after the templates are hidden and before the remote merge settings below,
		// which do not depend on the board.
		Load();
		if (string.IsNullOrEmpty(boardPrefix))
		{
			if (Backend.GetInt("Lvl", 0) >= Backend.RemoteGetInt("StartKitLvl", 3))
			{
				Backend.SetInt("SKReady", 1);
			}
		}
		// Remote keys start with boardConfig, so each board can have its own merge settings.
		onMergeRandomChance = Backend.RemoteGetInt(boardConfig + "MergeRandomChance", onMergeRandomChance);
		if (!string.IsNullOrEmpty(Backend.RemoteGetString(boardConfig + "MergeRandom", "")))
        {
			string[] s = Backend.RemoteGetString(boardConfig + "MergeRandom", "").Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
			if (s.Length > 0)
            {
				Tile[] ts = new Tile[s.Length];
				for (int i = 0; i < s.Length; i++)
                {
					// Names not found keep the existing entry at that position or, beyond its end,
					// use energy_1.
					Tile t = FindTile(s[i]);
					if (t == null) {
						if (i >= onMergeRandomTile.Length)
                        {
							t = FindTile("energy_1");
						} else
                        {
							t = onMergeRandomTile[i];
						}
					}
					ts[i] = t;
				}
				onMergeRandomTile = ts;
            }
        }
		if (!string.IsNullOrEmpty(Backend.RemoteGetString(boardConfig + "MergeMax", "")))
		{
			string[] s = Backend.RemoteGetString(boardConfig + "MergeMax", "").Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
			if (s.Length > 0)
			{
				Tile[] ts = new Tile[s.Length];
				for (int i = 0; i < s.Length; i++)
				{
					Tile t = FindTile(s[i]);
					if (t == null)
					{
						if (i >= containerOnMergeMax.Length)
						{
							t = FindTile("energy_1");
						}
						else
						{
							t = containerOnMergeMax[i];
						}
					}
					ts[i] = t;
				}
				containerOnMergeMax = ts;
			}
		}

		if (Backend.GetInt("Tutorial", 0) != -1)
		{
			startInCafeMode = true;
		}

		Tutorial.Close(false);
		// Invoking the map button applies map mode for the first screen.
		map.onClick.Invoke();
		music[0].Play();	
		startInCafeMode = false;
	}

	/// <summary>
	/// Set by many actions and consumed once per frame in Update, which then calls UpdateOrders.
	/// </summary>
	private bool updateOrders = false;

	private int mode = 0;
	/// <summary>
	/// Refreshes inventory, customers and info, and requests order and tutorial updates.
	/// </summary>
	public void InitCustomers()
    {
		UpdateInventory();
		UpdateCustomers();
		UpdateInfo();
		updateOrders = true;
		updateTutorial = true;
	}

	/// <summary>
	/// Opens the task list only when the board is idle: no window open, no mini-game running and
	/// the tutorial finished.
	/// </summary>
	public static void ShowTasks()
	{
		if (instance && !instance.IsPaused() && !instance.IsPlaying() && Backend.GetInt("Tutorial", 0) == -1)
		{
			instance.cafes.onClick.Invoke();
		}
	}

	/// <summary>
	/// Returns to map mode and advances the mission script.
	/// </summary>
	public void ApplyStar()
	{
		map.onClick.Invoke();
		ScriptParser.instance.NextMission();
	}

	/// <summary>
	/// Over about one second the image fades in during the first 0.3, holds, fades out after 0.9,
	/// and grows from scale 0.5 to 2.
	/// </summary>
	IEnumerator AnimateWow(UnityEngine.GameObject wow)
	{
		Image img = wow.GetComponent<Image>();
		wow.SetActive(true);
		wow.transform.SetAsLastSibling();
		float t = 0;
		while (t < 1f)
		{
			float opa = t < 0.3f ? t / 0.3f : t > 0.9f ? (1f - t) / 0.1f : 1f;
			wow.transform.localScale = Vector3.one * (t * 1.5f + 0.5f);
			img.color = new Color(1, 1, 1, opa);
			t += Time.deltaTime * 1f;
			yield return new UnityEngine.WaitForFixedUpdate();
		}
		wow.SetActive(false);
	}

	/// <summary>
	/// Picks a random image not already showing, so overlapping celebrations use different images;
	/// when all are busy nothing plays.
	/// </summary>
	public void Wow()
    {
		List<UnityEngine.GameObject> inactive = new List<UnityEngine.GameObject>();
		foreach (UnityEngine.GameObject vowel in vowels)
		{
			if (!vowel.activeSelf)
            {
				inactive.Add(vowel);
			}
		}
		if (inactive.Count > 0) {
			StartCoroutine(AnimateWow(inactive[UnityEngine.Random.Range(0, inactive.Count)]));
		}
	}

	/// <summary>
	/// Respects NoVibrate; peek gives the short vibration, otherwise the pop.
	/// </summary>
	public void Vibrate(bool peek = true)
	{
		if (Backend.GetInt("NoVibrate", 0) == 1)
        {
			return;
        }
		if (peek) Vibration.VibratePeek();
		else Vibration.VibratePop();
	}

	/// <summary>
	/// These three checks raycast this canvas at the pointer: CrossMenu finds the menu object,
	/// CrossGUI any UI element, and CrossInventory the storage button.
	/// </summary>
	public bool CrossMenu()
	{
		GraphicRaycaster gr = GetComponent<GraphicRaycaster>();
		PointerEventData ped = new PointerEventData(null);
		ped.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		gr.Raycast(ped, results);
		foreach (RaycastResult r in results)
		{
			if (r.gameObject == menu)
			{
				return true;
			}
		}
		return false;
	}

	public bool CrossGUI()
	{
		GraphicRaycaster gr = GetComponent<GraphicRaycaster>();
		PointerEventData ped = new PointerEventData(null);
		ped.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		gr.Raycast(ped, results);
		return results.Count > 0;
	}

	public bool CrossInventory()
	{
		GraphicRaycaster gr = GetComponent<GraphicRaycaster>();
		PointerEventData ped = new PointerEventData(null);
		ped.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		gr.Raycast(ped, results);
		foreach (RaycastResult r in results)
		{
			if (r.gameObject == storage.gameObject)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Falls back to a random character when no name matches.
	/// </summary>
	private SpriteCharacter FindCharacter(string characterName)
	{
		foreach (SpriteCharacter c in characters)
		{
			if (c.name == characterName)
			{
				return c;
			}
		}
		return characters[UnityEngine.Random.Range(0, characters.Length)];
	}

	/// <summary>
	/// True unless determinatedDrop is on and the location's customer list excludes the character's
	/// prefix; missing lists, an empty prefix or an out-of-range location all allow the character.
	/// </summary>
	public bool AvailableOnCurrentLocation(SpriteCharacter c)
    {
		int loc = Backend.GetInt(boardPrefix + "Location", 0);
		return (!determinatedDrop || (boardCustomers == null || boardCustomers.Length == 0 || string.IsNullOrEmpty(c.prefix)) || (loc < 0 || loc >= boardCustomers.Length || (c.prefix.Length > 0 && boardCustomers[loc].Contains(c.prefix))));
	}

	/// <summary>
	/// Gives extra orders to collectable characters whose prefix appears in the current location's
	/// customer list.
	/// </summary>
	public void AddMoreOrdersForCustomers()
    {
		string cust = "";
		int loc = Backend.GetInt(boardPrefix + "Location", 0);
		if (boardCustomers != null && boardCustomers.Length > 0 && loc >= 0 && loc < boardCustomers.Length)
		{
			cust = boardCustomers[loc];
		}
		if (string.IsNullOrEmpty(cust)) return;
		foreach (SpriteCharacter c in characters)
		{
			if (c.collectable)
			{
				if (!string.IsNullOrEmpty(c.prefix))
				{
					if (cust.Contains(c.prefix))
					{
						c.AddMoreOrders(c.addOrders);
					}
				}
			}
		}
	}

	/// <summary>
	/// Picks a random character not already in a slot; collectable ones must have a next order, and
	/// in chapter00 no ordinary character is picked.
	/// </summary>
	private SpriteCharacter FindUnusedCharacter(bool collectable = false)
    {
		if (ScriptParser.instance.GetChapterId() == "chapter00" && !collectable) return null;

		bool _rnd = true;

		List<SpriteCharacter> available = new List<SpriteCharacter>();
		foreach (SpriteCharacter c in characters)
		{
			if (c.collectable && collectable)
			{
				if (c.GetNextOrder() != null)
					available.Add(c);
			} else if (!c.collectable && !collectable)
			{
				available.Add(c);
			}
		}
		foreach (Transform t in customersArea)
		{
			CustomerSlot cs = t.GetComponent<CustomerSlot>();
			if (cs != null)
			{
				available.Remove(cs.character);
			}
		}
		if (available.Count == 0)
			return null;
		if (!_rnd)
			return available[available.Count - 1];
		return available[UnityEngine.Random.Range(0, available.Count)];
	}

    private bool AlreadyHaveCustomerOnBoard(SpriteCharacter _character)
    {
		foreach (Transform t in customersArea)
		{
			CustomerSlot cs = t.GetComponent<CustomerSlot>();
			if (cs != null)
			{
				if (cs.character == _character)
                {
					return true;
                }
			}
		}
		return false;
	}

	/// <summary>
	/// Appends ",item" to the inventory string; the leading comma is harmless because splitting
	/// drops empty entries. primary writes the key without the board prefix.
	/// </summary>
	public void AddItem(string item, bool primary = false)
	{
		Backend.SetString((primary ? "" : boardPrefix) + "Inventory", Backend.GetString((primary ? "" : boardPrefix) + "Inventory", "") + "," + item);
		UpdateInventory();
		// The first item received during the tutorial starts the inventory tutorial, which opens
		// the inventory and moves to step 9 a second later.
		if (Backend.GetInt("tutorial7", 0) == 0 && Backend.GetInt("Tutorial", 0) != -1)
		{
			GameEvents.Event("tutorial", "8");
			Backend.SetInt("tutorial7", 1);
			StartCoroutine(waitThenCallback(1f, delegate ()
			{
				Tutorial.Show("tutorial7", delegate ()
				{
					Tutorial.Close(false);
					this.inventory.GetComponentInChildren<Button>().onClick.Invoke();
					StartCoroutine(waitThenCallback(1f, delegate ()
					{
						Backend.SetInt("Tutorial", 9);
					}));
				}, Tutorial.GetRectTransformBounds(inventory.GetComponent<RectTransform>()), 1.1f, 1.1f, true, GameObject.Find("GameField/inv2").transform.position, GameObject.Find("GameField/inv1").transform.position);
			}));
		}
	}

	/// <summary>
	/// Shows the first stored item and the count; tapping spawns it near the inventory button and
	/// drops it from the list, or shows the board-full message when no cell is free.
	/// </summary>
	private void UpdateInventory()
	{
		string[] inv = Backend.GetString(boardPrefix + "Inventory", "").Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
		if (inv.Length > 0)
		{
			inventory.SetActive(true);
			Tile item = FindTile(inv[0]);
			if (item != null)
			{
				inventoryIcon.sprite = item.GetComponent<Image>().sprite;
				inventoryIcon.SetNativeSize();
			}
			Button inventoryButton = inventory.GetComponentInChildren<Button>();
			inventoryButton.onClick.RemoveAllListeners();
			inventoryButton.onClick.AddListener(delegate ()
			{
				GameField.instance.Sfx("box");
				if (Spawn(inventory.transform.position, item, false, 500f, 0.5f) != null)
				{
					string newInv = "";
					// The rest of the list is rewritten with trailing commas, which splitting
					// ignores.
					for (int j = 1; j < inv.Length; j++)
					{
						newInv = newInv + inv[j] + ",";
					}
					Backend.SetString(boardPrefix + "Inventory", newInv);
					UpdateInventory();
					undo.gameObject.SetActive(false);
				}
				else
				{
					Message("");
				}
			});
			inventoryCountLabel.SetActive(true);
			inventoryCount.text = inv.Length.ToString();
		}
		else
		{
			inventory.SetActive(false);
		}
		UpdateCustomersArea();
	}

	/// <summary>
	/// Gives a new order to each collectable slot with no order but orders remaining, and moves it
	/// to the second position in the strip.
	/// </summary>
	public void UpdateCollectableCustomersOnBoard()
    {
		List<CustomerSlot> cs = new List<CustomerSlot>();
		foreach (Transform t in customersArea)
		{
			CustomerSlot slot = t.GetComponent<CustomerSlot>();
			if (slot != null)
			{
				if (slot.character.collectable)
					cs.Add(slot);
			}
		}
		foreach (CustomerSlot tar in cs)
		{
			if (tar.character.collectable && tar.orders.Count == 0 && tar.character.GetRemainingOrders() > 0)
			{
				tar.Order(this);
				tar.transform.SetSiblingIndex(1);
			}
		}
		UpdateCustomersArea();
	}

	/// <summary>
	/// Counts slots whose character's collectable flag equals the argument; GetCustomersTotalOrders
	/// sums their remaining orders instead.
	/// </summary>
	public int GetCustomersCount(bool collectable)
    {
		int ind = 0;
		foreach (Transform t in customersArea)
		{
			CustomerSlot rs = t.GetComponent<CustomerSlot>();
			if (rs != null)
			{
				if (rs.character.collectable == collectable)
					ind++;
			}
		}
		return ind;
	}
	public int GetCustomersTotalOrders(bool collectable)
	{
		int ind = 0;
		foreach (Transform t in customersArea)
		{
			CustomerSlot rs = t.GetComponent<CustomerSlot>();
			if (rs != null)
			{
				if (rs.character.collectable == collectable)
					ind += rs.character.GetRemainingOrders();
			}
		}
		return ind;
	}

	/// <summary>
	/// Removes collectable slots that have no orders left and do not belong on the current
	/// location, then refills the strip.
	/// </summary>
	public void RemoveCollectableCustomers()
    {
		List<CustomerSlot> cs = new List<CustomerSlot>();
		foreach (Transform t in customersArea)
		{
			CustomerSlot slot = t.GetComponent<CustomerSlot>();
			if (slot != null)
			{
				if (slot.character.collectable)
					cs.Add(slot);
			}
		}
		foreach (CustomerSlot tar in cs)
		{
			if (tar.character.collectable && tar.character.GetRemainingOrders() <= 0 && !AvailableOnCurrentLocation(tar.character))
			{
				Destroy(tar.gameObject);
			}
		}
		UpdateCustomers();
	}

	public void StartMoveCustomersArea()
    {
		moveCustomersArea = 2f;
	}

    /// <summary>
    /// True while Lvl + 1 is at most HelpHandLvl, by default for levels 0 and 1.
    /// </summary>
    private bool CanShowHelpHand()
    {
		if (Backend.GetInt("Lvl",0) + 1 > Backend.RemoteGetInt("HelpHandLvl", 2))
        {
			return false;
        }
		return true;
	}

	/// <summary>
	/// A click cancels the scroll; otherwise the strip slides right at 1500 units per second until
	/// its x reaches 0.
	/// </summary>
	public void MoveCustomersArea()
    {
		if (Input.GetMouseButtonDown(0))
		{
			moveCustomersArea = 0;
		}
		if (!CanShowHelpHand())
        {
			return;
        }
		if (moveCustomersArea <= 0)
        {
			return;
        }
		moveCustomersArea -= Time.deltaTime;
		if (customersArea.anchoredPosition.x < 0)
		{
			customersArea.anchoredPosition += Vector2.right * Time.deltaTime * 1500;
		} else
        {
			// Once aligned, at most 0.1 seconds remain before the hand is shown.
			if (moveCustomersArea > 0.1f)
            {
				moveCustomersArea = 0.1f;
			}
		}
		// The hand then points three times at the strip's second child, starting 5 percent of the
		// screen height right of and below it.
		if (moveCustomersArea <= 0 && customersArea.anchoredPosition.x >= 0 && hand != null)
        {
			hand.alpha = 0f;
			hintUpdated = 10f;
			handT = 0.1f;
			handN = 3;
			handB = customersArea.GetChild(1).transform.position;
			handA = handB + Vector3.right * Camera.main.pixelHeight * 0.05f + Vector3.down * Camera.main.pixelHeight * 0.05f;
			hand.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Fills the customer strip up to the allowed count, trying a collectable customer first, then
	/// the scripted basic customers, then random ones, and saves the list when anything was added.
	/// </summary>
	public void UpdateCustomers()
	{
		int ordinaryCount = GetCustomersCount(false);
		int collectableCount = GetCustomersCount(true);
		// The base count is the board level + 1 clamped to 4..6: levels 0 to 3 give 4, level 4
		// gives 5, level 5 and above give 6.
		int maxCustomers = Backend.GetInt(boardPrefix + "Lvl", 0) + 1;
        if (maxCustomers < 5)
        {
			maxCustomers = 4;
        }
		if (maxCustomers > 6)
        {
			maxCustomers = 6;
		}
		maxCustomers = Backend.RemoteGetInt(boardPrefix + "MaxCustomers", maxCustomers);
		// Below SpecialCustomersLvl only one customer is allowed; limitCustomers can lower the
		// count further.
		if (Backend.GetInt("Lvl", 0) < Backend.RemoteGetInt("SpecialCustomersLvl", 3))
		{
			maxCustomers = 1;
		}
		if (limitCustomers > 0 && maxCustomers > limitCustomers)
		{
			maxCustomers = limitCustomers;
		}
		bool checkMore = false;
		bool collOrd = collectableCount == 0 && FindUnusedCharacter(true) != null;
		// The loop also runs once more when no collectable customer is present and one is
		// available, even when the strip is full.
		while (ordinaryCount + collectableCount < maxCustomers || collOrd)
		{
			Tile reward = null;
			bool more = collectableCount == 0;
			SpriteCharacter newCharacter = null;
			if (more)
            {
				newCharacter = FindUnusedCharacter(true);
				collOrd = false;
			}
			// Basic customers are taken in order by the saved BasicCustomer index; each entry is
			// name,reward and the index advances even when that character is already present.
			if (!more || (newCharacter == null && more && maxCustomers > 1))
			{
				string[] basicCustomers = Backend.RemoteGetString(boardPrefix + "BasicCustomers", "").Split(new string[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
				int basicIndex = Backend.GetInt(boardPrefix + "BasicCustomer", 0);
				if (basicIndex < basicCustomers.Length)
				{
					string[] d = basicCustomers[basicIndex].Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
					if (d.Length > 0)
					{
						newCharacter = FindCharacter(d[0]);
						if (newCharacter != null)
						{
							if (AlreadyHaveCustomerOnBoard(newCharacter))
							{
								newCharacter = null;
							}
						}
					}
					if (d.Length > 1)
					{
						reward = FindTile(d[1]);
					}
					Backend.SetInt(boardPrefix + "BasicCustomer", basicIndex + 1);
				}
				if (newCharacter == null)
				{
					newCharacter = FindUnusedCharacter();
				}
			}
			// No candidate ends the loop, which keeps it from spinning on a full roster.
			if (newCharacter == null)
			{
				break;
			}
			CustomerSlot cs = Instantiate(customerSlot);
			cs.gameObject.SetActive(true);
			cs.transform.SetParent(customersArea);
			cs.transform.localScale = Vector3.one;
			cs.character = newCharacter;
			if (!cs.character.collectable)
            {
				cs.Order(this, reward);
			} else
            {
				// Collectable customers order every tile of their next order set; ordinary ones
				// get one order, with the scripted reward when given.
				foreach (Tile t in cs.character.GetNextOrder())
				{
					cs.Order(this, t);
				}
			}
			checkMore = true;

			string completeOrders = "";
			if (cs.orders.Count > 0)
			{
				completeOrders = completeOrders + cs.orders[0].name;
			}
			if (cs.orders.Count > 1)
			{
				completeOrders = completeOrders + "," + cs.orders[1].name;
			}
			GameEvents.Event("quest", (Backend.GetInt(boardPrefix + "OrderId", 0)).ToString() + ";order;" + cs.character.name + ";" + cs.character.GetLvl().ToString() + ";" + completeOrders + ";" + cs.GetReward());

			// Collectable slots go to position 1 so they stay near the front of the strip.
			if (newCharacter.collectable)
            {
				cs.transform.SetSiblingIndex(1);
				collectableCount++;
			}
			else
			{
				ordinaryCount++;
			}
		}

		foreach(Transform t in customersArea)
        {
			CustomerSlot rs = t.GetComponent<CustomerSlot>();
			if (rs != null)
			{
				// Only the first finished legendary slot is moved to the end.
				if (rs.character.legendary && rs.character.GetRemainingOrders() <= 0)
				{
					rs.transform.SetAsLastSibling();
					break;
				}
			}
		}

        UpdateCustomersArea();
        foreach (SpriteCharacter c in characters)
        {
			if (c.collectable)
            {
				// Collectable characters that can no longer order are marked complete.
				if (!c.CanOrder())
				{
					c.CompleteOrder();
				}
			}
        }

		if (checkMore)
        {
			string data = "";
			foreach (Transform t in customersArea)
			{
				CustomerSlot cs = t.GetComponent<CustomerSlot>();
				if (cs != null)
				{
					data += cs.character.name;
					if (cs.orders.Count >= 1)
					{
						data = data + "," + cs.orders[0].name;
					}
					if (cs.orders.Count >= 2)
					{
						data = data + "," + cs.orders[1].name;
					}
					data += ";";
					// The string is rewritten after each slot, so the last write holds every
					// customer in strip order.
					Backend.SetString(boardPrefix + "Customers", data);
				}
			}
		}
	}

	/// <summary>
	/// Sizes the strip to its active children plus 30 units each: three slots 200 wide give 690.
	/// </summary>
	public void UpdateCustomersArea()
	{
		float w = 0f;
		foreach (Transform t in customersArea)
		{
			if (t.gameObject.activeSelf)
			{
				w += t.GetComponent<RectTransform>().sizeDelta.x + 30;
			}
		}
		if ((int)customersArea.sizeDelta.x != (int)(w))
		{
			customersArea.sizeDelta = new Vector2(w, customersArea.sizeDelta.y);
		}
	}

	private void UpdateTutorial()
	{
	}

	/// <summary>
	/// Ends the tutorial and reveals the interface hidden during it.
	/// </summary>
	public void CompleteTutorial()
	{
		GameEvents.Event("tutorial", "9");
		Backend.SetInt("Tutorial", -1);
		shop.gameObject.SetActive(true);
		topUI.gameObject.SetActive(true);
		map.gameObject.SetActive(true);
		inventory.gameObject.SetActive(true);
		storage.gameObject.SetActive(true);
		infoWindow.SetActive(true);
		UpdateInventory();
	}

	/// <summary>
	/// Counts as paused during the tutorial and whenever any listed window, the menu, or a present
	/// singleton window is showing.
	/// </summary>
	public bool IsPaused()
    {
		if (Backend.GetInt("Tutorial", 0) == -1)
		{
			if (!storageWindow.gameObject.activeSelf)
			{
				if (!itemInfo.gameObject.activeSelf)
				{
					if (!bankWindow.gameObject.activeSelf)
					{
						if (!bankWindow1.gameObject.activeSelf)
						{
							if (!coinsWindow.gameObject.activeSelf)
							{
								if (!coinsWindow.gameObject.activeSelf)
								{
									if (!energyWindow.gameObject.activeSelf)
									{
										if (!messageBox.gameObject.activeSelf)
										{
											if (!levelWindow.gameObject.activeSelf)
											{
												if (!newcafeWindow.gameObject.activeSelf)
												{
													if (RateApp.instance == null || !RateApp.instance.gameObject.activeSelf)
													{
														if (ChapterTitle.instance == null || !ChapterTitle.instance.gameObject.activeSelf)
														{
															if (GameVideoPlayer.instance == null || !GameVideoPlayer.instance.gameObject.activeSelf)
															{
																if (LocationCaption.instance == null || !LocationCaption.instance.gameObject.activeSelf)
																{
																	if (bundleOnSale == null || !bundleOnSale.gameObject.activeSelf)
																	{
																		if (Tasks.instance == null || !Tasks.instance.gameObject.activeSelf)
																		{
																			if (eventBundleOnSale == null || !eventBundleOnSale.gameObject.activeSelf)
																			{
																				if (!starterKit.gameObject.activeSelf)
																				{
																					if (!noAds.gameObject.activeSelf)
																					{
																						if (options == null || !options.gameObject.activeSelf)
																						{
																							if (!menu.activeSelf)
																							{
																								return false;
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		return true;
	}

    private void UpdateDeliveryRush()
    {
        if (!Backend.HasKey("GameStart") || deliveryInfoWindow == null || deliveryRushInfo == null)
            return;
        deliveryRushInfo.UpdateEvent(this);
    }

    public bool CanShowExtraOffers()
    {
        return canShowExtraOffers;
    }

    public void DeleteCollectables()
	{
		List<UnityEngine.GameObject> toRemove = new List<UnityEngine.GameObject>();
		foreach (Transform t in customersArea)
		{
			CustomerSlot cs = t.GetComponent<CustomerSlot>();
			if (cs != null)
			{
				if (cs.character.collectable)
					toRemove.Add(cs.gameObject);
			}
		}
		foreach (UnityEngine.GameObject go in toRemove)
		{
			go.transform.SetParent(null);
			Destroy(go);
		}
	}

	public void ResetCustomers()
    {
		Backend.DeleteKey(boardPrefix + "BasicCustomer");
		List<UnityEngine.GameObject> toRemove = new List<UnityEngine.GameObject>();
		foreach (Transform t in customersArea)
		{
			CustomerSlot cs = t.GetComponent<CustomerSlot>();
			if (cs != null)
			{
				toRemove.Add(t.gameObject);
			}
		}
		foreach (UnityEngine.GameObject go in toRemove)
		{
			go.transform.SetParent(null);
			Destroy(go);
		}
		UpdateCustomers();
		updateOrders = true;
		UpdateInfo();
	}

	/// <summary>
	/// Applies remote board settings: the experience table, a floor on experience for the current
	/// level, drop rules and per-location customer lists.
	/// </summary>
	private void Init()
    {
		if (init) return;

        if (!string.IsNullOrEmpty(Backend.RemoteGetString(boardConfig + "LvlForExp", "")))
        {
			string[] ss = Backend.RemoteGetString(boardConfig + "LvlForExp", "").Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
			lvlForExp = new List<int>();
            foreach (string s in ss)
            {
				lvlForExp.Add(int.Parse(s));
            }
        }

		int lvl = Backend.GetInt(boardPrefix + "Lvl", 0);
		// Experience is raised to the current level's threshold so the progress bar never starts
		// below zero.
		if (Backend.GetInt(instance.boardPrefix + "Exp", 0) < GetLvlExp(lvl)) {
			Backend.SetInt(instance.boardPrefix + "Exp", GetLvlExp(lvl));
		}

		determinatedDrop = Backend.RemoteGetBool(boardConfig + "DeterminatedDrop", determinatedDrop);
		boardDroplist = Backend.RemoteGetString(boardConfig + "DropList", boardDroplist);
		for (int i = 0; i < locations.Length; i++)
		{
			// Keys are numbered from 1 while boardCustomers is indexed from 0, so Customers_1
			// fills entry 0.
			if (!string.IsNullOrEmpty(Backend.RemoteGetString(boardConfig + "Customers_" + (i + 1).ToString(), "")))
			{
				if (boardCustomers == null || boardCustomers.Length == 0)
                {
					boardCustomers = new string[locations.Length];
					for (int c = 0; c < boardCustomers.Length; c++)
					{
						boardCustomers[c] = "";
					}
				}
				boardCustomers[i] = Backend.RemoteGetString(boardConfig + "Customers_" + (i + 1).ToString(), "");
			}
		}
	}

	/// <summary>
	/// Everything waits for server time, since timers and recharge use Backend.currentTime.
	/// </summary>
	void Update()
	{
		if (!Backend.timeRecieved)
		{
			return;
		}

		Init();

		if (!Backend.HasKey("Gems"))
		{
			// First launch receives DefaultGems, 50 by default.
			Backend.SetInt("Gems", Backend.RemoteGetInt("DefaultGems", 50));
		}


		if (BundleOnSale.instance != null)
		{
			BundleOnSale.instance.Init();
		}

		if (EventBundleOnSale.instance != null)
		{
			EventBundleOnSale.instance.Init(this);
		}

		UpdateCustomersArea();

		if (UnityEngine.Time.time > 2f && !IsPaused())
		{
			// A pending cloud save asks the player whether to restore it; the forced variant only
			// offers restoring.
			if (Backend.instance.CloudGameAvailable())
			{
				if (Backend.instance.CloudGameForceReload())
				{
					messageBox.Show("cloudsaveheader", "profileupdated", delegate ()
					{
						Backend.instance.RestoreFromData();
					});
				}
				else
				{
					messageBox.Show("cloudsaveheader", "cloudsave", delegate ()
					{
						Backend.instance.RestoreFromData();
					}, true, false, delegate ()
					{
						Backend.instance.ClearSavedData();
					});
				}
			}
		}

		if (removeAds.gameObject.activeSelf)
		{
			removeAds.gameObject.SetActive(noAds.CanShow());
		}

		if (bundleOnSale != null && bundleOnSales.gameObject.activeSelf)
		{
			bundleOnSales.gameObject.SetActive(bundleOnSale.CanShow());
		}

		if (eventBundleOnSale != null && eventBundleOnSale.gameObject.activeSelf)
		{
			eventBundleOnSale.gameObject.SetActive(eventBundleOnSale.CanShow());
		}

		if (starterKits.gameObject.activeSelf)
		{
			starterKits.gameObject.SetActive(this.starterKit.CanShow());
		}

		if (play.gameObject.activeSelf)
		{
			if (Backend.GetInt("GameComplete", 0) == 1)
			{
				play.gameObject.SetActive(false);
			}
		}

		boardDisableShowingOffers = 0;
		if (boardDisableShowingOffers <= 0 && !IsPaused() && UnityEngine.Time.time > 1f)
		{
			// The no-ads offer shows first and then repeats every ShowStarterKit minutes; the
			// other offers wait until no other offer window is open.
			if (noAds.CanShow())
			{
				if (noAdsDelay > 0)
				{
					noAdsDelay -= Time.deltaTime;
					if (noAdsDelay <= 0)
					{
						noAdsDelay = Backend.ShowStarterKit * 60;
						noAds.Show("game_start");
						starterKitDelay = 1f;
						bundleOnSaleDelay = 2f;
						eventsDelay = 3f;
					}
				}
			} else
            {
				noAdsDelay = 0f;
			}
			if (starterKit.CanShow())
			{
				if (!noAds.gameObject.activeSelf)
				{
					if (starterKitDelay > 0)
					{
						starterKitDelay -= Time.deltaTime;
						if (starterKitDelay <= 0)
						{
							starterKitDelay = Backend.ShowStarterKit * 60;
							starterKit.Show(this, "game_start");
						}
					}
				}
			}
			if (bundleOnSale != null)
			{
				if (bundleOnSale.CanShow())
				{
					if (!bundleOnSale.gameObject.activeSelf && !starterKit.gameObject.gameObject.activeSelf && !noAds.gameObject.activeSelf)
					{
						if (bundleOnSaleDelay > 0)
						{
							bundleOnSaleDelay -= Time.deltaTime;
							if (bundleOnSaleDelay <= 0)
							{
								bundleOnSaleDelay = Backend.BundleOnSaleShow * 60;
								bundleOnSale.Show("game_start");
							}
						}
					}
				}
			}
			if (!(bundleOnSale != null && bundleOnSale.gameObject.activeSelf) && !(eventBundleOnSale != null && eventBundleOnSale.gameObject.activeSelf))
			{
				if (!starterKit.gameObject.gameObject.activeSelf && !noAds.gameObject.activeSelf)
				{
					if (canShowExtraOffers == false)
					{
						if (eventsDelay > 0)
						{
							eventsDelay -= Time.deltaTime;
							if (eventsDelay <= 0)
							{
								// After its delay extra offers are allowed and stay allowed; the
								// delay then restarts at EventsShow minutes.
								canShowExtraOffers = true;
								eventsDelay = Backend.EventsShow * 60;
							}
						}
					}
				}
			}
		}


		if (eventBundleOnSale != null && !IsPaused())
		{
			if (eventBundleOnSale.CanShow())
			{
				if (!eventBundleOnSale.gameObject.activeSelf && !starterKit.gameObject.gameObject.activeSelf && !noAds.gameObject.activeSelf)
				{
					if (bundleOnSaleDelay > 0)
					{
						bundleOnSaleDelay -= Time.deltaTime;
						if (bundleOnSaleDelay <= 0)
						{
							bundleOnSaleDelay = Backend.BundleOnSaleShow * 60;
							eventBundleOnSale.Show("game_start");
						}
					}
				}
			}
		}

		UpdateDeliveryRush();
		UpdateAds();

		// The HUD fades out during scripts, the tutorial and mini-games, and in at 2 per second
		// otherwise.
		if (ScriptParser.instance.IsBusy() || Backend.GetInt("Tutorial", 0) != -1 || IsPlaying())
		{
			bottomUI.GetComponent<CanvasGroup>().alpha -= Time.deltaTime * 2;
			topUI.GetComponent<CanvasGroup>().alpha -= Time.deltaTime * 2;
		} else
        {
			bottomUI.GetComponent<CanvasGroup>().alpha += Time.deltaTime * 2;
			topUI.GetComponent<CanvasGroup>().alpha += Time.deltaTime * 2;
		}
		// Position follows the fade: the bottom bar sits at y 100 when visible and -100 when
		// hidden; the top bar slides up by 200.
		bottomUI.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 100 - (1f - bottomUI.GetComponent<CanvasGroup>().alpha) * 200, 0);
		float oy = 0;
		float y = 200;
		topUI.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, oy + (1f - topUI.GetComponent<CanvasGroup>().alpha) * y, 0);

		if (prevAds != Backend.GetInt("NoAds", 0))
		{
			prevAds = Backend.GetInt("NoAds", 0);
			// Screens wider than 0.7 width per height keep the field at scale 1, taller ones
			// enlarge it to 1.08.
			fieldCG.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -164, 0);
			fieldCG.transform.localScale = Vector3.one * 1.08f;
			if ((float) Camera.main.pixelWidth / (float) Camera.main.pixelHeight > 0.7f)
            {
				fieldCG.transform.localScale = Vector3.one * 1.00f;
			} else
            {
				fieldCG.transform.localScale = Vector3.one * 1.08f;
			}
		}

		// With Cheats set to 1, G adds 500 gems and one board coin, and Q erases all PlayerPrefs
		// and quits.
		if (Backend.GetInt("Cheats", 0) == 1)
		{
			if (Input.GetKeyDown(KeyCode.G))
			{
				Backend.SetInt("Gems", Backend.GetInt("Gems", 0) + 500);
				Backend.SetInt(boardPrefix + "Coins", Backend.GetInt(boardPrefix + "Coins", 0) + 1);
			}

			if (Input.GetKeyDown(KeyCode.Q))
			{
				PlayerPrefs.DeleteAll();
				Application.Quit();
			}
		}
		// The flag is cleared before UpdateOrders so a request raised during the check runs on the
		// next frame.
		if (updateOrders)
		{
			updateOrders = false;
			UpdateOrders();
		}
		if (menu.activeSelf)
		{
			if (Input.GetMouseButtonDown(0) && !CrossMenu() || Input.GetKeyDown(KeyCode.Escape))
			{
				menu.SetActive(false);
			}
		}
		if (activeTile != null)
		{
			// The dragged tile follows the pointer position recorded at the end of the previous
			// frame.
			activeTile.transform.position = mousePosition;
		}
		UpdateHintsNow();
		MoveCustomersArea();
		coins.text = Backend.GetInt(boardPrefix + "Coins", 0).ToString();
		crystals.text = Backend.GetInt("Gems", 0).ToString();
		energy.gameObject.SetActive(true);
		energy.text = Backend.GetInt("Energy", 0).ToString();

		shopNotification.SetActive(Backend.GetInt("ShopNotification", 0) == 1);
		mapNotification.SetActive(Backend.GetInt(boardPrefix + "MapNotification", 0) == 1);

		int playerLvl = Backend.GetInt(boardPrefix + "Lvl", 0);
		// The level is stored from 0 and shown from 1; boards with a config show raw experience.
		lvl.text = (playerLvl + 1).ToString();
		if (!string.IsNullOrEmpty(boardConfig))
        {
			lvl.text = Backend.GetInt(instance.boardPrefix + "Exp", 0).ToString();
		}
		// Progress within the level: with the default curve at level 3 (11 to 16), 14 experience
		// gives (14 - 11) / 5 = 0.6.
		float lvlProgress = (float) (Backend.GetInt(instance.boardPrefix + "Exp", 0) - GetLvlExp(playerLvl)) / (float) (GetLvlExp(playerLvl+1) - GetLvlExp(playerLvl));
		lvlFill.fillAmount = lvlProgress;
		// A full bar opens the level-up window once no task popup or script is running, on boards
		// without a config.
		if (lvlProgress >= 1f && !NewTask.IsVisible() && !ScriptParser.instance.IsBusy() && string.IsNullOrEmpty(boardConfig))
		{
			levelWindow.Show(this, true);
		}

        if (updateInfo > 0)
        {
			updateInfo -= Time.deltaTime;
			if (updateInfo <= 0)
            {
				UpdateInfo(infoTile);
			}
        }
        // Energy grows one point per 120 seconds while below 100, and EnergyStart moves forward
        // exactly 120 seconds each time so leftover time carries over.
        if (Backend.GetInt("Energy", 0) < 100)
        {
            if (Backend.HasKey("EnergyStart"))
            {
				System.DateTime prev = System.DateTime.FromBinary(long.Parse(Backend.GetString("EnergyStart", "")));

				System.TimeSpan dif = Backend.currentTime - prev;
				// If 270 seconds passed, two frames each add a point and the start moves 240
				// seconds, leaving a 01:30 countdown.
				if (dif.TotalSeconds >= 120)
                {
					Backend.SetInt("Energy", Backend.GetInt("Energy", 0) + 1);
					Backend.SetString("EnergyStart", prev.AddSeconds(120).ToBinary().ToString());
				} else
                {
					dif = (prev.AddSeconds(120)) - Backend.currentTime;
					energyTimeFrame.SetActive(true);
					energyTime.text = dif.Minutes.ToString("D2") + ":" + dif.Seconds.ToString("D2");

				}
			} else
            {
				Backend.SetString("EnergyStart", Backend.currentTime.ToBinary().ToString());
			}
		}
		else
        {
			Backend.DeleteKey("EnergyStart");
			energyTimeFrame.SetActive(false);
		}

		if (Backend.HasKey("UnlimEnergy"))
		{
			// Unlimited energy lasts until the stored time; meanwhile the infinity icon and
			// remaining minutes replace the energy count.
			System.DateTime prev = System.DateTime.FromBinary(long.Parse(Backend.GetString("UnlimEnergy", "")));
			if (System.DateTime.Compare(Backend.currentTime, prev) >= 0)
			{
				Backend.DeleteKey("UnlimEnergy");
			}
			else
			{
				System.TimeSpan dif = prev - Backend.currentTime;
				energyTimeFrame.SetActive(true);
				infinity.SetActive(true);
				energy.gameObject.SetActive(false);
				energyTime.text = ((int)dif.TotalMinutes).ToString("D2") + ":" + dif.Seconds.ToString("D2");

			}
		}
		else
		{
			infinity.SetActive(false);
			energy.gameObject.SetActive(true);

		}

		// The field overlay fades out at 2 per second and is deactivated when fully transparent.
		fieldCG.alpha -= Time.deltaTime * 2;
		if (fieldCG.alpha == 0)
		{
			if (fieldCG.gameObject.activeSelf)
				fieldCG.gameObject.SetActive(false);
		}
		UpdateTutorial();
		// Stored last so the next frame's drag uses this frame's pointer position.
		mousePosition = Input.mousePosition;
	}

}
