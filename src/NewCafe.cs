/*
 * Shows the new-restaurant reward window. Show advances Location by one, copies it to
 * ActiveLocation, reports a status event, removes collectable customers and builds one slot per
 * reward. getReward grants every reward and then closes. Update animates the window open or
 * closed, and Escape presses getReward.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.UI;

public class NewCafe : MonoBehaviour
{
	public NewLevelSlot slot; //префаб
	public RectTransform frame;
	public Transform container;
	public Text title;
	public Button getReward;

	private CanvasGroup cg;
	private float t=0;
	private bool closeWindow = false;
	private int clickCount = 0;

	void Start()
	{
		// The template slot stays hidden; only its clones are shown.
		slot.gameObject.SetActive(false);
		cg = frame.GetComponent<CanvasGroup>();

		gameObject.SetActive(false);
	}

	public void Show(GameField field)
    {
		GameField.instance.Sfx("window", 1f);

		title.text = LocalizedString.Localize("newcafe");

		// Each call moves Location on by exactly one, so calling Show twice skips a location.
		Backend.SetInt("Location", Backend.GetInt("Location", 0) + 1);
		Backend.SetInt("ActiveLocation", Backend.GetInt("Location", 0));
		// The event number is Location+1; e.g. Location 1 reports "restaurant_2".
		GameEvents.Event("status","restaurant_" + (Backend.GetInt("Location", 0) + 1).ToString(), "", "");

		field.RemoveCollectableCustomers();

		closeWindow = false;
		t = 0;
		gameObject.SetActive(true);
		cg.alpha = 0;

		foreach (Transform t in container)
		{
			Destroy(t.gameObject);
		}

		getReward.onClick.RemoveAllListeners();

		string[] rewards = new string[] { "chest", "safe_1", "unlimenergy_1" };

		// Locations 1, 2 and 4 add a fourth reward and set a granted flag; other locations keep
		// the default three.
		if(Backend.GetInt("Location", 0) == 1)
        {
			Backend.SetInt("GrantedBasket4", 1);
			rewards = new string[] { "chest", "basket_4", "safe_1", "unlimenergy_1" };
		}
		if(Backend.GetInt("Location", 0) == 2)
		{
			Backend.SetInt("GrantedFishtank4", 1);
			rewards = new string[] { "chest", "fishtank_4", "safe_1", "unlimenergy_1" };
		}
		if(Backend.GetInt("Location", 0) == 4)
        {
			Backend.SetInt("GrantedTikihut4", 1);
			rewards = new string[] { "chest", "tikihut_4", "safe_1", "unlimenergy_1" };
		}

		for (int i = 0; i < rewards.Length; i++)
        {
			NewLevelSlot s = Instantiate(slot);
			s.gameObject.SetActive(true);
			s.transform.SetParent(container);
			s.transform.localScale = Vector3.one;
			s.icon.sprite = field.FindTile(rewards[i]).GetComponent<Image>().sprite;
			s.icon.SetNativeSize();

			// A C# for loop shares one variable across iterations, so without this copy every
			// handler would read i == rewards.Length when clicked.
			int curId = i;

			getReward.onClick.AddListener(() => {
				field.AddItem(rewards[curId], false);
			});
		}

		// Listeners run in the order added, so all rewards are granted before the close is
		// flagged.
		getReward.onClick.AddListener(() => {
			closeWindow = true;
			GameField.instance.Sfx("btn", 1f);
			GameField.instance.Sfx("window", 1f);
		});
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			getReward.onClick.Invoke();
		}

		frame.transform.localScale = UnityEngine.Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f);
		cg.alpha = t * 2;

		if (closeWindow)
		{
			// Fades out at 2 per second, then deactivates and resets t for the next Show.
			t -= UnityEngine.Time.deltaTime * 2;
			if (t < 0)
			{
				gameObject.SetActive(false);
				t = 0f;
			}
		}
		else
		{
			t += UnityEngine.Time.deltaTime * 2;
			if (t > 0.9f)
				t = 0.9f;
		}
	}
}
