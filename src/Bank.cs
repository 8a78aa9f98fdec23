/*
 * Runs the animated bank (shop) window. ShowBank fills the shop, no-ads and two SK panels, sizes
 * the scroll content to fit the panels that are shown, and picks a scroll target. Update then
 * scales and fades the frame in through t, glides the content toward that target once the pop-in
 * is done, refreshes the daily deal once a second and writes the SK countdown. Close, the two
 * buttons and Escape only set closeWindow; Update then runs t back down and deactivates the
 * object. Start hides the window, so the static Show or ShowBank is the way in.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Bank : MonoBehaviour
{
  public Button close;
  public Button back;
  public GameObject restore;
  public RectTransform frame;
  public Shop shop;
  public NoAds noads;
  public GameObject SK1;
  public GameObject SK2;
  public Text SKTimer1;
  public Text SKTimer2;
  public RectTransform content;
  public BundleSlot[] bundles;
  private CanvasGroup cg;
  /// <summary>
  /// Animation progress: it climbs to a cap of 0.9 while open and falls below 0 to close, and it
  /// drives both the frame scale and the alpha.
  /// </summary>
  private float t;
  private bool closeWindow;
  private float updateDailyDealTime;
  private float scrollTime;
  private bool scroll;
  /// <summary>
  /// Scroll position that Update eases the content toward; it is set only for offsets 0 and 1.
  /// </summary>
  private Vector3 targetOffset;

  public void Close()
  {
    // Only raises the flag; the window is deactivated later in Update, once t drops below zero.
    this.closeWindow = true;
    foreach (BundleSlot bundle in this.bundles)
      bundle.Close();
  }

  private void Start()
  {
    if ((UnityEngine.Object) this.restore != (UnityEngine.Object) null)
      this.restore.gameObject.SetActive(false);
    this.cg = this.frame.GetComponent<CanvasGroup>();
    this.close.onClick.AddListener((UnityAction) (() =>
    {
      this.Close();
      GameField.instance.Sfx("btn", 1f);
      GameField.instance.Sfx("window", 1f);
    }));
    this.back.onClick.AddListener((UnityAction) (() =>
    {
      this.Close();
      GameField.instance.Sfx("btn", 1f);
      GameField.instance.Sfx("window", 1f);
    }));
    // Inactive from the start, so Update does not run until ShowBank activates the object.
    this.gameObject.SetActive(false);
  }

  public static void Show(int offset)
  {
    GameField.instance.bankWindow1.ShowBank(offset);
  }

  public bool CanShowSK(int id)
  {
    // True only when no boardConfig is set, SKReady is 1, SKFinish is not 1 and SKBuy{id} is still
    // 0.
    return string.IsNullOrEmpty(GameField.instance.boardConfig) && Backend.GetInt("SKReady", 0) == 1 && (Backend.GetInt("SKFinish", 0) != 1 && Backend.GetInt("SKBuy" + (object) id, 0) == 0);
  }

  public void ShowBank(int offset)
  {
    // The extra scroll height is 2700 in normal play and 0 when a boardConfig is set.
    int extraHeight = 2700;
    if (!string.IsNullOrEmpty(GameField.instance.boardConfig))
      extraHeight = 0;
    // Setup runs only on a fresh open; a repeat call while the window is open keeps the panels and
    // size and only resets the scroll target.
    if (!this.gameObject.activeSelf)
    {
      this.t = 0.0f;
      this.cg.alpha = 0.0f;
      GameField.instance.Sfx("window", 1f);
      this.shop.Show(GameField.instance);
      this.noads.Show("shop");
      this.SK1.SetActive(this.CanShowSK(1));
      this.SK2.SetActive(this.CanShowSK(2));
      // Example: 4400 + 2700 = 7100, and each of the three hidden panels takes off 675, so with
      // all three hidden the height is 5075.
      Vector2 contentSize = new Vector2(0.0f, (float) (4400 + extraHeight));
      if (!this.noads.gameObject.activeSelf)
        contentSize += Vector2.down * 675f;
      if (!this.SK1.gameObject.activeSelf)
        contentSize += Vector2.down * 675f;
      if (!this.SK2.gameObject.activeSelf)
        contentSize += Vector2.down * 675f;
      this.content.sizeDelta = contentSize;
    }
    // Offset 0 scrolls past every visible panel plus extraHeight; with all three panels visible
    // that is 3*675 + 2700 = 4725. Offset 1 adds 620, giving 5345. Any other offset keeps the
    // previous target.
    if (offset == 0)
      this.targetOffset = Vector3.up * (float) ((this.SK1.gameObject.activeSelf ? 675 : 0) + (this.SK2.gameObject.activeSelf ? 675 : 0) + (this.noads.gameObject.activeSelf ? 675 : 0) + extraHeight);
    if (offset == 1)
      this.targetOffset = Vector3.up * (float) ((this.SK1.gameObject.activeSelf ? 675 : 0) + (this.SK2.gameObject.activeSelf ? 675 : 0) + (this.noads.gameObject.activeSelf ? 675 : 0) + 620 + extraHeight);
    // The content jumps to the top only on a fresh open; a call while open scrolls from wherever
    // it is.
    if (!this.gameObject.activeSelf)
      this.content.anchoredPosition = (Vector2) Vector3.zero;
    this.scroll = true;
    foreach (BundleSlot bundle in this.bundles)
      bundle.Show();
    this.scrollTime = 0.0f;
    this.gameObject.SetActive(true);
    this.closeWindow = false;
  }

  private void Update()
  {
    this.updateDailyDealTime -= Time.deltaTime;
    if ((double) this.updateDailyDealTime <= 0.0)
    {
      this.updateDailyDealTime = 1f;
      this.shop.UpdateDailyDeal(GameField.instance, false);
    }
    // Scrolling waits until the pop-in has reached its 0.9 cap.
    if (this.scroll && (double) this.t >= 0.899999976158142)
    {
      this.scrollTime += Time.deltaTime;
      // Lerp with a factor of 5*deltaTime eases out; the scroll stops within 10 units of the
      // target or after one second.
      this.content.anchoredPosition = (Vector2) Vector3.Lerp((Vector3) this.content.anchoredPosition, this.targetOffset, 5f * Time.deltaTime);
      if ((double) Mathf.Abs(this.content.anchoredPosition.y - this.targetOffset.y) < 10.0 || (double) this.scrollTime > 1.0)
        this.scroll = false;
    }
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      this.closeWindow = true;
      GameField.instance.Sfx("window", 1f);
    }
    if ((UnityEngine.Object) this.SK1 != (UnityEngine.Object) null && (UnityEngine.Object) this.SK2 != (UnityEngine.Object) null && Backend.HasKey("SKEnd"))
    {
      // SKEnd is stored as the string form of DateTime.ToBinary.
      DateTime binary = DateTime.FromBinary(long.Parse(Backend.GetString("SKEnd", "")));
      TimeSpan timeSpan = binary - Backend.currentTime;
      // Once the end has passed, the remaining time is clamped to zero and both timers switch
      // between white and red every half second.
      if (DateTime.Compare(binary, Backend.currentTime) <= 0)
      {
        timeSpan = TimeSpan.Zero;
        this.SKTimer1.color = (int) ((double) Time.time * 2.0) % 2 == 0 ? Color.white : Color.red;
        this.SKTimer2.color = (int) ((double) Time.time * 2.0) % 2 == 0 ? Color.white : Color.red;
      }
      // Format: under a minute shows seconds only, under 24 hours shows hours and minutes, and
      // anything longer shows days and hours; 90 minutes shows 1 hour 30 minutes.
      if (timeSpan.TotalMinutes < 1.0)
      {
        this.SKTimer1.text = timeSpan.Seconds.ToString("D2") + LocalizedString.Localize("sshort");
        this.SKTimer2.text = timeSpan.Seconds.ToString("D2") + LocalizedString.Localize("sshort");
      }
      else if (timeSpan.TotalHours < 24.0)
      {
        this.SKTimer1.text = timeSpan.Hours.ToString() + LocalizedString.Localize("hshort") + " " + timeSpan.Minutes.ToString("D2") + LocalizedString.Localize("mshort");
        this.SKTimer2.text = timeSpan.Hours.ToString() + LocalizedString.Localize("hshort") + " " + timeSpan.Minutes.ToString("D2") + LocalizedString.Localize("mshort");
      }
      else
      {
        this.SKTimer1.text = timeSpan.Days.ToString() + LocalizedString.Localize("dshort") + " " + timeSpan.Hours.ToString("D2") + LocalizedString.Localize("hshort");
        this.SKTimer2.text = timeSpan.Days.ToString() + LocalizedString.Localize("dshort") + " " + timeSpan.Hours.ToString("D2") + LocalizedString.Localize("hshort");
      }
    }
    // Scale is 0.4*(1.5*easeInOutBack(t) + 1.3), and alpha doubles t.
    this.frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(this.t) + 1.3f) * 0.4f;
    this.cg.alpha = this.t * 2f;
    if (this.closeWindow)
    {
      // Closing from the 0.9 cap takes 0.45 seconds.
      this.t -= Time.deltaTime * 2f;
      if ((double) this.t >= 0.0)
        return;
      this.gameObject.SetActive(false);
      this.t = 0.0f;
    }
    else
    {
      // Opening reaches the 0.9 cap in 0.45 seconds and is held there.
      this.t += Time.deltaTime * 2f;
      if ((double) this.t <= 0.899999976158142)
        return;
      this.t = 0.9f;
    }
  }
}
