/*
 * Shows the board's stored items as slots and lets the player put one back on the board or buy an
 * extra slot with gems. Stored items live in one Backend string under the board prefix, separated
 * by semicolons. Each entry holds x, y, tile id, energy and an optional recharge end, separated by
 * commas. Show rebuilds every slot from that string; placing an item rewrites the string without
 * it, and buying a slot raises ExtraStorage and rebuilds the view. Update animates the fade and
 * scale and closes the window on Escape.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Storage : MonoBehaviour {
    /// <summary>
    /// Template slot, hidden in Start and cloned for each displayed slot.
    /// </summary>
    public StorageSlot slot;
    public RectTransform frame;
    public Transform container;
    public Button close, back;

    CanvasGroup cg;

    private float t;

    private bool closeWindow;

    // Use this for initialization
    void Start() {
        slot.gameObject.SetActive(false);
        cg = frame.GetComponent<CanvasGroup>();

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

        gameObject.SetActive(false);
    }

    public void Show(GameField field) {
        GameField.instance.Sfx("window");
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        // Old slots are destroyed so each Show rebuilds from the stored string.
        foreach (Transform tr in container) {
            Destroy(tr.gameObject);
        }
        var currentStorage = Backend.GetString(GameField.instance.boardPrefix + "Storage", "").Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);
        // Capacity is 5 plus the purchased extras, capped at 11.
        var newStorageSize = 5 + Backend.GetInt(GameField.instance.boardPrefix + "ExtraStorage", 0);
        if (newStorageSize > 11) newStorageSize = 11;
        
        // The loop runs from 0 to newStorageSize inclusive, so a capacity of 5 yields six slots;
        // indices beyond the stored entries become empty slots.
        for (int i = 0; i <= newStorageSize; i++) {
            StorageSlot ss = Instantiate(slot);
            ss.gameObject.SetActive(true);
            ss.transform.SetParent(container);
            ss.transform.localScale = Vector3.one;
            if (i < currentStorage.Length) {
                ss.buy.gameObject.SetActive(false);
                // Copied per iteration so each place handler removes its own entry.
                var curId = i;
                var inv = currentStorage[i].Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                ss.icon.sprite = field.FindTile(inv[2]).GetComponent<Image>().sprite;
                ss.icon.SetNativeSize();
                // Clicks are ignored while the window is fading out.
                ss.info.onClick.AddListener(() => {
                    if(closeWindow)
                        return;
                    field.ShowInfo(inv[2]);
                });
                ss.place.onClick.AddListener(() => {
                    if(closeWindow)
                        return;
                    // Spawns the item at its stored x and y; this local t is the returned tile,
                    // not the animation field.
                    var t = field.Spawn(int.Parse(inv[0]), int.Parse(inv[1]), inv[2]);
                    if (t != null) {
                        t.currentEnergy = int.Parse(inv[3]);
                        // The fifth field is optional; an empty value means no recharge is
                        // running.
                        t.rechargeEnd = inv.Length > 4 ? inv[4] : "";
                        if(!string.IsNullOrEmpty(t.rechargeEnd))
                            t.StartRecharge();
                        field.Tap(t.transform.parent.GetComponent<FieldButton>());
                        var result = "";
                        // Rebuilds the storage string from every entry except the placed one.
                        for (int j = 0; j < currentStorage.Length; j++) {
                            if(curId == j)
                                continue;
                            result += currentStorage[j] + ";";
                        }
                        Backend.SetString(GameField.instance.boardPrefix + "Storage", result);
                        closeWindow = true;
                        field.CheckOrders();
                    }
                    else {
                        field.Message("");
                    }
                    
                    
                });
            }
            else {
                ss.icon.gameObject.SetActive(false);
                ss.info.gameObject.SetActive(false);
                ss.buy.gameObject.SetActive(false);
                // Only the last slot offers a purchase, and only while capacity is below the cap
                // of 11.
                if (i == newStorageSize && newStorageSize < 11) {
                    // The price grows by 10 per extra: with no extras it is 25, with two it is 45.
                    int price = (Backend.GetInt(GameField.instance.boardPrefix + "ExtraStorage", 0) + 1) * 10 + 15;
                    ss.price.text = price.ToString();
                    ss.buy.gameObject.SetActive(true);
                    ss.buy.onClick.AddListener(() => {
                        if (Backend.GetInt("Gems", 0) >= price) {
                            Backend.SetInt(GameField.instance.boardPrefix + "ExtraStorage",
                                Backend.GetInt(GameField.instance.boardPrefix + "ExtraStorage", 0) + 1);
                            Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - price);
                            GameEvents.Event("spend_hard", price.ToString(), "storage", "");
                            // Rebuilds the slots with the new capacity, then forces t and alpha to
                            // full so the window does not replay its fade-in.
                            Show(field);
                            t = 1;
                            cg.alpha = 1;
                        }
                        else
                            Bank.Show(1);
                    });
                }
            }
        }

        // Height grows by 100 per four slots, using integer division: a capacity of 5 gives 350, a
        // capacity of 11 gives 450.
        frame.sizeDelta = new Vector2(frame.sizeDelta.x, 250 + (newStorageSize / 4) * 100);
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            closeWindow = true;
            GameField.instance.Sfx("window");
        }
        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f);
        cg.alpha = 2*t;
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
