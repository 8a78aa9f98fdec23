/*
 * Popup with a play button. Show records the renovation tutorial flag, resets child tooltips,
 * fades and scales the frame in and rebinds play to start the given field. Close, back, play and
 * Escape all set closeWindow, so Update shrinks and fades the popup out and then deactivates it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Coins : MonoBehaviour 
{	
	public Button close;
	public Button back;
	public Button play;
	public RectTransform frame;

	CanvasGroup cg;

	void Start()
	{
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

	public void Show(GameField field)
	{
		Backend.SetInt("TutorialRenovationPlay", 1);
		
		// Звук открытия окна
		GameField.instance.Sfx("window");

		foreach(ScaleTooltip t in GetComponentsInChildren<ScaleTooltip>())
		{
			t.ResetTooltip();
		}
		
		closeWindow = false;
		
		t = 0;
		
		gameObject.SetActive(true);
		cg.alpha = 0;

		// Rebinding on each Show makes play use the field passed most recently.
		play.onClick.RemoveAllListeners();

		play.onClick.AddListener(
			()=>
			{
				field.Play();

				closeWindow = true;
			}
		);
	}

	bool closeWindow;
	
	float t = 0f;
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			closeWindow = true;
			
			// Закрыть окно Затемнения при нажатии кнопки адноройда назад
			GameField.instance.Sfx("window");
		}
		
		// Frame scale follows t through the shared easing curve, so opening and closing animate
		// size as well as alpha.
		frame.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 0.6f;
		
		cg.alpha = t * 2;
		
		if(closeWindow)
		{
			t -= Time.deltaTime * 2f;
			if(t < 0)
			{
				gameObject.SetActive(false);
				t = 0;
			}
		}
		else
		{
			t += Time.deltaTime * 2f;
			if(t > 0.9f) t = 0.9f;
		}
	}
}
