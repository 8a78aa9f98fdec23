/*
 * Opens a window that lists each tile of a merge chain in order and highlights the chosen item. A
 * second row shows either what that item produces or which generators yield its chain. Show
 * rebuilds both rows from the hidden slot template on each opening. Update animates scale and fade
 * from t, and closeWindow reverses that animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfo : MonoBehaviour
{
    public ItemInfoSlot slot;
    public RectTransform frame;

    public Transform container;
    public Transform container1;


    public Button close;
    public Button back;
    public Text title;
    public Text creates;

    CanvasGroup cg;
    float t;

    void Start()
    {
        slot.gameObject.SetActive(false);
        cg = frame.GetComponent<CanvasGroup>();
        close.onClick.AddListener(() => {
            closeWindow = true;
            GameField.instance.Sfx("window", 1);
            GameField.instance.Sfx("btn", 1);

        });
        back.onClick.AddListener(()=> {
            closeWindow = true;
            GameField.instance.Sfx("window", 1);
            GameField.instance.Sfx("btn", 1);
        });

        gameObject.SetActive(false);
    }

    public void Show(GameField field, MergeSequence sequence, string itemName)
    {
        GameField.instance.Sfx("window", 1);
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        // Clears the slots left from the previous opening, so each Show starts from empty rows.
        foreach (Transform tr in container)
        {
            Destroy(tr.gameObject);
        }
        foreach (Transform tr in container1)
        {
            Destroy(tr.gameObject);
        }



        title.text = LocalizedString.Localize(sequence.name);

        // The player's level filters which produced tiles are listed below.
        int lvl = Backend.GetInt("Lvl", 0);
        for (int i = 0; i < sequence.tiles.Length; i++)
        {
            ItemInfoSlot newSlot = Instantiate(slot);
            newSlot.gameObject.SetActive(true);
            newSlot.transform.SetParent(container);
            newSlot.transform.localScale = Vector3.one;


            // Only the tile whose name equals itemName gets the tint and fills the second row; if
            // none matches, that row stays empty and the creates label keeps its previous text.
            if (sequence.tiles[i].name==itemName)
            {
                newSlot.frame.color = new Color(0.5f, 0.5f, 0.8f);
                // A tile with contents counts as a producer unless its tileName is card or chest;
                // those, and tiles with no contents, instead list the generators that create the
                // chain.
                if (sequence.tiles[i].container.Length>0 && sequence.tiles[i].tileName!="card" && sequence.tiles[i].tileName != "chest")
                {

                    creates.text = LocalizedString.Localize("creates");
                    List<string> list = new List<string>();
                    // Each produced name appears once, tiles above the player's level are skipped,
                    // and at most eight are shown; for example, twelve distinct eligible tiles
                    // show only the first eight in container order.
                    foreach (Tile t in sequence.tiles[i].container)
                    {
                        if (list.Contains(t.name))
                            continue;
                        if (t.minLvlForOrder> lvl)
                            continue;
                        if (list.Count >= 8)
                            continue;
                        list.Add(t.name);

                        ItemInfoSlot othersl = Instantiate(slot);
                        othersl.gameObject.SetActive(true);
                        othersl.transform.SetParent(container1);
                        othersl.transform.localScale = Vector3.one;
                        othersl.icon.sprite = t.GetComponent<Image>().sprite;
                        othersl.icon.SetNativeSize();
                        othersl.back.gameObject.SetActive(false);
                        // Unfound tiles show the unknown marker instead of the icon; found tiles
                        // hide the marker.
                        if (Backend.GetInt("Found" + t.name, 0) != 1)
                        {
                            othersl.icon.gameObject.SetActive(false);
                        }
                        else
                        {
                            othersl.unknown.SetActive(false);
                        }
                    }
                }
                else
                {
                    creates.text = LocalizedString.Localize("createdfrom");
                    // Generator type names for the chain come from the field, and each name is
                    // resolved to a sample tile; names with no tile are skipped, and duplicates
                    // are shown once.
                    List<string> generatorTypes = field.FindGenerator(sequence.name, true);
                    List<string> list = new List<string>();
                    foreach (string s in generatorTypes)
                    {
                        Tile t = field.FindAnyGeneratorOfType(s);
                        if (t == null)
                            continue;
                        if (list.Contains(t.name))
                            continue;
                        list.Add(t.name);

                        ItemInfoSlot othersl = Instantiate(slot);
                        othersl.gameObject.SetActive(true);
                        othersl.transform.SetParent(container1);
                        othersl.transform.localScale = Vector3.one;
                        othersl.icon.sprite = t.GetComponent<Image>().sprite;
                        othersl.icon.SetNativeSize();
                        othersl.back.gameObject.SetActive(false);
                        if (Backend.GetInt("Found" + t.name, 0) != 1)
                        {
                            othersl.icon.gameObject.SetActive(false);
                        }
                        else
                        {
                            othersl.unknown.SetActive(false);
                        }
                    }
                }




            }

            // Levels are one-based, so the first tile of the chain is labeled 1.
            newSlot.lvl.text = (i+1).ToString();
            newSlot.icon.sprite = sequence.tiles[i].GetComponent<Image>().sprite;
            newSlot.icon.SetNativeSize();
            if (Backend.GetInt("Found" + sequence.tiles[i].name, 0) != 1)
            {
                newSlot.icon.gameObject.SetActive(false);
            }
            else
            {
                newSlot.unknown.SetActive(false);
            }

        }
    }
    void Update()
    {
        // Escape closes the window like the buttons do, but plays only the window sound.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            closeWindow = true;
            GameField.instance.Sfx("window", 1);
        }


        // Uses the same easing as the reward popup with a 0.5 factor; t rises at two per second to
        // a 0.9 cap, and when closing it falls until below zero, which deactivates the window.
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 0.5f;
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
            {
                t = 0.9f;
            }
        }
    }

    bool closeWindow;
}
