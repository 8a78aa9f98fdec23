/*
 * Controls the recolouring UI for one location upgrade: a paintbrush button opens a frame of
 * colour choices, and clicking a choice previews it on the upgrade. Accept then either pays for it
 * (coins, gems or a rewarded ad) or applies one that is already unlocked. Init must run before the
 * per-frame logic works, because Update returns early while upgrade is null. The first purchase
 * starts an hourly experience income, and Update uses GetReward to pay out each whole hour that
 * has passed. Update also animates the paintbrush and the frame in and out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Paintbrush : MonoBehaviour
{
    public Button paint;
    public GameObject hat;
    public GameObject paintCheckmark;
    public Transform frame;
    public Button[] button;
    public GameObject[] checkmark;
    public Text[] price;
    public GameObject[] priceObj;
    public GameObject initialUpgrade;
    public Button accept;
    public Button cancel;

    public Button yes;
    public Button no;

    public GameObject handAnimation;

    public Text expCount;
    public Text expPerHour;
    public Text expPerHourPaintbrush;

    /// <summary>
    /// Init can replace both dividers with remote values; experience for a purchase is price /
    /// expDivider, and hourly experience is prices[0] / expHrDivider, with a minimum of 1.
    /// </summary>
    public int expDivider = 2;
    public int expHrDivider = 50;

    [HideInInspector]
    public LocationUpgrade upgrade;
    [HideInInspector]
    public List<int> prices = new List<int>();

    private float scalePaintbrush;
    private float scaleFrame;
    private bool showPaintbrush;
    private bool showFrame;
    /// <summary>
    /// Index of the colour being previewed, or -1 when there is none.
    /// </summary>
    private int active;
    /// <summary>
    /// Payment tier of the previewed colour (0 coins, 1 gems, 2 rewarded ad); Preview sets it equal
    /// to active.
    /// </summary>
    private int activePrice;
    /// <summary>
    /// Countdown that gates the reward check in Update.
    /// </summary>
    private float checkReward;

    /// <summary>
    /// Shows the tutorial hand while the renovation tutorial is not yet finished; Init later
    /// narrows this to the upgrade named "floor".
    /// </summary>
    public void Awake() {
        if (handAnimation != null) {
            handAnimation.gameObject.SetActive(Backend.GetInt("TutorialRenovationPlay", 0) == 0);
        }
    }

    public void Start(){
        hat.gameObject.SetActive(false);
        paint.gameObject.SetActive(false);
        frame.gameObject.SetActive(false);
    }

    public void ShowPB(bool pb) {
        showPaintbrush = pb;
    }

    public bool IsShowFrame() {
        return showFrame;
    }

    /// <summary>
    /// Opening refreshes the frame: outlines are cleared, the current colour gets a checkmark,
    /// prices show on locked colours, and any earlier selection is dropped. Closing a frame that
    /// was open cancels the preview.
    /// </summary>
    public void ShowFrame(bool show) {
        if (show && !showFrame) {
            foreach (Button b in button) {
                b.GetComponent<Outline>().enabled = false;
            }
            for (int i = 0; i < upgrade.colors.Length; i++) {
                checkmark[i].SetActive(upgrade.Active() == i);
                priceObj[i].SetActive(!upgrade.Unlocked(i));
            }
            GameField.instance.Sfx("window");
            active = -1;
        }
        if (!show && showFrame) {
            upgrade.CancelPreview();
        }
        showFrame = show;
    }

    public void Init(Location _loc, LocationUpgrade _upgrade) {
        // Remote values are looked up by keys built from the location name, and the inspector
        // values serve as defaults.
        expDivider = Backend.RemoteGetInt(_loc.name + "EventExpDivider", expDivider);
        expHrDivider = Backend.RemoteGetInt(_loc.name + "EventExpHrDivider", expHrDivider);

        // The frame is moved under the grandparent and placed 150 units above its anchor, and this
        // object is moved to the upgrade's position.
        frame.SetParent (transform.parent.parent);
        frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
        upgrade = _upgrade;
        transform.position = upgrade.transform.position;
        // The first colour must be unlocked before the frame opens; until then the paintbrush
        // opens the coins window.
        paint.onClick.AddListener(delegate {
            if (upgrade.Unlocked(0)) {
                _loc.ShowFrame(this);
                GameField.instance.Sfx("btn");
            } else {
                GameField.instance.coinsWindow.Show(GameField.instance);
            }
        });
        cancel.onClick.AddListener(delegate {
            ShowFrame(false);
            _loc.ShowFrame(null);
            upgrade.CancelPreview();
            active = -1;
            GameField.instance.Sfx("btn");
        });
        accept.onClick.AddListener(delegate {
            Accept();
        });
        prices.Clear();
        for (int i = 0; i < upgrade.colors.Length; i++) {
            Color col = upgrade.colors [i];
            button [i].GetComponent<Image>().color = new Color(col.r, col.g, col.b);
            // Prices step up by 20 per colour, and the second is divided by 4 with integer
            // division. With a base price of 100 the list is 100, 30, 140. Only the first two get
            // a price label.
            int pr = upgrade.price + i * 20;
            if (i == 1) {
                pr /= 4;
            }
            if (i < 2) {
                price [i].text = pr.ToString ();
            }
            prices.Add(pr);
            int id = i;
            // Copies the index so each button previews its own colour.
            button[i].onClick.AddListener(delegate {
                Preview(id);
            });
        }
        
        // Quick buy: previews the first colour and accepts it, which closes the frame; the
        // location frame is then set to this paintbrush again.
        yes.onClick.AddListener(delegate {
            Preview(0);
            Accept();
            upgrade.location.ShowFrame(this);
        });

        initialUpgrade.GetComponent<Button>().onClick.AddListener(delegate {
            GameField.instance.coinsWindow.Show(GameField.instance);
        });

        if (handAnimation != null) {
            handAnimation.gameObject.SetActive(Backend.GetInt("TutorialRenovationPlay", 0) == 0 && upgrade.name == "floor");
        }
    }

    /// <summary>
    /// Does nothing but close the frame when no colour was previewed. An unlocked colour is applied
    /// at no cost; a locked one is charged through its tier. The frame always closes at the end.
    /// </summary>
    void Accept() {
        GameField.instance.Sfx("btn");
        if (active != -1) {
            int activeBefore = upgrade.Active();
            if (!upgrade.Unlocked(active)) {
                bool proceed = false;
                // Tier 0 takes the board-specific coins, tier 1 takes gems and logs the spend, and
                // a shortfall opens the coins window or the bank instead.
                if (activePrice == 0) {
                    if (Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0) >= prices[activePrice]) {
                        Backend.SetInt(GameField.instance.boardPrefix + "Coins", Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0) - prices[activePrice]);
                        proceed = true;
                    } else {
                        GameField.instance.coinsWindow.Show(GameField.instance);
                    }
                }
                if (activePrice == 1) {
                    if (Backend.GetInt("Gems", 0) >= prices[activePrice]) {
                        Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - prices[activePrice]);
                        GameEvents.Event("spend_hard", prices[activePrice].ToString(), "renovation");
                        proceed = true;
                    } else {
                        Bank.Show(1);
                        GameField.instance.Message("notenoughgems");
                    }
                }
                // The ad tier never sets proceed, so the preview is cancelled right away;
                // upgrade.Accept(2) runs later, only if the ad callback reports success.
                if (activePrice == 2) {
                    if (AdManager.IsAdReady("rewardedVideo")) {
                        GameField.instance.messageBox.Show(
                            "watchadupgrade_header",
                            "watchadupgrade_text",
                            delegate {
                                AdManager.ShowAd("rewardedVideo", delegate(bool res) {
                                    if (res) {
                                        GameEvents.Event("rv_finish", "renovation");
                                        GameField.instance.Sfx("order");
                                        upgrade.Accept(2);
                                    }
                                });
                            },
                            true);
                    } else {
                        GameField.instance.messageBox.Show("shop", "adisnotready");
                    }
                }
                if (proceed) {
                    upgrade.Accept(active);
                    GameField.instance.Sfx("order");
                    // The first colour ever bought (activeBefore == -1) sends a copy of the hat
                    // flying to the level indicator. Its arrival grants the experience and starts
                    // the hourly income.
                    if (activeBefore == -1 && hat != null) {
                        if (!string.IsNullOrEmpty(GameField.instance.boardConfig)) {
                            GameObject _hat = Instantiate(hat);
                            _hat.SetActive(true);
                            _hat.transform.position = hat.transform.position;
                            _hat.transform.SetParent(GameField.instance.transform);
                            _hat.transform.localScale = hat.transform.localScale;
                            // Worked example: with a paid price of 100 and expDivider 2, the
                            // purchase grants 50 experience.
                            int exp = prices[activePrice] / expDivider;
                            _hat.AddComponent<TileMove>().Move(GameField.instance.lvl.transform.position, delegate {
                                Backend.SetInt(GameField.instance.boardPrefix + "Exp", Backend.GetInt(GameField.instance.boardPrefix + "Exp", 0) + exp);
                                Backend.SetInt(upgrade.location.name + "_upgrades", Backend.GetInt(upgrade.location.name + "_upgrades", 0) + 1);

                                // Stores the purchase time and the hourly rate that GetReward pays
                                // out. With prices[0] = 100 and expHrDivider 50, the rate is 2 per
                                // hour.
                                Backend.SetString(upgrade.location.name + "+" + upgrade.name + "_time", Backend.currentTime.ToBinary().ToString());
                                int expPerHour = prices[0] / expHrDivider;
                                if (expPerHour < 1) {
                                    expPerHour = 1;
                                }
                                Backend.SetInt(upgrade.location.name + "+" + upgrade.name + "_val", expPerHour);
                                Destroy(_hat);
                            });
                        } else {
                            // With no board config, the original hat is shown and moved under the
                            // game field instead, and the coins window opens while the tutorial is
                            // unfinished.
                            hat.SetActive(true);
                            hat.transform.SetParent(GameField.instance.transform);
                            if (Backend.GetInt("TutorialRenovationPlay", 0) == 0) {
                                GameField.instance.ShowCoinsWindow(1);
                            }
                        }
                    }
                } else {
                    upgrade.CancelPreview();
                }
            } else {
                upgrade.Accept(active);
            }
        }
        // Clears the selection and closes this frame and the location's frame for every outcome.
        active = -1;
        ShowFrame(false);
        upgrade.location.ShowFrame(null);
    }

    /// <summary>
    /// Highlights only the chosen button's outline and records the index as both the selection and
    /// its payment tier.
    /// </summary>
    void Preview(int id) {
        GameField.instance.Sfx("btn");
        active = id;
        activePrice = id;
        foreach (Button b in button) {
            b.GetComponent<Outline>().enabled = false;
        }
        button[id].GetComponent<Outline>().enabled = true;
        upgrade.Preview(id);
    }

    /// <summary>
    /// Pays only for whole hours. The stored time moves forward by exactly those hours, so the
    /// remaining minutes count toward the next payout. Example: last 10:00, now 12:40 gives 2
    /// hours, the stored time becomes 12:00, and the result is rate * 2. It returns 0 with no
    /// stored time or under an hour.
    /// </summary>
    public static int GetReward(string location, string upgrade) {
        string rewardKey = location + "+" + upgrade + "_time";
        if (Backend.HasKey(rewardKey)) {
            DateTime lasttime = DateTime.FromBinary(long.Parse(Backend.GetString(rewardKey, "")));
            TimeSpan timepassed = Backend.currentTime - lasttime;
            if (timepassed.TotalHours >= 1) {
                Backend.SetString(rewardKey, lasttime.AddHours((int)timepassed.TotalHours).ToBinary().ToString());
                return Backend.GetInt(location + "+" + upgrade + "_val", 0) * (int)timepassed.TotalHours;
            }
        }
        return 0;
    }

    public void Update() {
        if (upgrade == null) {
            return;
        }
        checkReward -= Time.deltaTime;
        // The check waits until Backend has the current time. Because checkReward is reset to 0
        // rather than to a positive interval, it repeats on each later frame.
        if (Backend.timeRecieved && expPerHour != null && checkReward < 0) {
            checkReward = 0;
            int reward = GetReward(upgrade.location.name, upgrade.name);
            if (reward > 0) {
                Backend.SetInt(GameField.instance.boardPrefix + "Exp", Backend.GetInt(GameField.instance.boardPrefix + "Exp", 0) + reward);
                // Experience is always added; the flying hat is shown only when no game is being
                // played.
                if (hat != null && !GameField.instance.IsPlaying()) {
                    GameObject _hat = Instantiate(hat);
                    _hat.SetActive(true);
                    _hat.transform.position = hat.transform.position;
                    _hat.transform.SetParent(GameField.instance.transform);
                    _hat.transform.position = hat.transform.position;
                    _hat.transform.localScale = hat.transform.localScale;
                    _hat.AddComponent<TileMove>().Move(GameField.instance.lvl.transform.position, delegate {
                        Destroy(_hat);
                    });
                }
            }
        }
        paintCheckmark.SetActive(upgrade.Active() != -1);
        if (!showPaintbrush) {
            scalePaintbrush -= Time.deltaTime * 1.0f;
            if (scalePaintbrush < 0) {
                scalePaintbrush = 0;
            }
        } else {
            // While shown, the labels show the purchase experience and the hourly rate (minimum
            // 1).
            if (expCount != null) {
                expCount.text = "+" + (prices[0] / expDivider).ToString();
            }
            if (expPerHour != null && expPerHourPaintbrush != null) {
                int expPerH = prices[0] / expHrDivider;
                if (expPerH < 1) {
                    expPerH = 1;
                }
                expPerHour.text = "+" + expPerH.ToString() + LocalizedString.Localize("perhour");
                expPerHourPaintbrush.text = expPerHour.text;
            }
            initialUpgrade.SetActive(!upgrade.Unlocked(0));
            // The quick-buy button appears while the first colour is locked and the board's coins
            // cover its price, and the paintbrush button is disabled while it is showing.
            yes.gameObject.SetActive(Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0) >= prices[0] && !upgrade.Unlocked(0));
            paint.enabled = !yes.gameObject.activeSelf;
            scalePaintbrush += Time.deltaTime * 1.0f;
            if (scalePaintbrush > 0.9f) {
                scalePaintbrush = 0.9f;
            }
        }
        // The paintbrush is deactivated once its scale reaches 0, and is always hidden while the
        // upgrade is unavailable.
        if (upgrade.IsAvailable()) {
            if (paint.gameObject.activeSelf && scalePaintbrush <= 0) {
                paint.gameObject.SetActive(false);
            } else if (!paint.gameObject.activeSelf && scalePaintbrush > 0) {
                paint.gameObject.SetActive(true);
            }
        } else {
            if (paint.gameObject.activeSelf) {
                paint.gameObject.SetActive(false);
            }
        }
        paint.transform.localScale = GameField.easeInOutBack(scalePaintbrush) * Vector3.one;
        // The frame's scale moves toward 0.8 at 1 per second while shown, and the frame is
        // deactivated only after shrinking to 0.
        if (!showFrame) {
            scaleFrame -= Time.deltaTime * 1.0f;
            if (scaleFrame < 0) {
                scaleFrame = 0;
                if (frame.gameObject.activeSelf) {
                    frame.gameObject.SetActive(false);
                }
            }
        } else {
            if (!frame.gameObject.activeSelf) {
                frame.gameObject.SetActive(true);
            }
            scaleFrame += Time.deltaTime * 1.0f;
            if (scaleFrame > 0.8f) {
                scaleFrame = 0.8f;
            }
        }
        frame.transform.localScale = GameField.easeInOutBack(scaleFrame) * Vector3.one * 1.5f;
    }
}
