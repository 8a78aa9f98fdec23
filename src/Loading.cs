/*
 * Keeps one loading overlay alive across scenes and reports whether it is showing and whether its
 * play/quit menu is open. Awake keeps the first instance and destroys later copies before any
 * buttons are wired, so only the surviving object gets listeners. Play only hides the menu, and
 * quit asks for confirmation through the message box before the application exits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Loading : MonoBehaviour
{
    
    public static Loading instance;
    public CanvasGroup canvas;
    public GameObject icon;

    public GameObject menu;
    public Button play;
    public Button quit;

    public MessageBox messageBox;

    public Image logo;
    public Image back;
    public Image sherlock;

    public GameObject version;

    /// <summary>
    /// Any alpha above zero counts as visible, so an overlay that is partly faded still reports
    /// true.
    /// </summary>
    public static bool Visible()
    {
        if (Loading.instance != null && Loading.instance.canvas.alpha > 0f)
            return true;
        return false;
    }
    public static bool MenuActive()
    {
        return Loading.instance != null && Loading.instance.menu.activeSelf;
    }

    public void BlackLoading()
    {
        version.SetActive(false);
        logo.color = Color.black;
        back.color = Color.black;
        sherlock.color = Color.black;
        sherlock.gameObject.SetActive(false);
        logo.gameObject.SetActive(false);
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        play.onClick.AddListener(delegate
        {
            menu.SetActive(false);
        });
        quit.onClick.AddListener(delegate
        {
            messageBox.Show("quit_header", "quit", delegate
            {
                Application.Quit();
            }, true, false, null);
        });
        menu.SetActive(false);
    }

    void Update()
    {
        if (icon.gameObject.activeSelf)
        {
            // The angle grows by 180 degrees per second of game time, which is one clockwise turn
            // every two seconds.
            icon.transform.localEulerAngles = new Vector3(0, 0, -Time.time * 180.0f);
        }
    } // Update
}
