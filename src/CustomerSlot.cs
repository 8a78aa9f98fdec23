/*
 * Shows one customer's panel: a portrait, up to slots.Length order icons, and a reward figure.
 * Order picks a random eligible tile and fills the next free slot, Serve switches on the "check"
 * image of the matching slot, and CheckOrderComplete counts those checks. Once every check is on,
 * it shows the complete button, moves the panel among its siblings and starts the colour pulse.
 * CompleteOrder sets hide so that Update fades the panel out and then runs the stored callback
 * once. Update also recomputes the reward text, the panel width and the fade-in scale on every
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class CustomerSlot : MonoBehaviour {
    public Image portrait;
    public Transform[] slots;
    public Text reward;
    public Image frame;
    public Image framegold;
    public Image framevip;
    public Image orderback;
    public Text lvl;
    public Text ordersLeft;
    public Image fill;
    public CanvasGroup slotContainer;
    public CanvasGroup ordersFrame;
    public GameObject coinIcon;
    public GameObject coinSlot;
    public GameObject xpIcon;
    public GameObject lvlObject;
    public GameObject rewardInfo;
    public GameObject avatarFrame;
    public GameObject rewardFrame;
    public GameObject locked;
    [HideInInspector]
    public SpriteCharacter character;
    [HideInInspector]
    public List<Tile> orders = new List<Tile>();
    /// <summary>
    /// Base reward summed from the price of each order added; GetReward applies the character
    /// multiplier on top of it.
    /// </summary>
    [HideInInspector]
    public int _reward = 0;
    public Button completeOrder;
    float animationFrame = 0;
    float animationSpeed;
    bool hide = false;
    bool happy = false;
    /// <summary>
    /// Callback stored by CompleteOrder; Update invokes it once when the fade reaches zero, then
    /// clears it.
    /// </summary>
    UnityAction evOnHide;

    /// <summary>
    /// Drives the green pulse in Update and also serves as the completion flag returned by
    /// OrderCompleted.
    /// </summary>
    bool animateColor = false;
    bool back = false;

    /// <summary>
    /// Makes Update show the happy sprite instead of idle; nothing in this class sets it back.
    /// </summary>
    public void Happy () {
        happy = true;
    }

    public void CompleteOrder (UnityAction _ev) {
        animationFrame = 0;

        hide = true;
        evOnHide = _ev;

        character.CompleteOrder();
    }

    /// <summary>
    /// Starts with every slot hidden and the container at alpha 0, so Update fades the panel in.
    /// </summary>
    void Awake() {
        if (xpIcon != null) xpIcon.SetActive(false);
        portrait.gameObject.SetActive(false);
        for (int i = 0; i < slots.Length; i++) {
            slots[i].gameObject.SetActive(false);
        }
        slotContainer.alpha = 0;
    }

    /// <summary>
    /// Resets colours, listeners and check marks, but only for the first orders.Count slots.
    /// </summary>
    public void ClearOrders () {
        animateColor = false;
        completeOrder.onClick.RemoveAllListeners();
        frame.color = Color.white;
        framegold.color = frame.color;
        if (framevip != null) framevip.color = frame.color; 
        orderback.color = Color.white;
        for (int i = 0; i < orders.Count; i++) {
            slots[i].transform.Find("check").GetComponent<Image>().enabled = false;
        }
    }

    public bool OrderCompleted () {
        return animateColor;
    }

    public bool CheckOrderComplete (GameField gf) {
        completeOrder.gameObject.SetActive(false);
        // A customer with no orders is never complete.
        if (orders.Count == 0) return false;

        int oComplete = 0;
        for (int i = 0; i < orders.Count; i++) {
            if (slots[i].transform.Find("check").GetComponent<Image>().enabled) oComplete++;
        }

        if (oComplete == orders.Count) {
            animateColor = true;
            completeOrder.gameObject.SetActive(true);
            // Clearing first keeps repeated checks from stacking listeners; the listener also
            // removes itself before calling gf.CompleteOrder, so a second click does nothing.
            completeOrder.onClick. RemoveAllListeners();
            completeOrder.onClick.AddListener(() => {
                Happy();
                completeOrder.onClick.RemoveAllListeners();
                gf.CompleteOrder(this);    
            });

            // Starts at 1 and adds one for each other sibling whose character is collectable; with
            // two such siblings this panel moves to index 3.
            int siblingIndex = 1;

            foreach(Transform t in transform.parent) {
                if (t.gameObject != gameObject && t.GetComponent<CustomerSlot>() != null && t.GetComponent<CustomerSlot>().character.collectable) {
                    siblingIndex++;
                }
            }

            transform.SetSiblingIndex(siblingIndex);

            gf.StartMoveCustomersArea();

            return true;
        } else {
            completeOrder.gameObject.SetActive(false);
        }

        return false;
    }

    public bool CanServe(Tile tile) {
        // Tiles with a bubble are never accepted; otherwise any order with the same name matches.
        if (tile.bubble != null) return false;
        return orders.Find(o => o.name == tile.name) != null;
    }

    public bool Serve(Tile tile) {
        for (int i = 0; i < orders.Count; i++) {
            // Marks the first order with that name, even if its check is already on.
            if (orders[i].name == tile.name) {
                slots[i].transform.Find("check").GetComponent<Image>().enabled = true;
                return true;
            }
        }
        return false;
    }

    public void RemoveOrders () {
        foreach (Tile o in orders) {
            o.gameObject.SetActive(false);
        }
        orders.Clear();
        ClearOrders();
        _reward = 0;
    }

    public void Order(GameField gf, Tile forceOrder = null) {
        hide = false;
        int lvl = Backend.GetInt("Lvl", 0);
        int location = Backend.GetInt(GameField.instance.boardPrefix + "Location", 0);

        List<Tile> potentialOrders = new List<Tile>();
        List<int> potentialRewards = new List<int>();

        int basedOnCoinReward = Backend.RemoteGetInt(gf.boardConfig + "CustomerPriceIncrease", 1);

        // Price restarts at 0 for each sequence and grows by the remote factor for every eligible
        // tile in it. With factor 1 and eligible tiles A, B and C, they cost 1, 2 and 3. Tiles
        // already ordered are skipped.
        foreach (MergeSequence sequence in gf.sequence) {
            int price = 0;
            foreach (Tile t in sequence.tiles) {
                if (t.availableForOrder && t.minLvlForOrder <= lvl && t.minLocation <= location && !orders.Contains(t)) {
                    price += basedOnCoinReward;
                    potentialOrders.Add(t);
                    potentialRewards.Add(price);
                }
            }
        }

        // A forced order replaces all candidates, priced as gf.OrderValue times the same factor.
        if (forceOrder != null) {
            potentialOrders.Clear();
            potentialOrders.Add(forceOrder);
            int price = gf.OrderValue(forceOrder.name) * basedOnCoinReward;
            potentialRewards.Clear();
            potentialRewards.Add(price);
        }

        Tile newOrder;
        
        // Nothing is added when no tile qualifies or every slot is used; orders.Count is the index
        // of the next free slot.
        if (potentialOrders.Count > 0 && orders.Count < slots.Length) {
            int random = UnityEngine.Random.Range(0, potentialOrders.Count);

            newOrder = potentialOrders[random];

            slots[orders.Count].gameObject.SetActive(true);
            slots[orders.Count].Find("icon").GetComponent<Image>().sprite = newOrder.GetComponent<Image>().sprite;
            slots[orders.Count].Find("icon").GetComponent<Image>().SetNativeSize();

            slots[orders.Count].Find("check").GetComponent<Image>().enabled = false;
            slots[orders.Count].GetComponent<Button>().onClick.RemoveAllListeners();
            slots[orders.Count].GetComponent<Button>().onClick.AddListener(() => {
                // Clicks do nothing while the tutorial is visible. Info is shown only when the
                // Tutorial key is -1, and developer mode also adds the item.
                if (Tutorial.instance.gameObject.activeSelf) return;
                
                if (Backend.GetInt("Tutorial", 0) == -1) {
                
                    gf.ShowInfo(newOrder.name);
                    
                    if (Backend.GetInt("DeveloperMode", 0) == 1) {
                        gf.AddItem(newOrder.name, false);
                    }
                }
            });

            // Added only after the slot is set up, because the slot index above is orders.Count.
            orders.Add(newOrder);
            _reward += potentialRewards[random];
        }
    }

    public int GetReward() {
        // The cast truncates: a base of 7 with multiplier 1.5 gives 10.
        return (int) (_reward * character.GetRewardMultiplier());
    }

    void Start () {
        // A panel without a character skips setup and keeps its Awake state.
        if (character == null) return;
        
        locked.SetActive(false);
        animationFrame = UnityEngine.Random.Range(0, character.idle.Length-1);
        animationSpeed = UnityEngine.Random.Range(0.8f, 1.2f) * (UnityEngine.Random.Range(0, 100) > 50 ? 1 : -1);
        portrait.sprite = character.idle[(int) animationFrame];
        portrait.gameObject.SetActive(true);
        
        if (character.collectable) {
            // Only collectable characters get a clickable portrait; it opens Tasks with a callback
            // that calls ApplyStar.
            portrait.gameObject.AddComponent<Button>().onClick.AddListener(() => {
                if (Tutorial.instance.gameObject.activeSelf) return;

                Tasks.instance.Show(() => {
                    GameField.instance.ApplyStar();
                });
            });
        }

        // Scale starts at zero; Update grows it together with the container's alpha.
        slotContainer.transform.localScale = Vector3.zero;
    }

    void Update () {
        if (animateColor) {
            // delta runs from 0 to 0.3, so red and blue swing between 0.5 and 0.8 with green at 1.
            // The pulse repeats about every 1.57 seconds.
            float delta = Mathf.Abs(Mathf.Sin(Time.time * 2)) * 0.3f;
            frame.color = new Color(0.5f + delta, 1, 0.5f + delta);
            framegold.color = frame.color;
            orderback.color = frame.color;
            if (framevip != null) framevip.color = frame.color;
        }

        // These frames and the level object are hidden again on every frame.
        framegold.gameObject.SetActive(false);
        if (framevip != null) framevip.gameObject.SetActive(false);
        frame.gameObject.SetActive(false);
        lvlObject.SetActive(false);

        reward.text = "+" + GetReward().ToString();

        if (!happy) {
            portrait.sprite = character.idle[0];
        } else {
            portrait.sprite = character.happy[0];
        }

        rewardFrame.SetActive(!character.collectable);

        // Width grows by 200 per order: one order gives 465, three give 865, and none gives 265.
        GetComponent<RectTransform>().sizeDelta = new Vector2(465 + 200 * (orders.Count - 1), 225);
            ordersFrame.GetComponent<RectTransform>().sizeDelta = new Vector2(240 + 200 * (orders.Count - 1), 222);

        float prevAlpha = slotContainer.alpha;
        float prevOAlpha = ordersFrame.alpha;

        if (!hide) {
            // Alpha changes by 2 per second, so a full fade takes half a second.
            slotContainer.alpha += Time.deltaTime * 2;

            if (orders.Count > 0) ordersFrame.alpha += Time.deltaTime * 2;
            else ordersFrame.alpha -= Time.deltaTime * 2;
        } else {
            // Collectable customers keep their portrait and only fade the orders frame; others
            // fade the whole container. The callback fires when alpha stops at exactly 0.
            if (character.collectable) {
                if (ordersFrame.alpha > 0) {
                    ordersFrame.alpha -= Time.deltaTime * 2;
                    if (ordersFrame.alpha == 0) {
                        if (evOnHide != null) {
                            evOnHide.Invoke();
                            evOnHide = null;
                        }
                    }
                }
            } else {
                slotContainer.alpha -= Time.deltaTime * 2;
                if (slotContainer.alpha == 0) {
                    if (evOnHide != null) {
                        evOnHide.Invoke();
                        evOnHide = null;
                    }
                }
            }
        }

        // Scale follows alpha only while alpha is changing; the container reaches 1.1 at full
        // alpha.
        if (prevOAlpha != ordersFrame.alpha) ordersFrame.transform.localScale = Vector3.one * ordersFrame.alpha * 1;
        if (prevAlpha != slotContainer.alpha) slotContainer.transform.localScale = Vector3.one * slotContainer.alpha * 1.1f;
    }
}
