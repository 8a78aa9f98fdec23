/*
 * Runs a per-board daily deal window. Offers are stored as one string under boardPrefix +
 * "DailyDeal" and regenerated 12 hours after the stored start time, when that string is missing,
 * or on a paid refresh. Show reloads the offers and rebuilds one ShopSlot clone per offer. Each
 * buy handler charges the player, adds the tile, decrements the offer count, saves and calls Show
 * again. Update animates the frame through t and closes it once closeWindow is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// SaveShop writes one offer as "name,count,price,code;" and LoadShop reads the fields back in that
/// order. A count of 0 hides every buy button and shows the checkmark.
/// </summary>
public class ShopItem
{
    public string name;
    public int count;
    public int price;
    public int code; //0 - free 1 - coin 2 - gem
}

public class Shop : MonoBehaviour
{
    /// <summary>
    /// LoadShop and InitShop both clear this list before filling it. The buy handlers change
    /// entries in it and then persist it.
    /// </summary>
    List<ShopItem> shop = new List<ShopItem>();

    public ShopSlot slot;
    public RectTransform frame;
    public Transform container;
    public Button close;
    public Button refreshNow;
    public Button back;
    public Text refresh;

    CanvasGroup cg;
    /// <summary>
    /// Animation progress: Update caps it at 0.9 while open and deactivates the window once it
    /// falls below zero while closing.
    /// </summary>
    float t=0;
    bool closeWindow = false;
    GameField gf;

    private void Start()
    {
        // The template slot stays hidden, so only its clones appear in the container.
        slot.gameObject.SetActive(false);
        cg = frame.GetComponent<CanvasGroup>();

        if(close!=null)
        close.onClick.AddListener(() =>
        {  
            // Sets the flag instead of deactivating the window, so Update plays the fade-out
            // first.
            closeWindow = true;
            GameField.instance.Sfx("window");
        }
        );

        if (back != null)
            back.onClick.AddListener(() =>
            {
                closeWindow = true;
                GameField.instance.Sfx("window");
            }
        );
    }

    void LoadShop()
    {
        shop.Clear();

        // RemoveEmptyEntries drops the empty piece after the trailing ";", and an empty saved
        // string yields no offers. For example, "wood_2,3,10,2;" becomes name wood_2, count 3,
        // price 10, code 2. Each entry needs four fields with numeric last three, or indexing or
        // int.Parse throws.
        string[] ss = Backend.GetString(GameField.instance.boardPrefix + "DailyDeal", "").Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
        foreach(string s in ss)
        {
            ShopItem sh = new ShopItem();
            string[] pars = s.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            sh.name = pars[0];
            sh.count = int.Parse(pars[1]);
            sh.price = int.Parse(pars[2]);
            sh.code = int.Parse(pars[3]);
            shop.Add(sh);
        }
    }

    void InitShop()
    {
        shop.Clear();
        Backend.DeleteKey(GameField.instance.boardPrefix + "DailyDeal");

        ShopItem sh=new ShopItem();
        sh.name = "safe_1";
        sh.count = 1;
        sh.price = 0;
        sh.code = 0;
        shop.Add(sh);

        Backend.SetInt("ShopNotification", 1);

        List<Tile> availableTiles = new List<Tile>();
        // Candidates must meet both the player's level and the board's location.
        int lvlMax = Backend.GetInt("Lvl", 0);
        int location = Backend.GetInt(GameField.instance.boardPrefix + "Location", 0);

        // First tiles of sequences qualify only if they are not energy tiles. Second tiles are
        // checked below without that test.
        foreach (MergeSequence m in gf.sequence)
        {
            Tile first = m.tiles[0];
            if (lvlMax < first.minLvlForOrder || location<first.minLocation) continue;
            if(!first.availableForOrder && !first.energy && !first.disableSell &&!first.script.Contains("add"))
                availableTiles.Add(first);
        }

        foreach (MergeSequence m in gf.sequence)
        {
            if(m.tiles.Length>=2)
            {
                Tile second = m.tiles[1];
                if (lvlMax < second.minLvlForOrder || location < second.minLocation) continue;
                if (!second.availableForOrder && !second.disableSell && !second.script.Contains("add"))
                    availableTiles.Add(second);
            }
        }
        
        // Takes up to six random candidates. Each pick is removed so it is not chosen twice, and
        // the loop skips once the candidates run out.
        for (int i=0;i<6;i++)
        {
            if (availableTiles.Count == 0 || shop.Count >= 6) continue;
            Tile t = availableTiles[UnityEngine.Random.Range(0, availableTiles.Count)];

            sh = new ShopItem();
            sh.name = t.name;

            // The energy count and price are used if this tile, or any tile in its sequence, is an
            // energy tile.
            bool payByEnergy = t.energy;

            MergeSequence seq = GameField.instance.FindSequenceFromTile(t.name);

            if(seq!=null)
            {
                foreach (Tile seqTile in seq.tiles)
                {
                    if (seqTile.energy)
                        payByEnergy = true;
                }
            }

            sh.count = Backend.ShopItemCount;
            if (payByEnergy)
                sh.count = Backend.ShopEnergyItemCount;

            // Price scales with tile level: level 3 with a ShopItemPrice of 5 gives 15.
            sh.price = gf.TileLvl(t.name) * Backend.ShopItemPrice;
            if (payByEnergy)
                sh.price = gf.TileLvl(t.name) * Backend.ShopEnergyItemPrice;

            // Every generated offer uses code 2, so only the gem button is shown for it.
            sh.code = 2;

            shop.Add(sh);
            availableTiles.Remove(t);
        }
    }

    void SaveShop()
    {
        // Rewrites the whole list each call, so names must not contain "," or ";".
        string save = "";
        foreach (ShopItem s in shop)
            save+=s.name+","+s.count.ToString()+","+s.price.ToString()+","+s.code.ToString()+";";
        Backend.SetString(GameField.instance.boardPrefix + "DailyDeal", save);
    }

    /// <summary>
    /// The start time is stored as a DateTime.ToBinary string. On the first call the current time
    /// is stored, so the window begins then.
    /// </summary>
    public void UpdateDailyDeal(GameField field,bool force=false)
    {
        gf = field;
        DateTime start=Backend.currentTime;

        if (Backend.HasKey(GameField.instance.boardPrefix + "DailyDealStart"))
            start = DateTime.FromBinary(long.Parse(Backend.GetString(GameField.instance.boardPrefix + "DailyDealStart", "")));
        else
            Backend.SetString(GameField.instance.boardPrefix + "DailyDealStart", start.ToBinary().ToString());

        DateTime end = start.AddHours(12);

        // Regenerating stamps a new start time, so the next window ends 12 hours from now.
        if ((DateTime.Compare(end, Backend.currentTime) <= 0 || !Backend.HasKey(GameField.instance.boardPrefix + "DailyDeal"))||force)
        {
            refresh.text = "";
            Backend.SetString(GameField.instance.boardPrefix + "DailyDealStart", Backend.currentTime.ToBinary().ToString());
            InitShop();
            SaveShop();
        }
        else
        {
            // With start 08:00 and now 15:30, the 4:30:00 remaining shows as 04, 30 and 00, each
            // followed by its localized suffix.
            TimeSpan timeSpan = end - Backend.currentTime;
            refresh.text = LocalizedString.Localize("refreshin") + " "+timeSpan.Hours.ToString("D2") + LocalizedString.Localize("hshort")+" " + timeSpan.Minutes.ToString("D2") + LocalizedString.Localize("mshort") + " " + timeSpan.Seconds.ToString("D2")+ LocalizedString.Localize("sshort");
        }
    }

    IEnumerator waitThenCallback(float time, UnityAction callback)
    {
        yield return new WaitForSeconds(time);
        callback.Invoke();
    }

    public void Show(GameField field)
    {
        gf = field;
        // Must run before LoadShop, because it may write a fresh offer string that LoadShop then
        // reads.
        UpdateDailyDeal(field);
        LoadShop();

        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        if(cg!=null)
        cg.alpha = 0;

        // Show runs again after every purchase, so old slots are removed before the new ones are
        // built.
        foreach (Transform o in container)
            Destroy(o.gameObject);

        // Show runs repeatedly, so the listener is replaced. Stacked handlers would charge 20 gems
        // several times per click.
        refreshNow.onClick.RemoveAllListeners();
        refreshNow.onClick.AddListener(() =>
        {
            if (Backend.GetInt("Gems", 0) >= 20)
            {
                // The window fades out, the refresh button is hidden for one second, and then Show
                // reopens the window with the new offers. Show resets closeWindow and t for that. The
                // wait runs on the board, which stays active when this window closes.
                closeWindow = true;
                Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - 20);
                GameEvents.Event("spend_hard", 20.ToString(), "refresh");
                UpdateDailyDeal(field,true);

                refreshNow.gameObject.SetActive(false);

                field.StartCoroutine(waitThenCallback(1, () =>
                {
                    refreshNow.gameObject.SetActive(true);
                    Show(field);
                }
               ));

                GameField.instance.Sfx("order");
            }
            else
            {
                Bank.Show(1);
                GameField.instance.Message("notenoughgems");
            }
        }
        );
        foreach (ShopItem s in shop)
        {
            ShopSlot newSlot = Instantiate(slot);
            newSlot.gameObject.SetActive(true);
            // Parenting can change the clone's scale, so it is reset to one.
            newSlot.transform.SetParent(container);
            newSlot.transform.localScale = Vector3.one;

            newSlot.buyGem.gameObject.SetActive(false);

            // The icon is the sprite of the tile looked up by the offer's name.
            newSlot.icon.sprite = field.FindTile(s.name).GetComponent<Image>().sprite;
            newSlot.icon.SetNativeSize();
            // At most one buy button is visible per slot, chosen by code, and none once count is
            // zero.
            newSlot.buyFree.gameObject.SetActive(s.code == 0 && s.count > 0);
            newSlot.buyCoin.gameObject.SetActive(s.code == 1 && s.count > 0);
            newSlot.buyGem.gameObject.SetActive(s.code == 2 && s.count > 0);
            newSlot.priceCoin.text = "" + s.price;
            newSlot.priceGem.text = "" + s.price;
            newSlot.left.text = s.count > 0 ? s.count + " " + LocalizedString.Localize("left") : LocalizedString.Localize("finished");
             newSlot.checkmark.SetActive(s.count == 0);
            
            // Each slot's handlers act on their own offer through this reference.
            ShopItem current = s;
            newSlot.buyFree.onClick.AddListener(() =>
            {   
                if(AdManager.IsAdReady("rewardedVideo"))
                {
                    // Disabling the button stops repeated taps while the ad plays. Show rebuilds
                    // the slot afterwards.
                    newSlot.buyFree.enabled = false;
                        AdManager.ShowAd("rewardedVideo", (res) => {
                            if (res)
                            {
                                GameEvents.Event("rv_finish", "dailydeal");
                                GameField.instance.Sfx("order");
                                field.AddItem(current.name);
                                current.count--;
                                SaveShop();
                                Show(field);
                                // Show has just reset t to 0. Setting it to 1 keeps the window
                                // open instead of replaying the appear animation, and Update
                                // clamps it back to 0.9.
                                t = 1;
                                if (cg != null)
                                    cg.alpha = 0;
                            }
                        });

                }
                else
                    GameField.instance.messageBox.Show("shop", "adisnotready");
                
            }
            );
            newSlot.buyCoin.onClick.AddListener(() =>
            {
                // Coins are kept per board through boardPrefix, while gems use one global key.
                if (Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0) >= current.price)
                {
                    GameField.instance.Sfx("order");
                    Backend.SetInt(GameField.instance.boardPrefix + "Coins", Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0) - current.price);
                    field.AddItem(current.name);
                    current.count--;
                    SaveShop();
                    Show(field);
                    t = 1;
                    cg.alpha = 0;
                }
                else
                {
                    gf.coinsWindow.Show(gf);
                }
            }
            );

            newSlot.buyGem.onClick.AddListener(() =>
            {
                if (Backend.GetInt("Gems", 0) >= current.price)
                {
                    GameField.instance.Sfx("order");
                    Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - current.price);
                    GameEvents.Event("spend_hard", current.price.ToString(), "shop");
                    field.AddItem(current.name);
                    current.count--;
                    SaveShop();
                    Show(field);
                    t = 1;
                    if (cg != null)
                        cg.alpha = 0;
                }
                else
                {
                    Bank.Show(1);
                    GameField.instance.Message("notenoughgems");
                }
            }
            );
        }
    }

    /// <summary>
    /// The countdown text updates every frame. The animation and Escape handling run only when a
    /// back button is assigned.
    /// </summary>
    void Update()
    {
        UpdateDailyDeal(GameField.instance);
        if(back!=null)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                closeWindow = true;
                GameField.instance.Sfx("window");
            }

            UpdateDailyDeal(gf);
            // Alpha is t*2, so the frame is fully opaque once t reaches 0.5. Closing from 0.9 at
            // twice real time takes about 0.45 seconds.
            frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f);
            cg.alpha = t * 2;

            if (closeWindow)
            {
                t -= Time.deltaTime * 2;
                if (t < 0)
                {
                    gameObject.SetActive(false);
                    t = 0;
                }
            }
            else
            {
                t += Time.deltaTime * 2;
                if (t > 0.9f)
                    t = 0.9f;
            }
        }

    }
}
