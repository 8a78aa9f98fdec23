/*
 * Detail window for one customer character. Show fills the name, description, order icons, level,
 * reward multiplier and experience, optionally grants one experience point, and wires the upgrade,
 * developer and tutorial buttons. LevelupNow and LevelUp apply a level gain, refresh the texts and
 * start the sign and bar animations, which drive UpdateFill to ease the experience bar. The
 * customer chosen in Show is shared by all later calls, so Show must run first. Update fades and
 * scales the frame, and when closing finishes it asks the game field to refresh collectable
 * customers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Globalization;

public class CustomerInfo : MonoBehaviour
{
	public Button close;
	public Button back;
	public Button upgrade;
	public Button upgradeConfirm;
	public Button upgradeClose;
	
	public RectTransform frame;
	public Text header;
	public Text info;
	public Text lvl;
	public Text coins;
	public Text missingCards;
	public Text missingCardsConfirmation;
	public Text ordersleft;
	public Text currentOrders;
	public Text levelupOrders;
	public Text nextLvl;
	public Text upgradePrice;

	public GameObject framevip;

	public GameObject plate;
	public Transform container;
	public Image avatar;
	public GameObject icon;
	public GameObject lvlIcon;
	public GameObject bar;
	public GameObject fx;
	public GameObject fx1;
	public GameObject[] currency;
	public GameObject vipCard;
	public GameObject vipCard1;
	public GameObject vipCard2;

	public GameObject confirmation;

	public Image expFill;
	public Text expProgress;

	public Button help1;
	public Button help2;
	public Button help3;
	public Button help4;
	public Button help4_levelup;

	public Button addPlates;
	public Button addLvl;

	CanvasGroup cg;

	void Start()
	{
		fx.SetActive(false);
		if(fx1 != null) fx1.SetActive(false);
		icon.SetActive(false);
		
		cg = frame.GetComponent<CanvasGroup>();
		
		close.onClick.AddListener(()=>
		{
			closeWindow = true;
			
			// Закрыть окно Затемнения
			GameField.instance.Sfx("window");
			// Звук на кнопку нажатия
			GameField.instance.Sfx("btn");
		});
		
		back.onClick.AddListener(()=>
		{
			closeWindow = true;
			
			// Закрыть окно Затемнения
			GameField.instance.Sfx("window");
			// Звук на кнопку нажатия
			GameField.instance.Sfx("btn");
		});

		gameObject.SetActive(false);
	}

	public void Close()
	{
		closeWindow = true;
	}
	
	/// <summary>
	/// Runs the callback after the given delay in scaled seconds.
	/// </summary>
	IEnumerator waitThenCallback(float time, UnityEngine.Events.UnityAction callback) 
	{
		yield return new WaitForSeconds(time);
		callback();
	}

	void LevelupNow() 
	{
		// Adds exactly the experience GetLevelupExp reports, then plays the level-up with effects;
		// no gems are taken here, so callers handle payment.
		int baseExp = customer.GetLevelupExp();

		customer.AddExp(baseExp);

		GameField.instance.Sfx("order");

		LevelUp(true, false);
		
		upgradePrice.text = customer.GetLevelupPrice() + "";
		
		
		
	}

	SpriteCharacter customer;
	
	/// <summary>
	/// Lets the experience bar drop to a lower value only after it has first filled to the top;
	/// reset on each Show.
	/// </summary>
	bool canGoBack;

	public void Show(SpriteCharacter _customer, bool addExp = false)
	{
		customer = _customer;
		
		if(currency != null && currency.Length > 0)
		{
			foreach(GameObject go in currency)
			{
				// Only the currency object named like the customer's currency stays active, or the
				// one named star when that currency is null or empty.
				go.SetActive(go.name == customer.currency || (go.name == "star" && string.IsNullOrEmpty(customer.currency)));
			}
		}

		canGoBack = false;

		closeWindow = false;
		
		t = 0;
		
		gameObject.SetActive(true);

		if(cg != null)
		{
			cg.alpha = 0;
		}

		// Звук на открытие окна
		GameField.instance.Sfx("window");
		close.enabled = true;
		back.enabled = true;

		addLvl.onClick.RemoveAllListeners();
		// The developer-mode buttons are cleared every time and get handlers only while the
		// DeveloperMode flag is 1.
		if(Backend.GetInt("DeveloperMode", 0) == 1)
		{
			addLvl.onClick.AddListener(
				()=>
				{
					customer.LevelupNoPlates();
					UpdateOrders();
					this.lvl.text = (customer.GetLvl() + 1) + "";
				}
			);
		}

		addPlates.onClick.RemoveAllListeners();
		if(Backend.GetInt("DeveloperMode", 0) == 1)
		{
			addPlates.onClick.AddListener(
				()=>
				{
					customer.AddMoreOrders(1);
					UpdateOrders();
				}
			);
		}

		
		
		if(help1 != null && help2 != null && help3 != null && help4 != null && help4_levelup != null)
		{
			help1.gameObject.SetActive(false);
			help2.gameObject.SetActive(false);
			help3.gameObject.SetActive(false);
			help4.gameObject.SetActive(false);
			help4_levelup.gameObject.SetActive(false);
		}

		// The tutorial runs only for a non-legendary customer with no remaining orders, with all
		// help buttons assigned and the TutorialCustomer flag still 0. Close, back and the
		// level-up button stay disabled until the help steps are clicked through.
		if(!customer.legendary && customer.GetRemainingOrders() <= 0 && help1 != null && help2 != null && help3 != null && help4 != null && help4_levelup != null && Backend.GetInt("TutorialCustomer", 0) == 0)
		{
			help4_levelup.gameObject.SetActive(true);
			
			help4_levelup.enabled = false;
			close.enabled = false;
			back.enabled = false;
			
			help1.gameObject.SetActive(true);
			help2.gameObject.SetActive(false);
			help3.gameObject.SetActive(false);
			help4.gameObject.SetActive(false);
			
			help1.onClick.AddListener(
				()=>
				{
					help1.gameObject.SetActive(false);
					help2.gameObject.SetActive(true);	
				}
			);

			help2.onClick.AddListener(
				()=>
				{
					help2.gameObject.SetActive(false);
					help3.gameObject.SetActive(true);	
				}
			);

			help3.onClick.AddListener(
				()=>
				{
					help3.gameObject.SetActive(false);
					help4.gameObject.SetActive(true);
					// Only after the third hint does the level-up button respond.
					help4_levelup.enabled = true;
				}
			);

			help4_levelup.onClick.AddListener(
				()=>
				{
					help4.gameObject.SetActive(false);
					help4_levelup.gameObject.SetActive(false);

					// The tutorial level-up is free because LevelupNow is called without a gem
					// check; the flag is saved so the tutorial does not repeat.
					LevelupNow();

					close.enabled = true;
					back.enabled = true;

					Backend.SetInt("TutorialCustomer", 1);
				}
			);

		}

		header.text = LocalizedString.Localize(customer.name + "_name", false);
		info.text = LocalizedString.Localize(customer.name + "_desc", false);

		// Returns the description's parent to its anchored origin, so an offset from a previous
		// customer does not carry over.
		info.transform.parent.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		
		if(framevip != null) framevip.SetActive(customer.legendary);
		if(vipCard != null) vipCard.SetActive(customer.legendary);
		if(vipCard1 != null) vipCard1.SetActive(customer.legendary);
		if(vipCard2 != null) vipCard2.SetActive(customer.legendary);

		foreach(Transform t_ in container)
		{
			Destroy(t_.gameObject);
		}

		// Creates one icon per order tile, copying that tile's sprite at native size.
		foreach(Tile t in customer.orders)
		{
			GameObject go = Instantiate(icon);
			go.SetActive(true);
			go.GetComponentInChildren<Image>().sprite = t.GetComponent<Image>().sprite;
			go.GetComponentInChildren<Image>().SetNativeSize();
			go.transform.SetParent(container);
			go.transform.localScale = Vector3.one;
		}
		
		avatar.sprite = customer.avatar;
		
		if(nextLvl != null) nextLvl.text = (customer.GetLvl() + 2) + "";
		// Levels are stored zero-based, so the current label shows GetLvl plus 1 and the
		// next-level label shows plus 2.
		this.lvl.text = (customer.GetLvl() + 1) + "";

		UpdateOrders();

		UpdateFill(true);

		// With zero experience the bar shows a 0.1 sliver instead of being empty.
		if(customer.GetExp() == 0) 
		{
			expFill.fillAmount = 0.1f;
		}
		
		coins.text = "x "+customer.GetRewardMultiplier().ToString("0.0", CultureInfo.InvariantCulture);

		if(addExp)
		{
			// The level is read before and after adding one point. After one second, LevelUp plays
			// the full effect only if the level changed; otherwise it plays just the bar
			// animation.
			int lvl = customer.GetLvl();

			customer.AddExp(1);

			int lvlNow = customer.GetLvl();

			StartCoroutine(waitThenCallback(1, () => 
			{
				LevelUp(lvl != lvlNow);
			}));
		}

		upgradePrice.text = customer.GetLevelupPrice() + "";
		
		upgrade.onClick.RemoveAllListeners();
		confirmation.SetActive(false);
		
		upgradeClose.onClick.RemoveAllListeners();
		upgradeClose.onClick.AddListener(()=>
		{
			confirmation.gameObject.SetActive(false);
		});
		
		upgrade.onClick.RemoveAllListeners();
		upgrade.onClick.AddListener(()=>
		{
			confirmation.SetActive(true);
		});

		upgradeConfirm.onClick.RemoveAllListeners();
		upgradeConfirm.onClick.AddListener(()=>
		{
			// The price is read again at click time, so the charge matches the current level.
			if(Backend.GetInt("Gems", 0) >= customer.GetLevelupPrice())
			{
				Backend.SetInt("Gems", Backend.GetInt("Gems", 0) - customer.GetLevelupPrice());
				GameEvents.Event("spend_hard", customer.GetLevelupPrice().ToString(), "levelup", ""); //списания на апгрейд
				LevelupNow();
				confirmation.gameObject.SetActive(false);
			}
			else
			{
				Bank.Show(1);
				GameField.instance.Message("notenoughgems");	
			}
		});
	}
	
	void UpdateFill(bool now = false)
	{
		// The fill fraction is progress inside the current level; with a level start of 10, a next
		// level of 20 and 15 experience, it is 0.5.
		int lvlExp = customer.GetExpForLvl(customer.GetLvl());
		int nextLvlExp = customer.GetExpForLvl(customer.GetLvl() + 1);
		
		float t = ((float)(customer.GetExp() - lvlExp) / (float)(nextLvlExp - lvlExp));

		if(now)
		{
			expFill.fillAmount = t;
		} else
		{
			// A fraction below the displayed fill means the level rolled over. The bar first aims
			// at full, and only when it is within 0.05 of full does canGoBack let it fall to the
			// new value.
			if(t < expFill.fillAmount)
			{
				if(!canGoBack)
				{
					t = 1;
				}

				if(t == 1 && Mathf.Abs(expFill.fillAmount - t) < 0.05f)
				{
					canGoBack = true;
				}
			}

			// Each call moves the bar 10% of the remaining gap, so the animations call this every
			// step.
			expFill.fillAmount += (t - expFill.fillAmount) * 0.1f;
		}
	}

	void UpdateOrders()
	{
		UpdateFill(false);

		int lvlExp = customer.GetExpForLvl(customer.GetLvl());
		int nextLvlExp = customer.GetExpForLvl(customer.GetLvl() + 1);
		expProgress.text = (customer.GetExp() - lvlExp) + "/" + (nextLvlExp - lvlExp);

		// Equals next-level experience minus current experience; with 10, 20 and 15 this gives 5,
		// and the progress text reads 5/10.
		var missing = nextLvlExp - lvlExp - (customer.GetExp() - lvlExp);

		missingCards.text = missing + "";
		missingCardsConfirmation.text = missing + "";

		ordersleft.text = customer.GetRemainingOrders() + "";
		// Shows how many orders the customer would have after a level-up, since LevelUp adds
		// addOrders.
		levelupOrders.text = (customer.GetRemainingOrders() + customer.addOrders) + "";

		currentOrders.text = (customer.GetRemainingOrders()) + "";
	}

	IEnumerator AnimateSign()
	{
		float t = 0;

		while(t < 1)
		{
			// Icon scale swells from 1.2 to 1.4 and back over half a second as t runs from 0 to 1
			// at 2 per second.
			lvlIcon.transform.localScale = Vector3.one * (1.2f + Mathf.Sin(t * Mathf.PI) * 0.2f);
			t += Time.deltaTime * 2;
			yield return new WaitForFixedUpdate();
		}
	}

	IEnumerator AnimateBar()
	{
		float t = 0;

		// The first half second pulses the bar between 1.1 and 1.3 while easing the fill; the
		// second loop keeps easing for another half second.
		while(t < 1)
		{
			if(bar != null)
			{
				bar.transform.localScale = Vector3.one * (1.1f + Mathf.Sin(t * Mathf.PI) * 0.2f);	
			}
			t += Time.deltaTime * 2;
			UpdateFill();
			yield return new WaitForFixedUpdate();
		}

		while(t < 2)
		{
			t += Time.deltaTime * 2;
			UpdateFill();
			yield return new WaitForFixedUpdate();
		}
	}

	void LevelUp(bool _nextLvl = true, bool addOrders = true)
	{
		if(_nextLvl)
		{
			// A copy of the effect template is placed where the template sits and destroyed after
			// two seconds, so repeated level-ups can overlap.
			GameObject go = Instantiate(fx);
			go.SetActive(true);
			go.transform.SetParent(fx.transform.parent);
			go.transform.localScale = fx.transform.localScale;
			go.transform.localPosition = fx.transform.localPosition;
			Destroy(go, 2);

			customer.AddMoreOrders(customer.addOrders);
		}

		if(nextLvl != null) nextLvl.text = (customer.GetLvl() + 2) + "";
		lvl.text = (customer.GetLvl() + 1) + "";

		coins.text = "x "+customer.GetRewardMultiplier().ToString("0.0", CultureInfo.InvariantCulture);

		if(_nextLvl && fx1 != null)
		{
			GameObject go1 = Instantiate(fx1);
			go1.SetActive(true);
			go1.transform.SetParent(fx1.transform.parent);
			go1.transform.localScale = fx1.transform.localScale;
			go1.transform.localPosition = fx1.transform.localPosition;
			Destroy(go1, 2);
		}

		UpdateOrders();

		upgradePrice.text = customer.GetLevelupPrice() + "";

		// Cancels earlier animations, and any delayed callback still waiting, before restarting
		// them.
		StopAllCoroutines();
		
		if(_nextLvl)
		{
			StartCoroutine(AnimateSign()); //анимация логотипа плашки
		}

		StartCoroutine(AnimateBar()); //анимация бара
	}

	
	

	bool closeWindow;
	
	float t = 0f;
	
	void Update()
	{
		// Scale follows t through the shared easing curve; alpha is twice t, so the frame is
		// opaque from t = 0.5.
		frame.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.3f) * 0.52f;
		
		cg.alpha = t * 2;
		
		if(closeWindow)
		{
			t -= Time.deltaTime * 2f;
			if(t < 0)
			{
				gameObject.SetActive(false);
				t = 0;

				// Runs once, when the fade-out finishes, so the board reflects any level or order
				// changes made in this window.
				GameField.instance.UpdateCollectableCustomersOnBoard();
			}
		}
		else
		{
			t += Time.deltaTime * 2f;
			if(t > 0.9f) t = 0.9f;
		}
	}
}
