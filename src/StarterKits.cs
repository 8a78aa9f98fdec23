/*
 * Runs a timed starter-pack offer window whose state lives entirely in Backend keys. SKReady arms
 * the offer, SKBuy1 and SKBuy2 mark the small and big pack as bought, SKFinish ends it for good,
 * and SKEnd holds the deadline. Show checks CanShow, stamps the deadline on first display, lays
 * out the slots through ShowCurrentPage and logs a show event. Update then counts down, switches
 * to a blinking last-chance state once the deadline passes, and animates the fade in or out.
 * ResetStarterpacks re-arms the whole offer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;
using Object = UnityEngine.Object;

public class StarterKits : MonoBehaviour {
    /// <summary>
    /// Read from remote config on every Show; it picks which big-pack slot and buy button are
    /// displayed.
    /// </summary>
    public static bool expensive;

    public Button close;

    public GameObject slot1;
    public GameObject slot2;
    public GameObject slot2_expensive;

    public GameObject soldout1, soldout2, soldout2_expensive, lastChance;

    public RectTransform frame;
    
    public GameObject buy1, buy2, buy2_expensive;

    public GameObject set1, set2;

    public GameObject chef;

    public Text timer;

    /// <summary>
    /// Set by Update once the deadline has passed; it makes the close button ask before ending the
    /// offer permanently.
    /// </summary>
    private bool finalOffer;

    CanvasGroup cg;

    /// <summary>
    /// Animation progress: it rises at 2 per second to a cap of 0.9 while open, and falls below
    /// zero to hide the window.
    /// </summary>
    private float t;

    private bool closeWindow;

    [HideInInspector] public string placement;

    private bool sendEvent;

    /// <summary>
    /// True only when the offer was armed, has not been ended, and at least one of the two packs is
    /// still unbought.
    /// </summary>
    public bool CanShow() {
        if (Backend.GetInt("SKReady", 0) != 1)
            return false;
        if (Backend.GetInt("SKFinish", 0) == 1)
            return false;
        return (Backend.GetInt("SKBuy1", 0) == 0 || Backend.GetInt("SKBuy2", 0) == 0);
    }

    // Use this for initialization
    void Start() {
        cg = frame.GetComponent<CanvasGroup>();
        close.onClick.AddListener(() => {
            // After expiry, closing goes through a confirmation; accepting sets SKFinish, so
            // CanShow stays false until ResetStarterpacks runs.
            if (finalOffer) {
                GameField.instance.messageBox.Show("starterkits", "offerexpire", delegate {
                    Backend.SetInt("SKFinish", 1);
                    closeWindow = true;
                    GameField.instance.Sfx("window");
                    GameField.instance.Sfx("btn");
                    Close();
                });
            }
            else {
                closeWindow = true;
                GameField.instance.Sfx("window");
                GameField.instance.Sfx("btn");
            }
        });
        // Starts hidden; Show activates it later.
        gameObject.SetActive(false);
    }

    public void SendEvent(int id, bool buy) {
        // Show events are logged only the first time, guarded by the StartedKitShow key; purchase
        // events are logged on every call.
        if (!buy) {
            if (Backend.HasKey("StartedKitShow"))
                return;
            Backend.SetInt("StartedKitShow", 1);
        }
        // An id of 0 reports the small pack; any other value reports the big pack.
        GameEvents.Event(buy ? "offer_purch" : "offer_show", id == 0 ? "Small Starter Pack" : "Big Starter Pack",
            id == 0 ? "com.rensato.sherlockpacksmall" : "com.rensato.sherlockpackbig", 
            id == 0 ? "Small Starter Pack" : "Big Starter Pack");
    }

    public void Show(GameField field, string _placement) {
        if (!CanShow())
            return;
        expensive = Backend.RemoteGetBool("ExpensiveStarterPack", true);
        placement = _placement;
        GameField.instance.Sfx("window");
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        sendEvent = true;
        lastChance.gameObject.SetActive(false);
        ShowCurrentPage();
        // Reports the big pack when the small one is already bought, otherwise the small one.
        SendEvent(Backend.GetInt("SKBuy1", 0) == 1 ? 1 : 0, false);

        // The deadline is stamped only once, as the current time plus StarterPackDuration hours
        // (72 by default), serialized with ToBinary; Update parses it back each frame.
        if (!Backend.HasKey("SKEnd")) {
            Backend.SetString("SKEnd", Backend.currentTime.AddHours(Backend.RemoteGetInt("StarterPackDuration",72)).ToBinary().ToString());
        }
    }

    /// <summary>
    /// Re-arms the offer by clearing purchases, the finished flag and the deadline, so the next
    /// Show starts a fresh countdown.
    /// </summary>
    public static void ResetStarterpacks() {
        Backend.SetInt("SKReady", 1);
        Backend.DeleteKey("SKFinish");
        Backend.DeleteKey("SKBuy1");
        Backend.DeleteKey("SKBuy2");
        Backend.DeleteKey("SKEnd");
    }

    void ShowCurrentPage() {
        set1.gameObject.SetActive(Backend.GetInt("SKBuy2", 0) == 1);
        set2.gameObject.SetActive(Backend.GetInt("SKBuy2", 0) == 0);

        slot2_expensive.gameObject.SetActive(expensive);
        slot2.gameObject.SetActive(!expensive);

        slot2_expensive.GetComponent<Button>().enabled = (Backend.GetInt("SKBuy2", 0) == 0);
        slot2.GetComponent<Button>().enabled = (Backend.GetInt("SKBuy2", 0) == 0);

        soldout1.SetActive(Backend.GetInt("SKBuy1", 0) == 1);
        soldout2.SetActive(Backend.GetInt("SKBuy2", 0) == 1);
        soldout2_expensive.SetActive(Backend.GetInt("SKBuy2", 0) == 1);

        // A bought pack's slot is grayed and its button disabled.
        if (Backend.GetInt("SKBuy1", 0) == 1) {
            slot1.GetComponent<Image>().color = Color.gray;
            slot1.GetComponent<Button>().enabled = false;
        }

        if (Backend.GetInt("SKBuy2", 0) == 1) {
            slot2_expensive.GetComponent<Image>().color = Color.gray;
            slot2.GetComponent<Image>().color = Color.gray;
            slot2.GetComponent<Button>().enabled = false;
            slot2_expensive.GetComponent<Button>().enabled = false;
        }

        buy1.gameObject.SetActive(Backend.GetInt("SKBuy1", 0) == 0);
        buy2.gameObject.SetActive(Backend.GetInt("SKBuy2", 0) == 0 && !expensive);
        buy2_expensive.gameObject.SetActive(Backend.GetInt("SKBuy2", 0) == 0 && expensive);

        // set1 appears only when the big pack is bought but the small one is not; set2 appears
        // while the big pack is unbought.
        set1.gameObject.SetActive(Backend.GetInt("SKBuy1", 0) == 0 && Backend.GetInt("SKBuy2", 0) == 1);
        set2.gameObject.SetActive(Backend.GetInt("SKBuy2", 0) == 0);

    }

    public void Close() {
        // The window stays visible only if some pack is still on offer; otherwise it is hidden at
        // once instead of fading.
        if (GameField.instance.starterKits.gameObject.activeSelf) {
            GameField.instance.starterKits.gameObject.SetActive(CanShow());
        }
        closeWindow = true;
    }

    void Update() {
        var restTime = DateTime.FromBinary(long.Parse(Backend.GetString("SKEnd", ""))) - Backend.currentTime;
        // Past the deadline the countdown reads zero, the timer hides, and lastChance blinks,
        // toggling every half second as Time.time*2 crosses each integer.
        if (DateTime.Compare(DateTime.FromBinary(long.Parse(Backend.GetString("SKEnd", ""))), Backend.currentTime) <= 0) {
            restTime = TimeSpan.Zero;
            finalOffer = true;
            timer.gameObject.SetActive(false);
            lastChance.SetActive((((int)(Time.time * 2)) % 2) == 0);
        }

        // Formats by magnitude: 45 s gives "45"+sshort; 90 min gives "1"+hshort+" 30"+mshort; 2
        // days 5 hours gives "2"+dshort+" 05"+hshort.
        if (restTime.TotalMinutes < 1) {
            timer.text = restTime.Seconds.ToString("D2") + LocalizedString.Localize("sshort");
        }
        else if (restTime.TotalHours < 24) {
            timer.text = restTime.Hours.ToString() + LocalizedString.Localize("hshort") + " " +
                         restTime.Minutes.ToString("D2") + LocalizedString.Localize("mshort");
        }
        else {
            timer.text = restTime.Days.ToString() + LocalizedString.Localize("dshort") + " " +
                         restTime.Hours.ToString("D2") + LocalizedString.Localize("hshort");
        }

        // Scale follows the eased progress t, shrunk by 0.35; alpha reaches full once t passes
        // 0.5.
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f)*0.35f;
        cg.alpha = 2*t;
        if (closeWindow) {
            t -= Time.deltaTime * 2;
            // Once the fade-out drops t below zero, the window hides and t resets for the next
            // Show.
            if (t < 0) {
                gameObject.SetActive(false);
                t = 0;
                return;
            }
        }
        else {
            t += Time.deltaTime * 2;
            if (t > 0.9f)
                t = 0.9f;
        }
    }
}
