/*
 * Lists collectable characters as slots. Show hides the top and bottom game UI, rebuilds one slot
 * per collectable character from a hidden template and fades the window in. Close restores that UI
 * and lets Update fade the window out. Clicking an unlocked slot closes this window and opens the
 * customer info window for that character.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Holds the parts of one list entry that Show fills in.
/// </summary>
public class CharacterSlot : MonoBehaviour
{
	public Image avatar;
	public Text lvl;
	public Text ordersleft;
	public GameObject unknown;
	public Button button;
}

public class Characters : MonoBehaviour 
{	
	public RectTransform frame;
	public Button close;
	public Button back;
	public Transform content;
	public CharacterSlot slot;

	CanvasGroup cg;

	void Start()
	{
		cg = frame.GetComponent<CanvasGroup>();
		
		close.onClick.AddListener(Close);
		back.onClick.AddListener(Close);

		gameObject.SetActive(false);
		// The template slot stays hidden; only its clones are shown.
		slot.gameObject.SetActive(false);
	}

	public void Close()
	{
		closeWindow = true;

		// Звук на нажатие кнопки
		GameField.instance.Sfx("btn");
		// Звук закрытия окна
		GameField.instance.Sfx("window");
		// Показ кнопок
		GameField.instance.topUI.gameObject.SetActive(true);
		GameField.instance.bottomUI.gameObject.SetActive(true);
	}

	public void Show(GameField field)
	{
		// Скрытие кнопок
		GameField.instance.topUI.gameObject.SetActive(false);
		GameField.instance.bottomUI.gameObject.SetActive(false);

		// Звук открытия окна
		GameField.instance.Sfx("window");

		// Previous slots are destroyed so each Show starts from an empty list.
		foreach(Transform t in content)
		{
			Destroy(t.gameObject);
		}

		foreach(SpriteCharacter c in field.characters)
		{
			SpriteCharacter _c = c;

			if(c.collectable)
			{
				CharacterSlot newSlot = Instantiate(slot);
				newSlot.gameObject.SetActive(true);
				newSlot.transform.SetParent(content);
				newSlot.transform.localScale = Vector3.one;

				newSlot.avatar.sprite = c.avatar;
				// Level is shown one-based, so a GetLvl of 0 reads as 1.
				newSlot.lvl.text = (c.GetLvl() + 1) + "";
				newSlot.ordersleft.text = c.GetRemainingOrders() + "";
				// Locked characters show the unknown placeholder instead of the avatar and get no
				// click handler.
				newSlot.unknown.SetActive(!c.Unlocked());
				newSlot.avatar.gameObject.SetActive(c.Unlocked());

				if(c.Unlocked())
				{
					newSlot.button.onClick.AddListener(
						()=>
						{
							Close();											
							field.customerInfo.Show(_c);
						}
					);
				}
			}
		}

		closeWindow = false;
		
		t = 0;
		
		gameObject.SetActive(true);
		cg.alpha = 0;
	}

	bool closeWindow;
	
	float t = 0f;
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Закрыть окно Затемнения при нажатии кнопки адноройда назад
			Close();
		}

		cg.alpha = t * 2;
		
		if(closeWindow)
		{
			// At 4 per second, t reaches 0.9 in about 0.225 s; alpha is twice t.
			t -= Time.deltaTime * 4f;
			if(t < 0)
			{
				gameObject.SetActive(false);
				t = 0;
			}
		}
		else
		{
			t += Time.deltaTime * 4f;
			if(t > 0.9f) t = 0.9f;
		}
	}
}
