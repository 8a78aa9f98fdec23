/*
 * Runs the solitaire board's on-screen controls. Awake wires the draw, pause, undo, joker and
 * end-hand buttons to Solitaire, GameField and Backend, sizes the hand for the screen's aspect
 * ratio, and clears the five-slot streak display. Each frame, Update counts down the joker
 * recharge, fades the panel while the win screen shows, and runs idle tutorial hints. It also
 * rolls the displayed counter toward the stored Gems value and fades the undo button by whether an
 * undo is possible.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI : MonoBehaviour
{
    public static UI instance;
    public Transform deck;
    public Transform hand;
    public Transform handContainer;
    public Text cardsLeft;
    public Text multiplier;
    public Text undoCount;
    public Text gold;

    public Button undo;
    public Button nextcard;
    public Button joker;
    public Button pause;
    public Button addmoregold;
    public Button cards5;
    public Button endhand;
    public GameObject jokerContainer;
    public Image jokerRecharge;
    public Bonus goldTemplate;

    public GameObject coinObject;
    public GameObject coinIcon;

    /// <summary>
    /// Number of filled streak slots; AddStreakCard pays out and resets it on reaching five.
    /// </summary>
    int streak = 0;
    public GameObject[] streak_off;
    public GameObject[] streak_red;
    public GameObject[] streak_black;
    public GameObject giftCoins;
    public GameObject giftCard;

    public GameObject starsContainer;
    public List<Image> stars;

    float starsCollected = 0f;
    /// <summary>
    /// Set to 1 when the joker is used and counted down to 0; the joker button ignores clicks while
    /// it is above 0.
    /// </summary>
    float jokerRechargeTimer = 0f;
    
    CanvasGroup cg, undoCg;

    Vector3 defaultPosCards5;

    /// <summary>
    /// Count of streak payouts so far; its parity alternates between a card gift and a coin gift.
    /// </summary>
    int gift;
    /// <summary>
    /// Seconds of idle time left before the next tutorial hint.
    /// </summary>
    float tutorialTimeout;

    void Awake()
    {
        jokerRecharge.gameObject.SetActive(false);
        cg = GetComponent<CanvasGroup>();
        coinObject.SetActive(false);
        undoCg = undo.GetComponent<CanvasGroup>();
        goldTemplate.gameObject.SetActive(false);
        instance = this;
        nextcard.onClick.AddListener(() =>
        {
            // Shown once only: drawing a card while playable cards remain points the player at the
            // undo button.
            if (Backend.GetInt("tutorial2", 0) == 0 && Solitaire.instance.GetPlayableCards().Count > 0)
            {
                Tooltip.instance.Show(undo.gameObject, LocalizedString.Localize("tutorial2"), 150f);
                Backend.SetInt("tutorial2", 1);
            }
            AudioManager.Sfx("card");
            Solitaire.instance.NewHandCard(false);
        });
        pause.onClick.AddListener(() =>
        {
            AudioManager.Sfx("button");
            GameField.instance.options.Show("solitaire");
        });
        undo.onClick.AddListener(() =>
        {
            AudioManager.Sfx("card");
            // The balance is only compared with the undo price here; this handler calls
            // RestoreState without deducting anything.
            if (Backend.GetInt("Gems", 0) < Solitaire.UNDO_PRICE)
            {
                GameField.instance.messageBox.Show("undoheader", "notenoughcoinsundo");
                return;
            }
            Solitaire.instance.RestoreState();
        });
        cards5.onClick.AddListener(() =>
        {
            int gold = Backend.GetInt("Gems", 0);
            if (gold < Solitaire.WILD_PRICE)
            {
                return;
            }
        });
        joker.onClick.AddListener(() =>
        {
            if (jokerRechargeTimer > 0f)
            {
                return;
            }
            
            // The recharge starts after any attempt that passes this check, whether or not
            // AddJoker succeeds; the wildcard sound plays only on success.
            if (Backend.GetInt("Gems", 0) < Solitaire.WILD_PRICE)
            {
                GameField.instance.messageBox.Show("wildcard", "notenoughcoins");
                return;
            }
            if (Solitaire.instance.AddJoker(joker.transform.position))
            {
                AudioManager.Sfx("wildcard");
            }
            jokerRecharge.gameObject.SetActive(true);
            jokerRechargeTimer = 1f;
        });
        addmoregold.onClick.AddListener(() =>
        {
        });
        endhand.onClick.AddListener(() =>
        {
            Solitaire.instance.LooseGame(1f);
        });
        float aspect = Camera.main.pixelWidth / (float)Camera.main.pixelHeight;
        // Gives a scale of 1.3 on a 4:3 screen, shrinking on wider ones. A 16:9 screen (aspect
        // about 1.78) gives 0.75 x 1.3 = 0.975.
        float scale = 4f / 3f / aspect * 1.3f;
        handContainer.transform.localScale = new Vector3(scale, scale, scale);
        jokerContainer.transform.localScale = new Vector3(scale, scale, scale);
        undoCg.alpha = 0f;

        // Starting the displayed counter at the stored value means nothing rolls on the first
        // frame.
        credits = Backend.GetInt("Gems", 0);
        UpdateCredits();

        defaultPosCards5 = cards5.transform.localPosition;
        // The five-cards button starts 300 units below its placed position, which defaultPosCards5
        // keeps.
        cards5.transform.localPosition += Vector3.down * 300f;

        tutorialTimeout = 1f;

        ResetStreak();
    }

    int credits;
    void UpdateCredits()
    {
        int s = Backend.GetInt("Gems", 0);
        // Each call moves the shown amount one step toward the stored Gems, with the step sized by
        // the gap. Going from 0 toward 2500, it adds 1000 twice, then 100 at a time up to 2400,
        // then 10s and finally 1s.
        if (credits - s > 10000)
            credits -= 10000;
        else if (credits - s > 1000)
            credits -= 1000;
        else if (credits - s > 100)
            credits -= 100;
        else if (credits - s > 10)
            credits -= 10;
        else if (credits - s > 0)
            --credits;
        if (credits - s < -10000)
            credits += 10000;
        else if (credits - s < -1000)
            credits += 1000;
        else if (credits - s < -100)
            credits += 100;
        else if (credits - s < -10)
            credits += 10;
        else if (credits - s < 0)
            ++credits;
        // Uses US-style thousands separators and no decimals, whatever the device culture.
        gold.text = credits.ToString("N0", new CultureInfo("en-US"));
    }

    public void AddBonus(Vector3 pos, int score)
    {
        // Copies the hidden template into the same parent at the given world position to show the
        // amount. Gems are credited at once, and the counter then rolls up to the new balance.
        Bonus p = Instantiate(goldTemplate);
        p.gameObject.SetActive(true);
        p.transform.SetParent(goldTemplate.transform.parent);
        p.transform.localScale = Vector3.one;
        p.transform.position = pos;
        p.SetBonus(score);
        Backend.SetInt("Gems", Backend.GetInt("Gems", 0) + score);
    }

    void UpdateTutorial()
    {
        if (Solitaire.instance.gameFinished)
            return;
        // Any click restarts the 3-second idle wait. The countdown runs only while a hand card
        // exists, nothing moves and no tooltip is open.
        if (Input.GetMouseButtonDown(0))
        {
            tutorialTimeout = 3f;
        }
        var hand = Solitaire.instance.HandCard();
        bool moving = Solitaire.instance.HasMovingCard();
        if (moving || hand == null || (Tooltip.instance != null && Tooltip.instance.gameObject.activeSelf))
        {
            return;
        }
        tutorialTimeout -= Time.deltaTime;
        if (tutorialTimeout > 0)
            return;
        tutorialTimeout = 3f;
        var playable = Solitaire.instance.GetPlayableCards();

        // Candidates for one-time hints are the first uncovered card (no overlaps) of each special
        // kind; the scarab must also be active and have card id 65.
        var chained = Solitaire.instance.field.Find((Card c) => { if (!c.defaultChains) return false; return c.overlap.Count == 0; });
        var padlocked = Solitaire.instance.field.Find((Card c) => { if (!c.defaultPadlock) return false; return c.overlap.Count == 0; });
        var grass = Solitaire.instance.field.Find((Card c) => { if (!c.defaultGrass) return false; return c.overlap.Count == 0; });
        var stone = Solitaire.instance.field.Find((Card c) => { if (!c.defaultStone) return false; return c.overlap.Count == 0; });
        var scarab = Solitaire.instance.field.Find((Card c) => { if (!c.gameObject.activeSelf || c.cardId != 65 || c.overlap.Count > 0) return false; return true; });

        string tipKey = "";
        Card tipCard = null;
        float deltaY = 240f;
        // Hints are tried in this priority order. Each special-card hint is flagged in Backend so
        // it shows only once, and those hints sit below the card.
        if (scarab != null && Backend.GetInt("tutorial10", 0) == 0)
        {
            tipCard = scarab;
            Backend.SetInt("tutorial10", 1);
            tipKey = "tutorial10";
            deltaY = -240f;
        }
        else if (chained != null && Backend.GetInt("tutorial11", 0) == 0 && chained.CanPlay())
        {
            tipCard = chained;
            Backend.SetInt("tutorial11", 1);
            tipKey = "tutorial11";
            deltaY = -240f;
        }
        else if (stone != null && Backend.GetInt("tutorial6", 0) == 0)
        {
            tipCard = stone;
            Backend.SetInt("tutorial6", 1);
            tipKey = "tutorial6";
            deltaY = -240f;
        }
        else if (padlocked != null && Backend.GetInt("tutorial9", 0) == 0)
        {
            tipCard = padlocked;
            Backend.SetInt("tutorial9", 1);
            tipKey = "tutorial9";
            deltaY = -240f;
        }
        else if (grass != null && Backend.GetInt("tutorial7", 0) == 0)
        {
            tipCard = grass;
            Backend.SetInt("tutorial7", 1);
            tipKey = "tutorial7";
            deltaY = -240f;
        }
        else if (playable.Count > 0)
        {
            // Playable-card hints repeat, but only before level 3. From level 3 on, playable cards
            // give no hint and also skip the deck and joker hints below.
            if (Backend.GetInt("level", 0) < 3)
            {
                tipCard = playable[0];
                if ((tipCard.val == 0 && hand.val == 1) || (tipCard.val == 1 && hand.val == 0))
                    tipKey = "tutorial3";
                else
                    tipKey = "tutorial1";
            }
        }
        else if (Backend.GetInt("tutorial4", 0) == 0 && Solitaire.instance.deck.Count > 0)
        {
            Backend.SetInt("tutorial4", 1);
            tipKey = "tutorial4";
            // Points at the last card in the deck list.
            tipCard = Solitaire.instance.deck[Solitaire.instance.deck.Count - 1];
        }
        else if (Backend.GetInt("tutorial13", 0) == 0 && Solitaire.instance.deck.Count > 0)
        {
            Backend.SetInt("tutorial13", 1);
            // Anchored to the joker button rather than a card, so tipCard stays null and the Show
            // below is skipped.
            Tooltip.instance.Show(joker.gameObject, LocalizedString.Localize("tutorial13"), deltaY);
        }

        if (tipCard != null)
        {
            Tooltip.instance.Show(tipCard.gameObject, LocalizedString.Localize(tipKey), deltaY);
        }
    }

    IEnumerator JokerAnimate()
    {
        float t = 0f;
        Vector3 defaultScale = joker.transform.localScale;
        // A one-second wobble: rotation swings 5 degrees each way over a full sine period, while
        // scale peaks 10% larger halfway through.
        while (t < 1f)
        {
            t += Time.deltaTime;
            if (t > 1f)
                t = 1f;
            joker.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Sin(t * Mathf.PI * 2f) * 5f);
            joker.transform.localScale = defaultScale * (1f + 0.1f * Mathf.Sin(t * Mathf.PI));
            yield return new WaitForFixedUpdate();
        }
    }

    void UpdateStars()
    {

    }

    void AddStreakCard(bool black)
    {
        // streak indexes the slot arrays, so each needs at least five entries.
        streak_off[streak].SetActive(false);
        if (black)
            streak_black[streak].SetActive(true);
        else
            streak_red[streak].SetActive(true);
        streak++;
        if (streak >= 5)
        {
            if (Backend.GetInt("tutorial12", 0) == 0)
            {
                // The one-time streak hint is anchored to the third slot and shown without pulsing
                // it.
                Tooltip.instance.Show(streak_off[2], LocalizedString.Localize("tutorial12"), -150f, false);
                Backend.SetInt("tutorial12", 1);
            }
            AudioManager.Sfx("combo");
            Solitaire.instance.ResetCombo();
            // Payouts alternate: even gift counts add a card at the gift position, and odd ones
            // send 20 coin copies flying to the coin icon.
            if (gift % 2 == 0)
            {
                Solitaire.instance.Add1Card(giftCoins.transform.position);
                AudioManager.Sfx("card");
            }
            else
            {
                AudioManager.Sfx("Gems");
                for (int i = 0; i < 20; i++)
                {
                    GameObject g = Instantiate(coinObject);
                    g.SetActive(true);
                    g.transform.SetParent(transform.parent);
                    g.transform.position = coinObject.transform.position;
                    g.transform.localScale = Vector3.one * 0.8f;
                    ObjectMove om = g.AddComponent<ObjectMove>();
                    om.MoveTo(coinIcon.transform.position, 0f, 1f, 2);
                }
            }
            gift++;
            ResetStreak();
        }
    }

    void ResetStreak()
    {
        streak = 0;
        foreach (GameObject go in streak_off)
            go.gameObject.SetActive(true);
        foreach (GameObject go in streak_red)
            go.gameObject.SetActive(false);
        foreach (GameObject go in streak_black)
            go.gameObject.SetActive(false);
    }

    void Update()
    {
        if (jokerRechargeTimer > 0f)
        {
            // Dividing by SkipTime makes the full recharge from 1 to 0 take SkipTime seconds; the
            // fill image mirrors the remaining fraction.
            jokerRechargeTimer -= Time.deltaTime / Backend.GetInt("SkipTime", 0);
            jokerRecharge.fillAmount = jokerRechargeTimer;
            if (jokerRechargeTimer <= 0f)
            {
                jokerRecharge.gameObject.SetActive(false);
                jokerRechargeTimer = 0f;
            }
        }

        // The whole panel fades out while the win screen is up.
        if (Win.instance.gameObject.activeSelf)
        {
            cg.alpha -= Time.deltaTime;
        }

        UpdateStars();
        UpdateTutorial();
        UpdateCredits();

        // The undo button fades in or out at two alpha units per second, depending on whether an
        // undo is available.
        undoCg.alpha += (Solitaire.instance.CanUndo() ? 1 : -1) * Time.deltaTime * 2f;
    }
}
