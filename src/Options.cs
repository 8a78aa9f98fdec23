/*
 * Options window for a Unity UI: Start wires every button and slider listener once and hides the
 * object, Show fills the controls from stored preferences and reopens it, and Update animates the
 * frame's scale and fade. Close and the Escape key only set closeWindow; Update then shrinks the
 * frame and deactivates the object once the animation value drops below zero. Settings are saved
 * either through Unity PlayerPrefs (windowed mode, cursor) or through Backend keys (sound, music,
 * volumes, skip time, card back, cheats). Update also watches for a typed key sequence that flips
 * the stored cheat flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
    public RectTransform frame;
    public Button close;
    public Button back;
    public Button contactus;
    public Button vibrateOff;
    public Button vibrateOn;
    public Button musicOn;
    public Button musicOff;
    public Button soundOn;
    public Button soundOff;
    public Button restart;
    public Button endhand;
    public Button cursorOn;
    public Button cursorOff;
    /// <summary>
    /// Card-back choices; a button's index is the value written to the "back" key when it is
    /// clicked.
    /// </summary>
    public Button[] cover;

    public GameObject solitaireOptions;
    public GameObject gameOptions;
    public Slider sfxVolume;
    public Slider musicVolume;
    public Slider skipTime;
    public Text skipTimer;
    public GameObject cheatsOn;

    public Texture2D cursor;

    private CanvasGroup cg;
    /// <summary>
    /// Animation progress, kept between 0 and 0.9 by Update: it rises while open and falls while
    /// closing.
    /// </summary>
    private float t;
    private bool closeWindow;
    /// <summary>
    /// How many letters of the hidden key sequence have been typed so far; Show resets it to 0.
    /// </summary>
    private int cheats;

    public static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    
    public static void SendEmail() {
        string email = "info@game-studio.example";
        string subject = MyEscapeURL(LocalizedString.Localize("emailheader") + ". " + LocalizedString.Localize("emailid") + " " + Backend.GetDeviceID());
        string body = MyEscapeURL(LocalizedString.Localize("emaildevice") + " " + SystemInfo.deviceName + " " + SystemInfo.deviceModel + "\n\n" + LocalizedString.Localize("email"));
        // The subject carries the device ID and the body carries the device name and model; both
        // are escaped so spaces and the two newlines survive inside the link.
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    void Start(){
        cg = frame.GetComponent<CanvasGroup>();
        close.onClick.AddListener(Close);
        back.onClick.AddListener(Close);
        // Outside any scene whose name contains "menu" this returns to the menu; in the menu it
        // asks to quit instead. Close runs in both cases, before the quit dialog is answered.
        contactus.onClick.AddListener(delegate {
            if (!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("menu")) {
                Backend.instance.LoadScene("menu");
                GameField.UpdateMusic("menu");
            } else {
                GameField.instance.messageBox.Show(
                    "quit_header",
                    "quit",
                    delegate {
                        Application.Quit();
                    },
                    true
                );
            }
            Close();
        });

        // After confirmation, a scene whose name contains "homap" goes back to the menu; any other
        // scene ends the solitaire game with false. The empty delegate is the cancel action.
        endhand.onClick.AddListener(delegate {
            GameField.instance.messageBox.Show(
                "endgame",
                "endgame_text",
                delegate {
                    if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("homap")) {
                        Backend.instance.LoadScene("menu");
                    } else {
                        Solitaire.EndGame(false);
                    }
                },
                true,
                false,
                delegate {
                    
                }
            );
            Close();
        });

        restart.onClick.AddListener(delegate {
            GameField.instance.messageBox.Show(
                "restart",
                "restartlevel",
                delegate {
                    Solitaire.Restart();
                },
                true,
                false,
                delegate {
                    
                }
            );
            Close();
        });

        // This pair toggles the display mode: this button switches to a 1366x768 window and stores
        // windowed=1, and the other returns to 1920x1080 fullscreen. Only one button of the pair
        // is visible at a time.
        vibrateOff.onClick.AddListener(delegate {
            PlayerPrefs.SetInt("windowed", 1);
            Screen.SetResolution(1366, 768, false);
            vibrateOff.gameObject.SetActive(false);
            vibrateOn.gameObject.SetActive(true);
        });

        vibrateOn.onClick.AddListener(delegate {
            PlayerPrefs.SetInt("windowed", 0);
            GameField.instance.Sfx("btn");
            Screen.SetResolution(1920, 1080, true);
            vibrateOff.gameObject.SetActive(true);
            vibrateOn.gameObject.SetActive(false);
        });

        cursorOff.onClick.AddListener(delegate {
            // 1 - value flips a stored 0 to 1 and a 1 to 0, so each click toggles the custom
            // cursor.
            PlayerPrefs.SetInt("SystemCursor", 1 - PlayerPrefs.GetInt("SystemCursor"));
            SetCursor();
            cursorOn.gameObject.SetActive(PlayerPrefs.GetInt("SystemCursor") == 1);
            cursorOff.gameObject.SetActive(PlayerPrefs.GetInt("SystemCursor") == 0);
        });

        cursorOn.onClick.AddListener(delegate {
            // Both cursor buttons run the same flip handler, so they stay in step.
            cursorOff.onClick.Invoke();
        });

        // The NoSound key being present means sound is off; the Off button is the one shown while
        // sound is on. The music buttons below follow the same rule with NoMusic.
        soundOff.onClick.AddListener(delegate {
            GameField.instance.Sfx("btn");
            Backend.SetInt("NoSound", 1);
            soundOff.gameObject.SetActive(false);
            soundOn.gameObject.SetActive(true);
        });

        soundOn.onClick.AddListener(delegate {
            GameField.instance.Sfx("btn");
            Backend.DeleteKey("NoSound");
            soundOff.gameObject.SetActive(true);
            soundOn.gameObject.SetActive(false);
        });

        musicOff.onClick.AddListener(delegate {
            GameField.instance.Sfx("btn");
            Backend.SetInt("NoMusic", 1);
            musicOff.gameObject.SetActive(false);
            musicOn.gameObject.SetActive(true);
        });

        musicOn.onClick.AddListener(delegate {
            GameField.instance.Sfx("btn");
            Backend.DeleteKey("NoMusic");
            musicOff.gameObject.SetActive(true);
            musicOn.gameObject.SetActive(false);
        });

        skipTime.onValueChanged.AddListener(delegate(float val) {
            // Maps the slider to whole seconds: 0 gives 10, 0.5 gives 50 and 1 gives 90. Show
            // applies the inverse, (50 - 10) / 80 = 0.5.
            Backend.SetInt("SkipTime", (int)(val * 80.0f + 10.0f));
            skipTimer.text = Backend.GetInt("SkipTime", 0).ToString() + " " + LocalizedString.Localize("sshort");
        });

        sfxVolume.onValueChanged.AddListener(delegate(float volume) {
            // Volumes are stored as whole percentages; the cast truncates, so 0.999 becomes 99.
            Backend.SetInt("SfxVolume", (int)(volume * 100.0f));
        });

        musicVolume.onValueChanged.AddListener(delegate(float volume) {
            Backend.SetInt("MusicVolume", (int)(volume * 100.0f));
        });

        SetCursor();

        // Hides the window until Show is called; the listeners registered above stay attached.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A stored SystemCursor of 1 selects the cursor texture with its hotspot at the top-left
    /// corner; any other value passes null, which restores the platform's default cursor.
    /// </summary>
    void SetCursor() {
        AudioManager.Sfx("btn");
        Cursor.SetCursor(PlayerPrefs.GetInt("SystemCursor") == 1 ? cursor : null, Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Only starts the closing animation; Update deactivates the object later.
    /// </summary>
    void Close() {
        closeWindow = true;
        GameField.instance.Sfx("btn");
        GameField.instance.Sfx("window");
    }

    void UpdateCovers() {
        for (int i = 0; i < cover.Length; i++) {
            // Tints the cover whose index equals the stored "back" value light green and makes all
            // the others fully transparent.
            cover[i].GetComponent<Image>().color = Backend.GetInt("back", 0) == i ? new Color(0.7F, 1, 0.7F) : new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// game selects the layout: "" is the menu (contact button shown, end-hand hidden), any other
    /// text shows game options and the end-hand button, and "solitaire" also shows solitaire
    /// options.
    /// </summary>
    public void Show(string game = "") {
        cheats = 0;
        cheatsOn.SetActive(Backend.GetInt("Cheats", 0) == 1);
        UpdateCovers();
        for (int i = 0; i < cover.Length; i++) {
            // A per-iteration copy, so each click handler keeps its own index instead of the final
            // loop value.
            int id = i;
            // Show can run many times, so old handlers are dropped first; otherwise clicks would
            // stack calls, each one holding an older game value.
            cover[id].onClick.RemoveAllListeners();
            cover[id].onClick.AddListener(delegate {
                Backend.SetInt("back", id);
                UpdateCovers();
                if (game == "solitaire") {
                    Solitaire.UpdateCardsBack();
                }
            });
        }
        // Setting a slider's value can fire the onValueChanged listeners from Start, which write
        // the value back and refresh skipTimer.
        sfxVolume.value = Backend.GetInt("SfxVolume", 0) / 100.0f;
        musicVolume.value = Backend.GetInt("MusicVolume", 0) / 100.0f;
        skipTime.value = (Backend.GetInt("SkipTime", 0) - 10.0f) / 80.0f;
        skipTimer.text = Backend.GetInt("SkipTime", 0).ToString() + " " + LocalizedString.Localize("sshort");

        restart.gameObject.SetActive(false);
        endhand.gameObject.SetActive(game != "");
        contactus.gameObject.SetActive(game == "");
        solitaireOptions.SetActive(game == "solitaire");
        gameOptions.SetActive(!string.IsNullOrEmpty(game));
        GameField.instance.Sfx("window");
        vibrateOff.gameObject.SetActive(PlayerPrefs.GetInt("windowed") == 0);
        vibrateOn.gameObject.SetActive(PlayerPrefs.GetInt("windowed") != 0);
        cursorOn.gameObject.SetActive(PlayerPrefs.GetInt("SystemCursor") == 1);
        cursorOff.gameObject.SetActive(PlayerPrefs.GetInt("SystemCursor") == 0);

        musicOff.gameObject.SetActive(!Backend.HasKey("NoMusic"));
        musicOn.gameObject.SetActive(Backend.HasKey("NoMusic"));
        soundOff.gameObject.SetActive(!Backend.HasKey("NoSound"));
        soundOn.gameObject.SetActive(Backend.HasKey("NoSound"));

        // Restarts the opening animation from zero with the frame fully transparent.
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            closeWindow = true;
            GameField.instance.Sfx("window");
        }
        // Alpha is t * 2, so it reaches 1 when t is 0.5. At a rate of 2 per second, t goes from 0
        // to its 0.9 cap, and back, in 0.45 seconds.
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 0.8f;
        cg.alpha = t * 2;
        if (closeWindow) {
            t -= Time.deltaTime * 2.0f;
            if (t < 0) {
                gameObject.SetActive(false);
                t = 0;
            }
        } else {
            t += Time.deltaTime * 2.0f;
            if (t > 0.9f) {
                t = 0.9f;
            }
        }
        // Each check only accepts the next letter, so typing C, H, E, A, T, S in order advances
        // cheats to 6, and other keys in between do not reset it. Once it reaches 6, nothing more
        // happens until Show resets it.
        if ((cheats == 0) && Input.GetKeyDown(KeyCode.C)) {
            cheats++;
        }
        if ((cheats == 1) && Input.GetKeyDown(KeyCode.H)) {
            cheats++;
        }
        if ((cheats == 2) && Input.GetKeyDown(KeyCode.E)) {
            cheats++;
        }
        if ((cheats == 3) && Input.GetKeyDown(KeyCode.A)) {
            cheats++;
        }
        if ((cheats == 4) && Input.GetKeyDown(KeyCode.T)) {
            cheats++;
        }
        if ((cheats == 5) && Input.GetKeyDown(KeyCode.S)) {
            // Flips the stored cheat flag between 0 and 1 and updates its indicator.
            Backend.SetInt("Cheats", 1 - Backend.GetInt("Cheats", 0));
            cheatsOn.SetActive(Backend.GetInt("Cheats", 0) == 1);
            cheats++;
        }
    }
}
