/*
 * Runs an event rewards window that lists reward tiers with rising prices, compares them with the
 * player's stored event currency, and lets the player claim every tier reached once the event is
 * over. Start can replace the built-in reward list with a remote comma-separated one, wires the
 * static buttons and hides the window. Show has to be called for each opening, because it rebuilds
 * the slots, adds earned currency and binds the callbacks passed to it. Update checks the event
 * schedule once a second to set buttons, countdowns and the finished message, and it animates
 * opening and closing through the shared t value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class TheFair : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy so other code can reach the live window.
    /// </summary>
    public static TheFair instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public bool onlyClose;
    public EventButton eventButton;
    public Button close;
    public Button back;
    public RectTransform frame;
    public RectTransform content;
    public Transform rewards;
    public Button letsgo;
    public Button more;
    public Button claim;
    public Button closeButton;
    public GameObject slot;
    public ScrollRect scrollRect;
    public Text currency;
    public Text startin;
    public Text endin;
    public GameObject startinObj;
    public GameObject endinObj;
    public GameObject needLvlObj;
    public GameObject revenue;
    public Text earnings;
    public Button closeRevenue;

    /// <summary>
    /// Each entry is a tile name, optionally followed by ":count"; an entry without a count grants
    /// one item. The position of an entry sets its price: the first shown entry costs
    /// priceIncrease, and each later shown entry costs one more step.
    /// </summary>
    public string[] rewardsList = new string[]{
        "shelf_3",
        "fridge_3",
        "booklet_3",
        "basket_3",
        "safe_1:1",
        "safe_2:1",
        "safe_1:1",
        "shelf_4",
        "cardqueen:1",
        "booklet_4",
        "safe_2:2",
        "shelf_4",
        "fridge_4",
        "basket_4",
        "booklet_4",
        "safe_1:3",
        "safe_2:2",
        "cardqueen:3",
        "cardqueen:7",
        "cardqueen:20",
    };
    /// <summary>
    /// Step between consecutive tier prices; Show overwrites it from remote config whenever the
    /// window opens.
    /// </summary>
    public int priceIncrease = 250;


    private CanvasGroup cg;
    /// <summary>
    /// Animation progress read by Update: it rises to 0.9 while the window is open and falls below
    /// zero on close, which deactivates the object.
    /// </summary>
    private float t = 0;
    private bool closeWindow;
    private float scrollDown;
    private GameField gf;
    /// <summary>
    /// Tile names the player can claim, with a name repeated once per unit of its count; rebuilt in
    /// Show and read by the claim button and the finished message.
    /// </summary>
    private List<string> activeReward = new List<string>();

    void Start()
    {
        // The remote list keeps only entries whose tile name the game field can find; if none
        // survive, the built-in list stays.
        if(!string.IsNullOrEmpty(Backend.RemoteGetString(eventButton.eventScene + "Rewards", "")))
        {
            string[] split = Backend.RemoteGetString(eventButton.eventScene + "Rewards", "").Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
            if(split.Length > 0)
            {
                List<string> final = new List<string>();
                foreach (var reward in split)
                {
                    string[] parts = reward.Split(new string[]{":"}, StringSplitOptions.RemoveEmptyEntries);
                    if(parts.Length > 0)
                    {
                        // This local t shadows the animation field of the same name.
                        Tile t = GameField.instance.FindTile(parts[0]);
                        if(t != null)
                        {
                            final.Add(reward);
                        }
                    }
                }
                if(final.Count > 0)
                {
                    rewardsList =  final.ToArray();
                }
            }
        }
        slot.SetActive(false);
        more.gameObject.SetActive(false);
        cg = frame.GetComponent<CanvasGroup>();
        // Show removes this listener and installs one that also runs the finished callback.
        closeButton.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
            if(eventFinished && eventButton != null)
            {
                eventButton.DeactiveButton();
            }
        });
        close.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
        });
        back.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
        });
        closeRevenue.onClick.AddListener(() => {
            revenue.SetActive(false);
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");            
        });
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Static, so the revenue popup can appear only on the first Show of the session, even when
    /// that Show had no earnings.
    /// </summary>
    static bool firstTime = true;

    public void Show(GameField field, UnityAction _ev = null, UnityAction _evFinished = null)
    {
        // Resets the per-opening state; eventFinished becomes true again only in Update.
        eventFinished = false;
        gf = field;
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        GameField.instance.Sfx("window");
        scrollRect.vertical = false;
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
            if(eventFinished && eventButton != null)
            {
                eventButton.DeactiveButton();
            }
            if(_evFinished != null && eventFinished)
            {
                _evFinished();
            }
        });
        
        // Removes the previous slots and the previous more button, keeping only the child named
        // "claim".
        foreach(Transform r in rewards)
        {
            if(r.name != "claim")
            {
                Destroy(r.gameObject);
            }
        }
        List<GameObject> slots = new List<GameObject>();
        letsgo.onClick.RemoveAllListeners();
        letsgo.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
            if(_ev != null)
                _ev();
        });
        int revCount = 0;
        // Sums the Paintbrush rewards under keys "1" to "10" for this event scene and adds the
        // total to the stored Exp currency; for example, rewards of 20 and 30 raise a stored 100
        // to 150.
        for(int i=1; i <= 10; i++)
        {
            revCount += Paintbrush.GetReward(eventButton.eventScene, i.ToString());
        }
        revenue.SetActive(revCount > 0 && firstTime);
        earnings.text = revCount.ToString();
        firstTime = false;
        Backend.SetInt(eventButton.boardPrefix + "Exp", Backend.GetInt(eventButton.boardPrefix + "Exp", 0) + revCount);
        int currentValue = Backend.GetInt(eventButton.boardPrefix + "Exp", 0);
        currency.text = currentValue.ToString();
        content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        activeReward.Clear();
        priceIncrease = Backend.RemoteGetInt(eventButton.eventScene + "RewardPriceIncrease", priceIncrease);
        // Price trace: with priceIncrease 250 the slots cost 250, 500, 750 and so on; with 600
        // currency the first two get checks and their tiles are queued in activeReward.
        int price = priceIncrease;
        
        foreach(var r in rewardsList)
        {
            string[] split = r.Split(new string[]{":"}, StringSplitOptions.RemoveEmptyEntries);
            var amount = 1;
            if(split.Length > 1)
            {
                amount = int.Parse(split[1]);
            }
            // An entry whose tile is not found gets no slot and does not advance the price.
            Tile t = field.FindTile(split[0]);
            if(t != null)
            {
                GameObject go = Instantiate(slot);
                go.gameObject.SetActive(false);
                go.transform.SetParent(rewards);
                go.transform.localScale = Vector3.one;
                go.transform.Find("price").GetComponent<Text>().text = price.ToString();
                go.transform.Find("icon").GetComponent<Image>().sprite = t.GetComponent<Image>().sprite;
                go.transform.Find("icon").GetComponent<Image>().SetNativeSize();
                go.transform.Find("check").gameObject.SetActive(price <= currentValue);
                if(amount > 1)
                {
                    go.transform.Find("amount").GetComponent<Text>().text = "x " + amount.ToString();
                }
                // A reached tier queues its tile once per unit of its count, so "safe_1:3" adds
                // three entries.
                if(price <= currentValue)
                {
                    for(int _a = 0; _a < amount; _a ++)
                    {
                        activeReward.Add(split[0]);
                    }   
                }
                price += priceIncrease;
                slots.Add(go);
            }
        }
        claim.gameObject.SetActive(false);
        claim.onClick.RemoveAllListeners();
        // Claiming adds every queued tile to the field, closes the window, deactivates the event
        // button and runs the finished callback.
        claim.onClick.AddListener(() => {
            foreach(var r in activeReward)
            {
                field.AddItem(r, true);
            }
            closeWindow = true;
            GameField.instance.Sfx("btn");
            GameField.instance.Sfx("window");
            if(eventButton != null)
                eventButton.DeactiveButton();
            if(_evFinished != null)
            {
                _evFinished();
            }
        });
        // These are hidden only until the first Update tick sets their real state, which happens
        // at once because updateTimer is reset to 0 at the end of Show.
        close.gameObject.SetActive(false);
        letsgo.gameObject.SetActive(false);
        startinObj.SetActive(false);
        endinObj.SetActive(false);
        needLvlObj.SetActive(false);
        int index = 0;
        // Only the first three slots are shown until the more button reveals the rest.
        foreach(GameObject s in slots)
        {
            index++;
            if(index <= 3)
            {
                s.SetActive(true);
            }
        }
        // The cloned more button is parented after the slots, so it sits at the end of the list.
        // Clicking it enables vertical scrolling, shows every slot, hides itself and starts a 0.7
        // second auto-scroll.
        Button _more = Instantiate(more);
        _more.gameObject.SetActive(true);
        _more.transform.SetParent(rewards);
        _more.transform.localScale = Vector3.one;
        _more.onClick.AddListener(() => {
            scrollRect.vertical = true;
            foreach(GameObject s in slots)
            {
                s.SetActive(true);
            }
            _more.gameObject.SetActive(false);
            scrollDown = 0.7f;
        });
        updateTimer = 0;
    }

    bool eventFinished;
    bool eventFinishedShown;
    float updateTimer;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            closeWindow = true;
            GameField.instance.Sfx("window");
        }
        updateTimer -= Time.deltaTime;
        // The schedule is checked once a second and only after server time has been received.
        if(updateTimer < 0 && Backend.timeRecieved)
        {
            updateTimer = 1;
            DateTime start;
            DateTime end;
            // The event counts as running only inside its time window and when it is this week's
            // event; otherwise the countdown targets the start time.
            bool inProgress = EventButton.EventProgress(out start, out end) && eventButton.ThisWeekEvent();
            TimeSpan timeLeft = TimeSpan.Zero;
            if(inProgress)
            {
                timeLeft = end - Backend.currentTime;
            }
            else
            {
                timeLeft = start - Backend.currentTime;
            }

            // The finished message appears once per instance, because Show never resets
            // eventFinishedShown. Its text depends on whether any tier was reached, and with none
            // reached the event button is deactivated at once.
            if(!eventFinishedShown && !inProgress && Backend.HasKey(eventButton.eventName))
            {
                eventFinished = true;
                eventFinishedShown = true;
                GameField.instance.messageBox.Show("the" + eventButton.eventScene, activeReward.Count > 0 ? "the" + eventButton.eventScene + "finished" : "the" + eventButton.eventScene + "finished_noreward", () =>{}, false);
                if(activeReward.Count == 0 && eventButton != null)
                    eventButton.DeactiveButton();
            }
            // Claim is offered only after the event has ended and while a reward is pending.
            claim.gameObject.SetActive(!inProgress && Backend.HasKey(eventButton.eventName) && activeReward.Count > 0);
            back.enabled = !eventFinished;
            startinObj.SetActive(!inProgress && !claim.gameObject.activeSelf && eventButton.LvlReached());
            endinObj.SetActive(inProgress && eventButton.LvlReached());
            needLvlObj.SetActive(!eventButton.LvlReached());
            
            // Below the required level, only the close buttons are shown.
            if(!eventButton.LvlReached())
            {
                close.gameObject.SetActive(true);
                closeButton.gameObject.SetActive(true);
                letsgo.gameObject.SetActive(false);
            }
            else
            {
                // onlyClose hides letsgo and close, which leaves closeButton as the way out.
                letsgo.gameObject.SetActive(inProgress && !onlyClose);
                closeButton.gameObject.SetActive(!letsgo.gameObject.activeSelf && !claim.gameObject.activeSelf);
                close.gameObject.SetActive(!claim.gameObject.activeSelf && !onlyClose);
            }
            // Both labels get the same span; only one of startinObj and endinObj is active at a
            // time because they depend on opposite values of inProgress.
            startin.text = EventButton.TimeSpanToString(timeLeft);
            endin.text = EventButton.TimeSpanToString(timeLeft);
        }
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 1.05f;
        // Alpha reaches 1 once t is 0.5.
        cg.alpha = t * 2;
        if(closeWindow)
        {
            // Closing from t 0.9 takes about 0.45 seconds before the object deactivates.
            t -= Time.deltaTime * 2;
            if(t < 0)
            {
                gameObject.SetActive(false);
                t = 0;
            }
        }
        else
        {
            t += Time.deltaTime * 2;
            if(t > 0.9f)
                t = 0.9f;
        }
        if(scrollDown > 0)
        {
            scrollDown -= Time.deltaTime;
            // Auto-scroll moves the content up 1000 units a second and stops after 0.7 seconds or
            // at y 610, whichever comes first.
            content.GetComponent<RectTransform>().anchoredPosition += Vector2.up * Time.deltaTime * 1000;
            if(content.GetComponent<RectTransform>().anchoredPosition.y > 610)
            {
                content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 610);
                scrollDown = 0;
            }
        }
    }
}
