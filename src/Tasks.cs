/*
 * Shows the current chapter and mission from ScriptParser: covers loaded from Resources, a
 * progress bar and percentage, the task text and a checkbox per action. Show fills everything in.
 * When given a callback, Show makes the OK button spend one board coin to run it; without one, OK
 * just closes. Update fades and scales the panel and closes it on Escape, and IsVisible lets other
 * code ask whether the panel is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tasks : MonoBehaviour {
    public static Tasks instance;
    /// <summary>
    /// True while the instance exists and its object is active, which includes the fade-out.
    /// </summary>
    public static bool IsVisible() {
        if (instance != null && instance.gameObject.activeSelf) {
            return true;
        }
        return false;
    }

    public RectTransform frame;
    public Button close, back, ok;
    public Text missionTask;
    public Text chapterNumber;
    public Text chapterTitle;
    public Text chapterProgress;
    public Image chapterCover, missionCover, investigationProgress;
    public GameObject[] checkboxBg;
    public GameObject[] checkbox;
    public GameObject hand;
    public Text coins;
    public GameObject star, starTo;
    public Transform topUI;
    CanvasGroup cg;

    private float t;

    private bool closeWindow;

    // Use this for initialization
    void Start() {
        instance = this;
        cg = frame.GetComponent<CanvasGroup>();
        close.onClick.AddListener(Close);
        back.onClick.AddListener(Close);
        gameObject.SetActive(false);
        // On screens narrower than 0.6 width to height, the top bar moves down 100 units.
        if ((float) Camera.main.pixelWidth / (float) Camera.main.pixelHeight < 0.6f) {
            topUI.localPosition += Vector3.down*100;
        }
    }

    void Close() {
        closeWindow = true;
        GameField.instance.Sfx("btn");
        GameField.instance.Sfx("window");
    }

    public void Show(UnityEngine.Events.UnityAction _ev = null) {
        coins.text = Backend.GetInt(GameField.instance.boardPrefix + "Coins",0).ToString();
        // Back is disabled and close hidden while the panel is shown, leaving OK or Escape as the
        // way out.
        back.enabled = false;
        close.gameObject.SetActive(false);
        // The pointing hand stays until a paid apply sets TutorialStars.
        hand.SetActive(Backend.GetInt("TutorialStars", 0) == 0);
        GameField.instance.Sfx("window");
        // The resource folder comes from the two-digit season and chapter: season 1, chapter 3
        // gives Chapters/s01c03.
        var chapterBundleUid = "s" + ScriptParser.instance.GetSeason().ToString("D2") + "c" +
                               ScriptParser.instance.GetChapter().ToString("D2");
        var folderPath = "Chapters/" + chapterBundleUid;
        Texture2D chapterBg = Resources.Load(folderPath + "/ChapterCover") as Texture2D;
        if (chapterBg != null) {
            chapterCover.sprite = Sprite.Create(chapterBg, new Rect(0.0f, 0.0f, chapterBg.width, chapterBg.height),
                new Vector2());
        }

        // Mission covers are numbered from 1, so mission index 0 loads Mission_1.
        Texture2D missionBg = Resources.Load(folderPath + "/Mission_" + (ScriptParser.instance.GetCurrentMission() + 1)) as Texture2D;
        if (missionBg != null) {
            missionCover.sprite = Sprite.Create(missionBg, new Rect(0.0f, 0.0f, missionBg.width, missionBg.height),
                new Vector2());
        }

        // The integer percent truncates: mission 3 of 8 gives 300/8 = 37, a fill of 0.37 and a
        // label of 37%.
        var percent = ScriptParser.instance.GetCurrentMission() * 100 / ScriptParser.instance.GetMaxMissions();
        investigationProgress.fillAmount = percent / 100f;
        chapterProgress.text = percent.ToString() + "%";

        // The chapter number is shown one higher than GetChapter returns.
        chapterNumber.text = LocalizationLoader.Localize("chapternumber") + (ScriptParser.instance.GetChapter() + 1);
        chapterTitle.text =
            LocalizationLoader.Localize(ScriptParser.instance.GetCurrentChapterTitle());
        missionTask.text = LocalizationLoader.Localize(ScriptParser.instance.GetCurrentMissionTask());

        foreach (GameObject go in checkboxBg) {
            go.SetActive(false);
        }

        var actionCount = ScriptParser.instance.GetCurrentMissionActionCount();
        var currentActions = ScriptParser.instance.GetCompleteActionsCount();
        // Checkboxes appear only for missions with more than one action, and the first
        // currentActions of them are ticked; checkboxBg and checkbox need at least actionCount
        // entries.
        if (actionCount > 1) {
            for (int i = 0; i < actionCount; i++) {
                checkboxBg[i].SetActive(true);
                checkbox[i].SetActive(i < currentActions);
            }
        }

        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        ok.enabled = true;
        ok.onClick.RemoveAllListeners();
        if (_ev != null) {
            ok.onClick.AddListener(() => {
                // Applying needs a coin: OK is disabled at once so a second tap cannot spend
                // twice, then the coin is deducted and the callback runs before closing.
                if (Backend.GetInt(GameField.instance.boardPrefix + "Coins",0) > 0) {
                    ok.enabled = false;
                    coins.text = (Backend.GetInt(GameField.instance.boardPrefix + "Coins",0) - 1).ToString();
                    GameField.instance.Sfx("missionapply");
                    Backend.SetInt(GameField.instance.boardPrefix + "Coins",
                        Backend.GetInt(GameField.instance.boardPrefix + "Coins",0) - 1);
                    _ev();
                    Close();
                    // Marks the tutorial stages as done after the first paid apply.
                    Backend.SetInt("TutorialStars", 1);
                    Backend.SetInt("Tutorial",-1);
                    
                }
                else {
                    // Without coins, the panel closes and a how-to-play message is shown instead.
                    closeWindow = true;
                        GameField.instance.messageBox.Show("howtoplay", "howtoplay3", delegate {
                        
                    }, false, false);
                }
            });
        }
        else
            ok.onClick.AddListener(Close);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            closeWindow = true;
            GameField.instance.Sfx("window");
        }
        // Scale follows the eased progress t, and alpha reaches full once t passes 0.5.
        frame.transform.localScale = Vector3.one * (1.3f * GameField.easeInOutBack(t) + 1) * 0.8f;
        cg.alpha = 2 * t;
        if (closeWindow) {
            t -= Time.deltaTime * 2;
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
