/*
 * Drives a dialogue panel that shows one line of text at a time, with the speaking character's
 * portrait and emotion. Say fills in the text and name and picks which character objects, and
 * which emotion child under each, are active. It also wires the next and skip buttons to a
 * callback that continues the conversation. Show resets everything and hides the panel. Once skip
 * has been pressed, later Say calls with a callback run it straight away, so the rest of the
 * dialogue passes without being displayed until Show clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Talk : MonoBehaviour {
    /// <summary>
    /// Assigned in Start.
    /// </summary>
    public static Talk instance;
    public RectTransform frame;
    public Button skip, next;
    public Text nameLeft, nameRight;
    public Text text;
    /// <summary>
    /// Character objects are matched by their GameObject name against lower-cased uids; their
    /// children are emotion poses.
    /// </summary>
    public GameObject[] characters;
    public GameObject nameLeftObject;
    public GameObject nameRightObject;
    CanvasGroup cg;

    private float t;

    private bool closeWindow;

    /// <summary>
    /// Set by the skip button and cleared only by Show.
    /// </summary>
    private bool skipAll;

    // Use this for initialization
    void Start() {
        instance = this;
        cg = frame.GetComponent<CanvasGroup>();
        gameObject.SetActive(false);
    }

    public void Close() {
        closeWindow = true;
        GameField.instance.Sfx("btn");
        GameField.instance.Sfx("window");
    }

    /// <summary>
    /// Resets rather than displays: it hides the panel immediately and deactivates every active
    /// character and emotion pose, leaving a clean state for the next Say.
    /// </summary>
    public void Show() {
        closeWindow = true;
        t = 0;
        gameObject.SetActive(false);
        cg.alpha = 0;
        skipAll = false;
        foreach (GameObject go in characters) {
            if (go.gameObject.activeSelf) {
                foreach (Transform emotion in go.transform) {
                    if (emotion.gameObject.activeSelf) {
                        emotion.gameObject.SetActive(false);
                    }
                }
            }
        }
        foreach (GameObject go in characters) {
            if (go.activeSelf) {
                go.SetActive(false);
            }
        }
    }

    public void Say(CharacterData character, string emotionUid, string textKey, string collocutorUid = null,
        string nameKey = null,
        string collocutorEmotionUid = null, string emotionAnimationUid = null, bool isPlayAnimation = true, bool isShowCloud = true,
        System.Action action = null) {
        closeWindow = false;
        gameObject.SetActive(true);
        // Uids are lower-cased before being compared with character object names.
        var uid = character.uid.ToLower();
        if (collocutorEmotionUid != null) collocutorEmotionUid = collocutorEmotionUid.ToLower();
        if (collocutorUid != null) collocutorUid = collocutorUid.ToLower();
        var isPrincess = uid == "princess";

        // During a skip the callback runs before any text or portrait is set; with no callback,
        // the line is still shown.
        if (skipAll && action != null) {
            action();
            return;
        }

        // A spec: prefix is stripped so the remainder names an emotion child.
        emotionUid = emotionUid.Replace("spec:", "");
        if (collocutorEmotionUid != null)
            collocutorEmotionUid = collocutorEmotionUid.Replace("spec:", "");

        // Listeners are replaced on each line so only the current callback is wired.
        skip.onClick.RemoveAllListeners();
        skip.onClick.AddListener(() => {
            skipAll = true;
            if (action != null) {
                closeWindow = true;
                action();
            }

            // Both handlers capture the same action variable, so clearing it here makes the
            // callback run at most once across both buttons and repeated clicks.
            action = null;
        });
        skip.gameObject.SetActive(false);
        next.onClick.RemoveAllListeners();
        next.onClick.AddListener(() => {
            if (action != null) {
                closeWindow = true;
                action();
            }

            action = null;
        });

        GameField.instance.Sfx("window");
        text.text = LocalizedString.Localize(textKey);
        nameLeft.text = LocalizedString.Localize(character.localizedNameKey);
        nameRight.text = LocalizedString.Localize(character.localizedNameKey);
        if (nameKey != null) {
            nameRight.text = LocalizedString.Localize(nameKey);
            nameLeft.text = LocalizedString.Localize(nameKey);
        }

        // The name plate sits on the left only for the princess, and on the right for everyone
        // else.
        nameRightObject.SetActive(!isPrincess);
        nameLeftObject.SetActive(isPrincess);
        // drwatson and sherlock deactivate each other before the loop below, which can still
        // re-enable the other one if it is the collocutor.
        if (uid == "drwatson") {
            foreach (GameObject go in characters) {
                if (go.name == "sherlock") {
                    go.SetActive(false);
                }
            }
        }

        if (uid == "sherlock") {
            foreach (GameObject go in characters) {
                if (go.name == "drwatson") {
                    go.SetActive(false);
                }
            }
        }

        foreach (GameObject go in characters) {
            if (go.name == uid || go.name == collocutorUid) {
                go.SetActive(true);
                Transform showedEmo = null;
                foreach (Transform emotion in go.transform) {
                    // The speaker uses emotionUid; the collocutor uses collocutorEmotionUid,
                    // falling back to emotionUid when none is given. A child named after
                    // emotionAnimationUid also matches; when several match, only the last one
                    // stays active.
                    if ((emotion.name == (go.name == uid || collocutorEmotionUid == null ? emotionUid : collocutorEmotionUid).ToLower()) || ((emotionAnimationUid != null) && (emotion.name == emotionAnimationUid.ToLower()))) {
                        emotion.gameObject.SetActive(true);
                        showedEmo = emotion;
                    }
                }

                foreach (Transform emotion in go.transform) {
                    if (emotion != showedEmo) {
                        emotion.gameObject.SetActive(false);
                    }
                }

                // With no matching pose, the child named default is shown.
                if (showedEmo == null) {
                    foreach (Transform emotion in go.transform) {
                        if (emotion.name == "default") {
                            emotion.gameObject.SetActive(true);
                            break;
                        }
                    }
                }
            }
        }
    }

    void Update() {
        // Scale is the eased progress times 0.8, and alpha reaches full once t passes 0.5.
        frame.transform.localScale = Vector3.one * (GameField.easeInOutBack(t) * 0.8f);
        cg.alpha = t * 2;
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
