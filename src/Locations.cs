/*
 * Shows the location map window. Every slot up to the saved Location index is unlocked and can be
 * picked, later slots show a padlock, and the active slot is outlined. Picking a slot stores it as
 * ActiveLocation and closes the window. Show hides the game's top and bottom bars and Close
 * restores them, while Update fades the window using t, the same way the chapter card does but
 * twice as fast.
 */
using UnityEngine;
using UnityEngine.UI;

public class Locations : MonoBehaviour
{

    public RectTransform frame;
    public Button close;
    public Button back;

    public LocationSlot[] locations;

    // Use this for initialization
    void Start()
    {
        cg = frame.GetComponent<CanvasGroup>();

        close.onClick.AddListener(Close);
        back.onClick.AddListener(Close);

        gameObject.SetActive(false);
    }

    CanvasGroup cg;
    public void Close()
    {
        closeWindow = true;

        GameField.instance.Sfx("btn", 1);
        GameField.instance.Sfx("window", 1);

        GameField.instance.topUI.gameObject.SetActive(true);
        GameField.instance.bottomUI.gameObject.SetActive(true);
    }

    public void Show()
    {
        GameField.instance.topUI.gameObject.SetActive(false);
        GameField.instance.bottomUI.gameObject.SetActive(false);

        GameField.instance.Sfx("window", 1);

        for (int i = 0; i < locations.Length; ++i)
        {
            // Copies the loop index so that each button's delegate keeps its own slot number.
            int id = i;

            locations[id].outline.SetActive(false);

            if (id <= Backend.GetInt("Location", 0))
            {
                locations[id].active.gameObject.SetActive(true);
                locations[id].inactive.gameObject.SetActive(false);
                locations[id].padlock.SetActive(false);
                locations[id].button.enabled = true;

                // Clears earlier listeners so that repeated Show calls do not stack handlers.
                locations[id].button.onClick.RemoveAllListeners();
                locations[id].button.onClick.AddListener(delegate ()
                {
                    foreach(var item in locations)
                    {
                        item.outline.SetActive(false);
                    }
                    locations[id].outline.SetActive(true);

                    Backend.SetInt("ActiveLocation", id);
                    Close();
                });
            }
            else
            {
                locations[id].active.gameObject.SetActive(false);
                locations[id].inactive.gameObject.SetActive(true);
                locations[id].padlock.SetActive(true);
                locations[id].button.enabled = false;
            }
        }
        // ActiveLocation must be a valid index into locations; a stored value past the end of the
        // array throws.
        locations[Backend.GetInt("ActiveLocation", 0)].outline.SetActive(true);

        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);

        cg.alpha = 0;
    }

    float t = 0;

    bool closeWindow = false;

    void Update()
    {
        // Escape closes the window as the close button does, bringing back the top and bottom bars.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();

        }

        cg.alpha = t * 2;

        if (closeWindow)
        {
            // At rate 4, alpha leaves full after about 0.1 s and reaches zero after about 0.225 s
            // in total.
            t -= Time.deltaTime * 4;
            if (t < 0)
            {
                gameObject.SetActive(false);
                t = 0;
            }
        }
        else
        {
            t += Time.deltaTime * 4;
            if (t > 0.9f) t = 0.9f;
        }
    }
}
