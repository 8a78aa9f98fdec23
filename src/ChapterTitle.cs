/*
 * Shows a full-screen chapter card. Show fills the chapter number and title labels from
 * localization, wires the back button and fades the panel in. Update pulses a tap-to-continue
 * prompt after three seconds, and it fades the panel out once Close or Escape sets closeWindow.
 * During Start the panel stores itself in the static instance and then deactivates, so callers
 * reach Show through that instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class ChapterTitle : MonoBehaviour 
{
	static public ChapterTitle instance;
	
	public Button back;
	public Text chapterNumber;
	public Text chapterTitle;
	public Text tapToContinue;

	float time;
	
	CanvasGroup cg;

	void Start()
	{
		ChapterTitle.instance = this;
		cg = back.GetComponent<CanvasGroup>();

		gameObject.SetActive(false);
	}

	// Вызывается при нажатии на кнопку назад
	void Close()
	{
		closeWindow = true;

		// Звук на нажатие кнопки
		GameField.instance.Sfx("btn");
		// Звук закрытия окна
		GameField.instance.Sfx("window");
	}

	public void Show(string header, string title, UnityEngine.Events.UnityAction _ev = null)
	{
		GameField.instance.Sfx("chaptertitle");
		
		time = 0;
		tapToContinue.gameObject.SetActive(false);
		
		// Builds the localization key prefix from two-digit season and chapter numbers; for
		// example, season 1 chapter 3 gives s01c03.
		string s = "s" + ScriptParser.instance.GetSeason().ToString("D2") + "c" + ScriptParser.instance.GetChapter().ToString("D2");

		chapterTitle.text = LocalizationLoader.Localize(s + "_chapter_title");
		if(string.IsNullOrEmpty(chapterTitle.text))
		{
			chapterTitle.text = LocalizationLoader.Localize(s + "_new_chapter_title", false);
		}
		chapterNumber.text = LocalizationLoader.Localize(s + "_chapter_header");
		if(string.IsNullOrEmpty(chapterNumber.text))
		{
			chapterNumber.text = LocalizationLoader.Localize(s + "_new_chapter_header", false);
		}
		if(string.IsNullOrEmpty(chapterNumber.text))
		{
			// Last fallback is the generic chapter word followed by the zero-based chapter index
			// plus one, so chapter 0 reads as 1.
			chapterNumber.text = LocalizationLoader.Localize("chapternumber", false) + (ScriptParser.instance.GetChapter() + 1);
		}

		// These assignments run last, so the visible texts come from the title and header
		// arguments; the number label is hidden below when its text is empty.
		chapterNumber.text = LocalizationLoader.Localize(title, false);
		chapterTitle.text = LocalizationLoader.Localize(header, false);

		chapterNumber.gameObject.SetActive(!string.IsNullOrEmpty(chapterNumber.text));
		// Снятие обработчика на кнопке назад
		back.onClick.RemoveAllListeners();
		// Вешание скрытия этого окна на кнопку назад
		back.onClick.AddListener(Close);

		// Listeners are cleared first so repeated Show calls never stack handlers; the caller's
		// action runs after Close on the same click.
		if(_ev != null)
		{
			back.onClick.AddListener(_ev);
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
		// Escape goes through the back button's onClick, so it also runs any action passed to
		// Show.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Закрыть окно Затемнения при нажатии кнопки адноройда назад
			back.onClick.Invoke();
		}
		
		time += Time.deltaTime;
		if(time > 3)
		{
			if(!tapToContinue.gameObject.activeSelf)
			{
				tapToContinue.gameObject.SetActive(true);
			}
			// Alpha |sin(time-3)| pulses with a period of π seconds and is first fully opaque at
			// about 4.57 s.
			tapToContinue.color = new Color(1, 1, 1, Mathf.Abs(Mathf.Sin(time-3f)));
		}
		
		// Alpha is twice t, so the panel is opaque from t = 0.5. Opening moves t toward 0.9 at 2
		// per second, and closing from 0.9 takes 0.45 s, with only the last 0.25 s visibly fading.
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
