/*
 * Energy purchase window with two choices. Paying gems gives 100 energy, and its price rises with
 * each purchase up to a cap. Watching a rewarded ad gives an amount that shrinks with each ad
 * watched within 24 hours. The counts persist in Backend. Show refreshes the price, resets the ad
 * count after 24 hours and shows the current ad reward, and Update runs the same pop-in and close
 * animation as the other windows.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BuyEnergy : MonoBehaviour
{
  public Button close;
  public Button back;
  public RectTransform frame;
  public Button energy1;
  public Button energy2;
  public Text count;
  public Text price;
  private CanvasGroup cg;
  private float t;
  private bool closeWindow;
  private GameField gf;

  private int GetEnergyForAd()
  {
    // 40 minus 10 per ad, with a floor of 5: 40, 30, 20, 10, 5, 5 and so on.
    int num = 40 - Backend.GetInt("EnergyForReward", 0) * 10;
    if (num < 5)
      num = 5;
    return num;
  }

  private void Start()
  {
    this.cg = this.frame.GetComponent<CanvasGroup>();
    this.close.onClick.AddListener((UnityAction) (() =>
    {
      this.closeWindow = true;
      GameField.instance.Sfx("btn", 1f);
      GameField.instance.Sfx("window", 1f);
    }));
    this.back.onClick.AddListener((UnityAction) (() =>
    {
      // Back closes the window only when the remote flag CloseEnergyWindow is set.
      if (!Backend.RemoteGetBool("CloseEnergyWindow", false))
        return;
      this.closeWindow = true;
      GameField.instance.Sfx("btn", 1f);
      GameField.instance.Sfx("window", 1f);
    }));
    this.gameObject.SetActive(false);
    this.energy2.onClick.AddListener((UnityAction) (() =>
    {
      if (!this.closeWindow && !AdManager.IsAdReady("rewardedVideo"))
        GameField.instance.messageBox.Show("shop", "adisnotready");
      if (this.closeWindow || !AdManager.IsAdReady("rewardedVideo"))
        return;
      // The button is disabled to block repeat taps while the ad plays; Show enables it again.
      this.energy2.enabled = false;
      AdManager.ShowAd("rewardedVideo", (UnityAction<bool>) (res =>
      {
        if (!res)
          return;
        GameEvents.Event("rv_finish", "energy", "", "");
        // The reward is computed before the count goes up, so the first ad gives 40.
        Backend.SetInt("Energy", Backend.GetInt("Energy", 0) + this.GetEnergyForAd());
        Backend.SetInt("EnergyForReward", Backend.GetInt("EnergyForReward", 0) + 1);
        // The 24-hour window starts at the first ad and later ads do not move it.
        if (!Backend.HasKey("EnergyForRewardStart"))
          Backend.SetString("EnergyForRewardStart", Backend.currentTime.ToBinary().ToString());
        this.closeWindow = true;
      }));
    }));
    this.energy1.onClick.AddListener((UnityAction) (() =>
    {
      if (this.closeWindow)
        return;
      GameField.instance.Sfx("btn", 1f);
      // Price = EnergyPrice + EnergyPriceIncrease * purchases so far, capped at EnergyPriceMax;
      // Show uses the same formula for the label.
      int num = Backend.EnergyPrice + Backend.EnergyPriceIncrease * Backend.GetInt("EnergyCount", 0);
      if (num > Backend.EnergyPriceMax)
        num = Backend.EnergyPriceMax;
      if (Backend.GetInt("Gems", 0) >= num)
      {
        Backend.SetInt("EnergyCount", Backend.GetInt("EnergyCount", 0) + 1);
        Backend.SetInt("Energy", Backend.GetInt("Energy", 0) + 100);
        Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - num);
        GameEvents.Event("spend_hard", num.ToString(), "energy", "");
        this.closeWindow = true;
      }
      else
        Bank.Show(1);
    }));
  }

  public void Show(GameField field)
  {
    this.gf = field;
    this.closeWindow = false;
    this.t = 0.0f;
    this.gameObject.SetActive(true);
    this.cg.alpha = 0.0f;
    GameField.instance.Sfx("window", 1f);
    int num = Backend.EnergyPrice + Backend.EnergyPriceIncrease * Backend.GetInt("EnergyCount", 0);
    if (num > Backend.EnergyPriceMax)
      num = Backend.EnergyPriceMax;
    if ((UnityEngine.Object) this.price != (UnityEngine.Object) null)
      this.price.text = num.ToString();
    this.energy2.enabled = true;
    // 24 hours after the first ad, the count and start are cleared, so the ad reward is back to
    // 40.
    if (Backend.HasKey("EnergyForRewardStart") && DateTime.Compare(DateTime.FromBinary(long.Parse(Backend.GetString("EnergyForRewardStart", ""))).AddHours(24.0), Backend.currentTime) <= 0)
    {
      Backend.DeleteKey("EnergyForReward");
      Backend.DeleteKey("EnergyForRewardStart");
    }
    this.count.text = this.GetEnergyForAd().ToString();
  }

  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      this.closeWindow = true;
      GameField.instance.Sfx("window", 1f);
    }
    this.frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(this.t) + 1.1f);
    this.cg.alpha = this.t * 2f;
    if (this.closeWindow)
    {
      this.t -= Time.deltaTime * 2f;
      if ((double) this.t >= 0.0)
        return;
      this.gameObject.SetActive(false);
      this.t = 0.0f;
    }
    else
    {
      this.t += Time.deltaTime * 2f;
      if ((double) this.t <= 0.899999976158142)
        return;
      this.t = 0.9f;
    }
  }
}
