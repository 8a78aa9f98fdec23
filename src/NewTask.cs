/*
 * Announces the current story mission. Show builds a season and chapter key from ScriptParser,
 * loads the mission cover from Resources, fills the task text and logs a levelstart event. It then
 * sets close, calls the callback and deactivates within the same call. Update slides the frame
 * left as t grows, and calls ev again when the closing slide ends.
 */
using UnityEngine;
using UnityEngine.UI;


public class NewTask : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so IsVisible reports false until then and whenever the object is
	/// inactive.
	/// </summary>
	public static NewTask instance;
	public RectTransform frame;
	public Text missionTask;
	public Image missionCover;
	private bool close;
	private UnityEngine.Events.UnityAction ev;
	private float t;

	public static bool IsVisible()
	{
		if(instance!=null && instance.gameObject.activeSelf)
			return true;
		return false;
	}
	
	void Start () {
		instance = this;
		gameObject.SetActive(false);
	}
	
	public void Show(UnityEngine.Events.UnityAction _ev)
	{
		GameField.instance.Sfx("window");
		ev = _ev;
		// Season and chapter are zero-padded to two digits: season 1, chapter 3 gives "s01c03".
		// Mission numbers in keys are one-based.
		string chapter = "s"+ScriptParser.instance.GetSeason().ToString("D2")+"c"+ScriptParser.instance.GetChapter().ToString("D2");

		Texture2D tex = Resources.Load("Chapters/"+chapter+"/Mission_" + (ScriptParser.instance.GetCurrentMission() + 1).ToString()) as Texture2D;
		if (tex != null)
		{
			// The sprite spans the whole texture, and its pivot is the default Vector2, the
			// bottom-left corner.
			missionCover.sprite = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),default);
		}
		missionTask.text = LocalizationLoader.Localize(chapter + "_mission_" + 
		                                               (ScriptParser.instance.GetCurrentMission() + 1).ToString(), true);
		if (string.IsNullOrEmpty(missionTask.text))
		{
			missionTask.text = LocalizationLoader.Localize(chapter + "_new_mission_" + 
			                                               (ScriptParser.instance.GetCurrentMission() + 1).ToString());
		}
		GameEvents.Event("levelstart", (ScriptParser.instance.GetChapter() + 1).ToString() + "_" +(ScriptParser.instance.GetCurrentMission() + 1).ToString());
		// The text finally shown comes from GetCurrentMissionTask; the chapter keys above only set
		// an interim value.
		missionTask.text = LocalizationLoader.Localize(ScriptParser.instance.GetCurrentMissionTask());
		t = 0;
		
		gameObject.SetActive(true);
		
		close = false;
		frame.anchoredPosition = new Vector2(200,frame.anchoredPosition.y);

		close = true;
		ev();
		gameObject.SetActive(false);
		
	}

	void Update()
	{
		// x = 100 - 300t, clamped at -250; t = 1 gives -200, and t from about 1.17 onward gives
		// -250.
		float finalX = -t*300+100;
		if(finalX<-250)
			finalX = -250;

		frame.anchoredPosition = new Vector2(finalX,frame.anchoredPosition.y);
		if(close==false)
		{
			t+=Time.deltaTime*2f;
			// At double speed, opening lasts 2 s until t reaches 4, and closing lasts about 2.5 s
			// until t passes -1.
			if(t>=4f)
			{
				close = true;
			}
		}
		else
		{
			t-=Time.deltaTime*2f;
			if(t<-1)
			{
				ev();
				gameObject.SetActive(false);
			}
		}
	}
}
