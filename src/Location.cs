/*
 * Runs one renovation scene. Start loads each child upgrade's saved state, sets their prices and
 * spawns a paintbrush marker for each one. UpdateLocation, called from outside every frame, shows
 * or hides the markers, closes the selected frame when renovating stops, and eases the scene
 * toward its play pose or its browsing pose. Drag moves the browsing target sideways, ShowFrame
 * centers the target on a chosen marker, and UpdateMapNotification raises the map flag when an
 * upgrade that has not been bought is affordable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Location : MonoBehaviour
{
    public int startPrice = 50;
    public int priceIncrease = 10;
    public float priceIncreasePower = 1f;

    public Vector3 playOffset;
    public Vector3 playScale;

    public Paintbrush paintbrush;

    public CanvasGroup renovationArea;

    public Image effect;

    LocationUpgrade[] upgrades;

    List<Paintbrush> pbList;

    Vector3 startOffset;
    Vector3 startScale;

    public GameObject scrollArea;

    public GameObject left;
    public GameObject right;

    void Awake()
    {
        upgrades = transform.GetComponentsInChildren<LocationUpgrade>();
    }

    void Start()
    {
        // Remote values keyed by the object's name replace the inspector values; a second pair,
        // keyed with an underscore, is read further down.
        startPrice = Backend.RemoteGetInt(name + "StartPrice", startPrice);
        priceIncrease = Backend.RemoteGetInt(name + "PriceIncrease", priceIncrease);

        effect.gameObject.SetActive(false);
        paintbrush.gameObject.SetActive(false);
        if (scrollArea != null) scrollArea.AddComponent<ScrollArea>().SetLocation(this);

        startOffset = transform.localPosition;
        startScale = transform.localScale;

        foreach (var _upgrade in upgrades)
        {
            _upgrade.LoadState(this);
        }
        foreach (var _upgrade in upgrades)
        {
            _upgrade.Init();
        }

        pbList = new List<Paintbrush>();
        paintbrush.gameObject.SetActive(false);

        // For example, startPrice 50 with ActiveLocation 2 gives a first price of 150.
        int price = startPrice * (Backend.GetInt(GameField.instance.boardPrefix + "ActiveLocation", 0) + 1);
        
        price = Backend.RemoteGetInt(name + "_StartPrice", price);
        priceIncrease = Backend.RemoteGetInt(name + "_PriceIncrease", priceIncrease);
        foreach (var _upgrade in upgrades)
        {
            Paintbrush pb = Instantiate(paintbrush);
            pb.gameObject.SetActive(true);
            pb.transform.SetParent(transform);
            pb.transform.localScale = Vector3.one*1.5f;

            // The price is rounded down to a multiple of ten, with a minimum of 10: 157 becomes
            // 150 and 7 becomes 10.
            int p = price;
            p = (p / 10);
            p = p * 10;
            if (p < 10) p = 10;

            _upgrade.price = p;

            pb.Init(this, _upgrade);

            // Each following upgrade, in child order, costs priceIncrease more before rounding:
            // with an increase of 10 the prices are 150, 160, 170.
            price += priceIncrease;

            pbList.Add(pb);
        }
    }

    public int UpgradesCount()
    {
        return upgrades.Length;
    }

    Paintbrush pb;
    Paintbrush active;

    float minX;
    float maxX;

    public void Drag(float dx)
    {
        if (active == null)
        {
            // Screen pixels are scaled to a reference width of 1024, so a drag of half the screen
            // moves the target 512 units. The drag has no effect while a marker is selected.
            startOffset += Vector3.right * dx * 1024 / Camera.main.pixelWidth;
        }
    }

    public void ShowFrame(Paintbrush pb)
    {
        active = pb;

        if (active != null)
        {
            active.ShowFrame(true);

            // Moves the target opposite to the marker's local x so that the marker ends up
            // centered; y is kept.
            startOffset = new Vector2(-active.transform.localPosition.x, startOffset.y);

            // Opening a marker clears the map notification flag.
            Backend.SetInt(GameField.instance.boardPrefix + "MapNotification", 0);
        }
    }

    /// <summary>
    /// Walks the whole requirement tree and returns true only if every upgrade in it has a chosen
    /// variant, meaning Active is not -1.
    /// </summary>
    bool CheckRequiredUpgraded(LocationUpgrade _upgrade)
    {
        foreach (var item in _upgrade.required)
        {
            if (item.Active() == -1) return false;
            foreach (var it in item.required)
            {
                if (it.Active() == -1 || !CheckRequiredUpgraded(it)) return false;
            }
        }

        return true;
    }

    int prevCoins;

    public void UpdateMapNotification()
    {
        // The upgrades are scanned only when the coin count has changed since the last check.
        // prevCoins starts at 0, so a board with 0 coins is never scanned.
        if (prevCoins != Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0))
        {
            prevCoins = Backend.GetInt(GameField.instance.boardPrefix + "Coins", 0);
            foreach (var _upgrade in upgrades)
            {
                if (_upgrade.Active() == -1 && CheckRequiredUpgraded(_upgrade) && _upgrade.price <= prevCoins)
                {
                    Backend.SetInt(GameField.instance.boardPrefix + "MapNotification", 1);
                    return;
                }
            }
        }

        return;
    }

    public void HideFrames()
    {
        active = null;

        // pbList is null until Start has run, so this method can safely be called earlier.
        if (pbList == null) return;
        foreach (var pb in pbList)
        {
            pb.ShowFrame(false);
            pb.frame.gameObject.SetActive(false);
        }

    }

    public bool IsShowingFrame()
    {
        foreach (var pb in pbList)
        {
            if (pb.IsShowFrame()) return true;
        }

        return false;
    }

    public void UpdateLocation(GameField gf)
    {
        if (pbList == null) return;

        UpdateMapNotification();

        foreach (var pb in pbList)
        {
            // A marker shows only while renovating, not while playing, and only when no marker is
            // selected.
            pb.ShowPB(!gf.IsPlaying() && active == null && gf.IsRenovating());

            if (pb.IsShowFrame())
            {
                // The selected frame closes when renovating stops, or when the renovation-play
                // tutorial is unfinished and the board prefix is empty.
                if (!gf.IsRenovating() || (Backend.GetInt("TutorialRenovationPlay", 0) == 0 && string.IsNullOrEmpty(gf.boardPrefix)))
                {
                    pb.ShowFrame(false);
                    active = null;
                }
            }
        }

        if (gf.IsPlaying())
        {
            // Lerping by a fraction that depends on the frame moves closer on every frame without
            // a fixed duration.
            transform.localPosition = Vector3.Lerp(transform.localPosition, playOffset, Time.deltaTime * 5);
            transform.localScale = Vector3.Lerp(transform.localScale, playScale, Time.deltaTime * 4);

            active = null;
            foreach (var pb in pbList)
            {
                pb.ShowFrame(false);
            }
        }
        else
        {
            // Steps of 2 units push the scene until its left edge is at or beyond the left screen
            // edge and its right edge reaches the right one. startOffset follows each step so the
            // eased target stays inside those bounds. The positions are compared with the camera's
            // pixel width, so they are read as screen pixels.
            while(left.transform.position.x > 0)
            {
                transform.localPosition += Vector3.left * 2;
                startOffset = transform.localPosition;
            }
            while (right.transform.position.x < Camera.main.pixelWidth)
            {
                transform.localPosition += Vector3.right * 2;
                startOffset = transform.localPosition;
            }

            transform.localPosition = Vector3.Lerp(transform.localPosition, startOffset, Time.deltaTime * 10);
            transform.localScale = Vector3.Lerp(transform.localScale, startScale, Time.deltaTime * 5);
        }

        if (scrollArea != null) scrollArea.SetActive(!gf.IsPlaying());
    }

    void Update()
    {
    }
}
