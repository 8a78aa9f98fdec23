/*
 * Drives the game's story from Lua chapter scripts run with MoonSharp, and keeps chapter, mission
 * and scene state in Backend keys. Init binds C# methods as Lua globals. Most of them do not act
 * at once: they append a GameTask to the top GameStack, so a Lua function called through RunFunc
 * builds a queue that _RunStack plays out over fixed updates, with each task calling stack.Next
 * when it is done. Update loads the current chapter once the menu and backend are ready. Every
 * scene load runs SetupLevel, which indexes the scene's objects, resumes a stack paused by
 * ChangeLocation and replays saved entity states.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;

public class ScriptParser : MonoBehaviour
{
	/// <summary>
	/// Singleton set in Awake; any later copy destroys itself, so scripts and other classes reach
	/// this object only through this field.
	/// </summary>
	public static ScriptParser instance = null;

	/// <summary>
	/// Lua source run by Init before any chapter script, so chapter scripts can use what it
	/// defines.
	/// </summary>
	public TextAsset commonCode;

	public GameChapterScript[] chapters;

	/// <summary>
	/// Scene indexes rebuilt by ListAllObjects on each level load; the Find methods search only
	/// these lists, never the live scene.
	/// </summary>
	private List<MovePoint> movePoints = new List<MovePoint>();
	private List<View> views = new List<View>();
	private List<InteractiveObjectComponent> interactiveObjectComponents = new List<InteractiveObjectComponent>();
	private List<IsoView> isoViews = new List<IsoView>();

	/// <summary>
	/// Stack of task queues; AddGameTask appends to the last one, and pushes and pops must pair in
	/// LIFO order.
	/// </summary>
	private List<GameStack> gameStacks = new List<GameStack>();

	/// <summary>
	/// True only while PrepareLocation runs; ChangeLocation then honours a saved OverrideLocation
	/// instead of the scripted target.
	/// </summary>
	private bool preparingLocation = false;
	private DataFactory dataFactory;

	/// <summary>
	/// Count of stacks currently running in _RunStack; IsBusy reports true while it is above zero.
	/// </summary>
	private int busy = 0;

	private Dictionary<string, string> animProperties = new Dictionary<string, string>();

	Script script;

	public ChapterData chapterData;

	public InvestigationData investigationData;

	public InteractiveEnvironmentData interactiveEnvironmentData;

	private bool doingMission = false;
	/// <summary>
	/// Stack whose ChangeLocation task is waiting for the scene load; SetupLevel calls its Next
	/// when the active scene name contains locationAfterChangeLocation.
	/// </summary>
	private GameStack currentStackAfterChangeLocation = null;
	private string locationAfterChangeLocation = "";
	
	public void SendNotifications(bool test = false)
	{
		// Picks the last notifications entry, in list order, whose dependency is at or below the
		// current mission, then rotates through its messages with a per-keypoint counter. Example:
		// 3 messages and a stored counter of 4 gives counter 5 saved and message 4 % 3 = 1 sent.
		if (chapterData != null && chapterData.notifications != null && investigationData != null)
		{
			int currMission = GetCurrentMission();

			ReturningNotificationsKeyPointData curr = null;
			foreach (var item in chapterData.notifications)
			{
				if (currMission >= item.dependency)
				{
					curr = item;
				}
			}

			if (curr != null)
			{
				// The counter is read and then saved already incremented, so the next call picks
				// the following message even though the modulo below is applied only to the local
				// copy.
				int curIndex = Backend.GetInt(GetChapterId() + "_keypoint_" + curr.dependency, 0);
				Backend.SetInt(GetChapterId() + "_keypoint_" + curr.dependency, curIndex + 1);
				curIndex = curIndex % curr.notifications.Length;

				// Test mode schedules a single notification under id 1; otherwise ids 1, 2 and 3
				// are scheduled, each with the same chosen message.
				if (test)
				{
					// 20 sec
					Backend.SendReturningNotification(1, 20, curr.notifications[curIndex].localizedTitleKey, curr.notifications[curIndex].localizedDescKey);
				}
				else
				{
					// 1 day
					Backend.SendReturningNotification(1, 1 * 24 * 3600, curr.notifications[curIndex].localizedTitleKey, curr.notifications[curIndex].localizedDescKey);

					// 2 day
					Backend.SendReturningNotification(2, 2 * 24 * 3600, curr.notifications[curIndex].localizedTitleKey, curr.notifications[curIndex].localizedDescKey);

					// 7 day
					Backend.SendReturningNotification(3, 7 * 24 * 3600, curr.notifications[curIndex].localizedTitleKey, curr.notifications[curIndex].localizedDescKey);
				}
			}
		}
	}
	
	public bool IsBusy()
	{
		// Also busy until the first chapter has been loaded by Update.
		return busy > 0 || !chapterStarted;
	}

	public int GetSeason()
	{
		return chapterData.season;
	}
	
	public int GetChapter()
	{
		return chapterData.num;
	}

	public string GetChapterId()
	{
		if (chapterData == null)
		{
			return "none";
		}
		// Key prefix for all per-chapter Backend values, built by plain concatenation: season 1,
		// num 2 gives "chapter12".
		return "chapter" + chapterData.season + chapterData.num;
	}

	public int GetMaxChapters()
	{
		return chapters.Length;
	}

	public bool ChaptersFinished()
	{
		return Backend.GetInt("CurrentChapter", 0) >= chapters.Length;
	}

	/// <summary>
	/// Same id as GetChapterId but with a different fallback when no chapter is loaded; the saved
	/// entity states are keyed with this one.
	/// </summary>
	public string GetChapterIdWithScene()
	{
		if (chapterData == null)
		{
			return "chapter100100";
		}
		return "chapter" + chapterData.season + chapterData.num;
	}

	public int GetCurrentMission()
	{
		return Backend.GetInt(GetChapterId(), 0);
	}

	/// <summary>
	/// Builds the Lua function name for the current action, numbering missions from 1 and removing
	/// the completion offset of 100. Example: mission 0 with status 102 gives
	/// "ApplyMission1Action2".
	/// </summary>
	public string GetCurrentMissionFnc()
	{
		int cm = GetCurrentMission();
		int cms = GetCurrentMissionStatus();
		if (cms >= 100)
		{
			cms -= 100;
		}
		return "ApplyMission" + (cm + 1) + "Action" + cms;
	}

	public void SetCurrentMission(int id)
	{
		// Advances the stored mission index by one from its saved value.
		Backend.SetInt(GetChapterId(), GetCurrentMission() + 1);
	}
	
	/// <summary>
	/// Status encoding: values below 100 are the current action index not yet completed; 100 plus
	/// the index marks that action completed.
	/// </summary>
	public int GetCurrentMissionStatus()
	{
		int cm = GetCurrentMission();
		return Backend.GetInt(GetChapterId() + "_status_" + cm, 0);
	}

	public void SetCurrentMissionStatus(int status)
	{
		int cm = GetCurrentMission();
		Backend.SetInt(GetChapterId() + "_status_" + cm, status);
	}

	public string[] GetCurrentMissionActionCost()
	{
		if (investigationData == null)
		{
			return null;
		}

		// Returns null once every mission has been passed or the current action is already
		// completed, so callers show no cost in those cases.
		if (GetCurrentMission() >= investigationData.missions.Length)
		{
			return null;
		}

		if (GetCurrentMissionStatus() >= 100)
		{
			return null;
		}

		return investigationData.missions[GetCurrentMission()].actionCost;
	}

	public int GetCurrentMissionActionCount()
	{
		if (investigationData == null)
		{
			return 0;
		}
		
		return investigationData.missions[GetCurrentMission()].actionCount;
	}

	/// <summary>
	/// Adds the 100 completion offset only once; calling it again on a completed action leaves the
	/// status unchanged.
	/// </summary>
	public void CompleteMission()
	{
		int cms = GetCurrentMissionStatus();
		if (cms < 100)
		{
			SetCurrentMissionStatus(cms + 100);
		}
	}

	/// <summary>
	/// Appends an "entity=state" record under a growing index; records are never removed here, so
	/// RestoreStates replays the whole history in order and later records override earlier ones.
	/// </summary>
	public void AddState(string entityName, string state)
	{
		int stateCount = Backend.GetInt(GetChapterIdWithScene() + "_state_count", 0);
		Backend.SetString(GetChapterIdWithScene() + "_state_" + stateCount, entityName + "=" + state);
		Backend.SetInt(GetChapterIdWithScene() + "_state_count", stateCount + 1);
	}

	public void AddEndAnimationState(string entity, string animationUid)
	{
		AddState(entity, "animend=" + animationUid);
	}

	public void AddEnableState(string entity)
	{
		AddState(entity, "enable");
	}

	public void AddDisableState(string entity)
	{
		AddState(entity, "disable");
	}

	public void AddMoveState(string entity, string pos)
	{
		AddState(entity, "move=" + pos);
	}

	/// <summary>
	/// Replays saved records after a scene load. Splitting on "=" with empty parts removed gives
	/// for example "door=move=12,34" as ["door", "move", "12,34"]; only enable, disable and move
	/// are handled by the switch, and any other state is skipped.
	/// </summary>
	public void RestoreStates()
	{
		if (chapterData == null)
		{
			return;
		}

		int stateCount = Backend.GetInt(GetChapterIdWithScene() + "_state_count", 0);
		for (int i = 0; i < stateCount; i++)
		{
			string[] state = Backend.GetString(GetChapterIdWithScene() + "_state_" + i, "").Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
			if (state.Length >= 2)
			{
				switch (state[1])
				{
					case "enable":
					case "disable":
					{
						GameObject go = FindEntity(state[0]);
						if (go != null)
						{
							go.SetActive(state[1] == "enable");
						}
					}
					break;
					case "move":
					{
						// Positions were saved multiplied by 10 and truncated to int, so "34,-12"
						// becomes (3.4, -1.2).
						string[] pos = state[2].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
						InteractiveObjectComponent io = Find(state[0]);
						if (io != null)
						{
							io.MoveTo(new Vector2(float.Parse(pos[0])/10.0f, float.Parse(pos[1])/10.0f));
						}
					}
					break;
				}
			}
		}
	}

	public int GetMaxMissions()
	{
		return investigationData.missions.Length;
	}

	public string GetCurrentMissionTask()
	{
		if (investigationData == null)
		{
			return "";
		}

		if (GetCurrentMission() >= investigationData.missions.Length)
		{
			return "";
		}
		return investigationData.missions[GetCurrentMission()].localizedTitleKey;
	}

	/// <summary>
	/// Two fixed scenes have set tracks; other scene names take the music of the first chapter
	/// location whose uid appears anywhere in the name, or an empty string if none match.
	/// </summary>
	public string GetLocationMusic(string location)
	{
		if (location == "homap")
		{
			return "puzzle";
		}

		if (location == "menu")
		{
			return "dreamland";
		}

		if (chapterData == null)
		{
			return "";
		}

		foreach (var curLoc in chapterData.locations)
		{
			if (location.Contains(curLoc.uid))
			{
				return curLoc.music;
			}
		}
		return "";
	}

	public string GetCurrentChapterTitle()
	{
		if (chapterData == null)
		{
			return "";
		}
		return chapterData.localizedTitleKey;
	}
	
	/// <summary>
	/// Returns the completed action index, or 0 while the current action is still open.
	/// </summary>
	public int GetCompleteActionsCount()
	{
		int cms = GetCurrentMissionStatus();
		if (cms >= 100)
		{
			return cms - 100;
		}
		return 0;
	}
	
	/// <summary>
	/// Returns true only when the last mission is finished. Example with actionCount 3: status 101
	/// becomes status 2 and returns false; status 102 gives 3, which is not below 3, so the mission
	/// index advances, or on the last mission true is returned.
	/// </summary>
	public bool NextMissionNow()
	{
		bool complete = false;
		int cms = GetCurrentMissionStatus();
		int cm = GetCurrentMission();
		if (cms >= 100)
		{
			cms -= 100;
			cms++;
			if (cms < investigationData.missions[cm].actionCount)
			{
				SetCurrentMissionStatus(cms);
				return false;
			}
		}

		// A status below 100, meaning the action is not completed, skips the action step and
		// advances the mission directly.
		if (cm < investigationData.missions.Length - 1)
		{
			cm += 1;
			SetCurrentMission(cm);
		}
		else
		{
			complete = true;
		}

		return complete;
	}

	/// <summary>
	/// Moves CurrentChapter forward once the ChapterComplete flag is set, and drops the saved
	/// location so the new chapter starts in its scripted scene.
	/// </summary>
	private bool CheckNextChapter()
	{
		if (Backend.GetInt("ChapterComplete", 0) == 1)
		{
			Backend.DeleteKey("OverrideLocation");
			Backend.SetInt("CurrentChapter", Backend.GetInt("CurrentChapter", 0) + 1);
			Backend.DeleteKey("ChapterComplete");
			return true;
		}
		return false;
	}
	
	public void NextMission()
	{
		// The function name must be taken before NextMissionNow changes the mission and status
		// keys it is built from.
		string nextMission = GetCurrentMissionFnc();
		bool complete = NextMissionNow();
		if (complete)
		{
			Backend.SetInt("ChapterComplete", 1);
		}

		doingMission = true;
		RunFunc(nextMission, () => {
			if (!CheckNextChapter())
			{
				NewTask.instance.Show(() => { GameField.instance.DeleteCollectables(); GameField.instance.NextOrder(); });
			}
			else
			{
				// Clearing this makes Update load the next chapter on its following frame.
				chapterStarted = false;
			}
			doingMission = false;
		});
	}

	public void ClearScene()
	{
		isoViews.Clear();
		interactiveObjectComponents.Clear();
		views.Clear();
		movePoints.Clear();
	}

	/// <summary>
	/// Tries the name as given and then with "Iso" appended.
	/// </summary>
	public GameObject FindEntity(string name)
	{
		GameObject go = FindEntityEx(name);
		if (go == null)
		{
			go = FindEntityEx(name + "Iso");
		}
		return go;
	}

	/// <summary>
	/// Lookups run in a fixed order, move points, animators, interactive components, views and then
	/// iso views, and the first match wins. All comparisons ignore case.
	/// </summary>
	public GameObject FindEntityEx(string name)
	{
		MovePoint mp = FindMovePoint(name);
		if (mp != null)
		{
			return mp.gameObject;
		}

		Animator animator = FindAnimator(name);
		if (animator != null)
		{
			return animator.gameObject;
		}

		InteractiveObjectComponent ioc = Find(name);
		if (ioc != null)
		{
			return ioc.gameObject;
		}

		View view = FindView(name);
		if (view != null)
		{
			return view.gameObject;
		}

		IsoView isoView = FindIsoView(name);
		if (isoView != null)
		{
			return isoView.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Returns Vector3.zero when nothing matches, which CameraTo treats as not found.
	/// </summary>
	public Vector3 FindEntityPos(string name)
	{
		GameObject point = FindEntity(name);
		if (point != null)
		{
			return point.transform.position;
		}
		return Vector3.zero;
	}

	public Animator FindAnimator(string name)
	{
		foreach (var curr in isoViews)
		{
			if (curr.animator != null && curr.animator.name.ToLower() == name.ToLower())
			{
				return curr.animator;
			}
		}
		
		foreach (var curr in interactiveObjectComponents)
		{
			if (curr.animator != null && curr.animator.name.ToLower() == name.ToLower())
			{
				return curr.animator;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Falls back to any Animator on an entity found by name, which covers objects outside the iso
	/// view and interactive lists.
	/// </summary>
	public Animator FindAnimatorEx(string name)
	{
		Animator anim = FindAnimator(name);
		if (anim != null)
		{
			return anim;
		}

		GameObject go = FindEntity(name);
		if (go != null)
		{
			return go.GetComponent<Animator>();
		}

		return null;
	}

	public MovePoint FindMovePoint(string name)
	{
		return movePoints.Find(t => t.name.ToLower() == name.ToLower());
	}

	public View FindView(string name)
	{
		return views.Find(t => t.name.ToLower() == name.ToLower());
	}

	public InteractiveObjectComponent Find(string name)
	{
		// Matches either the component's own name or its animator's name.
		return interactiveObjectComponents.Find(t => (t.animator != null && t.animator.name.ToLower() == name.ToLower()) || (t.name.ToLower() == name.ToLower()));
	}

	public IsoView FindIsoView(string name)
	{
		return isoViews.Find(t => t.name.ToLower() == name.ToLower());
	}

	private void ListAllObjects()
	{
		ClearScene();

		// Resources.FindObjectsOfTypeAll also returns inactive objects, so entities disabled in
		// the scene can still be found and enabled later.
		var views = Resources.FindObjectsOfTypeAll(typeof(View)) as View[];
		foreach (var curr in views)
		{
			this.views.Add(curr);
		}
		
		var iocs = Resources.FindObjectsOfTypeAll(typeof(InteractiveObjectComponent)) as InteractiveObjectComponent[];
		foreach (var curr in iocs)
		{
			this.interactiveObjectComponents.Add(curr);
		}

		var isovs = Resources.FindObjectsOfTypeAll(typeof(IsoView)) as IsoView[];
		foreach (var curr in isovs)
		{
			this.isoViews.Add(curr);
		}

		var mps = Resources.FindObjectsOfTypeAll(typeof(MovePoint)) as MovePoint[];
		foreach (var curr in mps)
		{
			this.movePoints.Add(curr);
		}
	}

	/// <summary>
	/// Runs after every scene load, and directly from ChangeLocation when no load happens. The
	/// order matters: objects are indexed first, then the SetupLocation action and the paused stack
	/// run, and saved states are replayed last so they override what the scripts set.
	/// </summary>
	private void SetupLevel()
	{
		ListAllObjects();

		if (postChangeLocation != null && SceneManager.GetActiveScene().name.Contains(locationAfterChangeLocation))
		{
			// The stored Lua action queues its tasks into a fresh stack, which is run and then
			// popped.
			GameStack stack = PushStack();
			postChangeLocation();
			RunStack(stack, () => {
				PopStack();
			});
			postChangeLocation = null;
		}

		if (currentStackAfterChangeLocation != null && SceneManager.GetActiveScene().name.Contains(locationAfterChangeLocation))
		{
			// Remembers the reached scene so a restart during PrepareLocation resumes here instead
			// of at the scripted first location.
			Backend.SetString("OverrideLocation", SceneManager.GetActiveScene().name);
			currentStackAfterChangeLocation.Next();
			currentStackAfterChangeLocation = null;
		}
		
		// restore
		RestoreStates();

		// After a won card game, waits one second, shows the tasks window and then advances the
		// mission.
		if (Solitaire.IsWon())
		{
			StartCoroutine(waitThenCallback(1.0f, () => {
				Solitaire.ResetWonFlag();
				Tasks.instance.Show(() => NextMission());
			}));
		}

		GameField.UpdateMusic(SceneManager.GetActiveScene().name);
	}

	public void OnLevelWasLoaded(int level)
	{
		SetupLevel();
	}
	
	bool destroying = false;
	
	public bool IsDestroying()
	{
		return destroying;
	}
	
	public void OnDisable()
	{
		// A chapter flagged complete is still advanced if this object is disabled before the
		// NextMission callback runs.
		CheckNextChapter();
		destroying = true;
	}

	public void OnDestroy()
	{
		destroying = true;
	}

	/// <summary>
	/// Counts time down once per fixed update. A time of zero or below runs the callback at once
	/// without yielding; the callback also runs when the loop stops early because the object is
	/// being destroyed.
	/// </summary>
	IEnumerator waitThenCallback(float time, Action callback)
	{   
		while (time > 0)
		{
			time -= Time.deltaTime;
			if (IsDestroying())
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		callback();
	}
	
	IEnumerator waitForClick(Action callback)
	{
		while (true)
		{
			if (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Space))
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		callback();
	}

	private void AddGameTask(Action<GameStack> action)
	{
		// Requires at least one pushed stack; with none, the index -1 throws, so script globals
		// may only be called from inside RunFunc, SetupLevel, Parallel or Sequence.
		gameStacks[gameStacks.Count - 1].Add(new GameTask(gameStacks[gameStacks.Count - 1], action));
	}
	
	private void RunStack(GameStack stack, Action actionEnd = null)
	{
		StartCoroutine(_RunStack(stack, actionEnd));
	}

	private GameStack PushStack(bool parallel = false)
	{
		GameStack stack = new GameStack(parallel);
		gameStacks.Add(stack);
		return stack;
	}
	
	private void Next()
	{
		if (gameStacks.Count > 0)
		{
			gameStacks[gameStacks.Count - 1].Next();
		}
	}

	private void PopStack()
	{
		if (gameStacks.Count > 0)
		{
			gameStacks.RemoveAt(gameStacks.Count - 1);
		}
	}

	private bool Running()
	{
		return gameStacks.Count > 0 && gameStacks[gameStacks.Count - 1].Running();
	}

	/// <summary>
	/// Keeps busy raised until the end action has run, so IsBusy stays true through the stack's
	/// completion callback.
	/// </summary>
	IEnumerator _RunStack(GameStack stack, Action actionEnd = null)
	{
		busy++;
		stack.Run();
		while (stack.Running())
		{
			yield return new WaitForFixedUpdate();
		}
		
		if (actionEnd != null)
		{
			actionEnd();
		}
		busy--;
	}

	/// <summary>
	/// The Lua call only enqueues tasks into the pushed stack; nothing visible happens until
	/// RunStack plays them. The stack is popped before actionEnd, so the callback may push its own
	/// stack.
	/// </summary>
	private void RunFunc(string func, Action actionEnd = null)
	{
		GameStack stack = PushStack();

		script.Call(script.Globals.Get(func));
		RunStack(stack, () => {
			PopStack();
			if (actionEnd != null)
			{
				actionEnd();
			}
		});
	}
	
	void Awake()
	{
		if (instance == null)
		{
			// Registers this assembly's types for MoonSharp and converts Lua functions into
			// System.Action, which lets SetupLocation, Parallel and Sequence receive Lua closures.
			UserData.RegisterAssembly(typeof(ScriptParser).Assembly);
			Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, typeof(System.Action), value => new System.Action(() => value.Function.Call()));

			instance = this;
			// Survives scene loads, so the script state and the running stacks carry across
			// ChangeLocation.
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			DestroyImmediate(gameObject);
		}
	}

	void Start()
	{
		Init();
	}
	
	public void Restart()
	{
		chapterStarted = false;
		preparingLocation = false;
		// Init builds a new Lua Script, so every Lua global and chapter definition from the
		// previous run is discarded.
		Init();
	}
	
	public bool ChapterStarted()
	{
		return chapterStarted;
	}

	private bool chapterStarted = false;
	void Update()
	{
		// Waits for backend time, a closed splash and menu, and a loaded menu before starting a
		// chapter.
		if (!Backend.timeRecieved || Splash.Active() || Menu.MenuActive() || !Backend.MenuLoaded())
		{
			return;
		}

		if (!chapterStarted)
		{
			LoadCurrentChapter();
			chapterStarted = true;
		}
	}

	private void Init()
	{
		// Only the listed core modules are loaded into the Lua state.
		script = new Script(CoreModules.GlobalConsts | CoreModules.TableIterators | CoreModules.Basic | CoreModules.String | CoreModules.Table | CoreModules.Math | CoreModules.Bit32);
		script.Globals["SetInt"] = (Action<string, int>)SetInt;
		script.Globals["ShowNewTask"] = (Action)ShowNewTask;
		script.Globals["Print"] = (Action<string>)Print;
		script.Globals["Video"] = (Action<string>)Video;
		script.Globals["ChapterText"] = (Action<string>)ChapterText;
		script.Globals["Walk"] = (Action<string, string, float, bool>)Walk;
		script.Globals["SetTo"] = (Action<string, string>)SetTo;
		script.Globals["StartDialog"] = (Action)StartDialog;
		script.Globals["EndDialog"] = (Action)EndDialog;
		script.Globals["SetupAnim"] = (Action<string, string, Table>)SetupAnim;
		script.Globals["Say"] = (Action<string, string, string, string, string, string, string, bool, bool>)Say;
		script.Globals["SetActive"] = (Action<string, bool>)SetActive;
		script.Globals["Delay"] = (Action<float>)Delay;
		script.Globals["Play"] = (Action<string, string, float>)Play;
		script.Globals["SetEnd"] = (Action<string, string>)SetEnd;
		script.Globals["SetupLocation"] = (Action<Action>)SetupLocation;
		script.Globals["ChangeLocation"] = (Action<string>)ChangeLocation;
		script.Globals["MoveCamera"] = (Action<string, float, float, float, bool>)MoveCamera;
		script.Globals["CameraTo"] = (Action<string, float, float, bool>)CameraTo;
		script.Globals["InvestigationCompleted"] = (Action)InvestigationCompleted;
		script.Globals["Parallel"] = (Action<Action>)Parallel;
		script.Globals["Sequence"] = (Action<Action>)Sequence;
		script.Globals["ShowInputNameWindow"] = (Action)ShowInputNameWindow;
		script.Globals["ActionCompleted"] = (Action)ActionCompleted;
		script.Globals["PlayLevel"] = (Action<bool>)PlayLevel;
		script.Globals["ShowLocationCaption"] = (Action<string, string>)ShowLocationCaption;
		script.Globals["ShowChapterTitle"] = (Action<string, string>)ShowChapterTitle;
		script.Globals["ZoomCamera"] = (Action<float, float, bool>)ZoomCamera;
		script.Globals["MoveTo"] = (Action<string, string, float>)MoveTo;
		script.Globals["ApplyAnim"] = (Action<string>)ApplyAnim;
		script.Globals["ChangeColor"] = (Action<string>)ChangeColor;
		script.Globals["ResetAnim"] = (Action<string>)ResetAnim;
		script.Globals["SetPlayerCharacter"] = (Action<string>)SetPlayerCharacter;
		script.Globals["OfferEnableNotifications"] = (Action)OfferEnableNotifications;
		script.Globals["FadeIn"] = (Action<float>)FadeIn;
		script.Globals["FadeOut"] = (Action<float>)FadeOut;
		script.Globals["Speech"] = (Action<string, string[][]>)Speech;
		script.Globals["SetInteractive"] = (Action<string, bool>)SetInteractive;
		script.Globals["SetAllInteractive"] = (Action<bool>)SetAllInteractive;
		script.Globals["SetLock"] = (Action<string, bool>)SetLock;
		script.Globals["SetState"] = (Action<string, string>)SetState;
		script.Globals["ShowAnimatedEmotion"] = (Action<string, string, float>)ShowAnimatedEmotion;
		script.Globals["WalkToObject"] = (Action<string, string, float, bool>)WalkToObject;
		script.Globals["ShakeCamera"] = (Action<float, float, int, bool, bool, string>)ShakeCamera;
		script.Globals["Customize"] = (Action<string>)Customize;
		script.Globals["CleanCustomize"] = (Action<string>)CleanCustomize;
		script.Globals["SetCustomizableLock"] = (Action<string, bool>)SetCustomizableLock;
		script.Globals["CustomizableStatePlay"] = (Action<string, string>)CustomizableStatePlay;

		dataFactory = new DataFactory();

		if (commonCode != null)
		{
			script.DoString(commonCode.text);
		}
	}

	/// <summary>
	/// A chapter script must define CreateChapter, CreateInvestigation and
	/// CreateInteractiveEnvironment; each receives dataFactory and its result is converted to the
	/// matching data class.
	/// </summary>
	private void LoadCurrentChapter()
	{
		int chapter = Backend.GetInt("CurrentChapter", 0);
		if (chapter < chapters.Length)
		{
			script.DoString(chapters[chapter].script.text);
			chapterData = script.Call(script.Globals.Get("CreateChapter"), dataFactory).ToObject<ChapterData>();
			investigationData = script.Call(script.Globals.Get("CreateInvestigation"), dataFactory).ToObject<InvestigationData>();
			interactiveEnvironmentData = script.Call(script.Globals.Get("CreateInteractiveEnvironment"), dataFactory).ToObject<InteractiveEnvironmentData>();

			GameField.instance.InitCustomers();

			preparingLocation = true;
			RunFunc("PrepareLocation", () => {
				preparingLocation = false;

				// StartInvestigation runs on a chapter's first start, and again whenever the
				// Tutorial key is not -1; otherwise InvestigationStarted resumes the chapter.
				if ((Backend.GetInt(GetChapterId() + "_start", 0) == 0) || Backend.GetInt("Tutorial", 0) != -1)
				{
					GameField.instance.Map();
					RunFunc("StartInvestigation", () => {
						Backend.SetInt(GetChapterId() + "_start", 1);
					});
				}
				else
				{
					RunFunc("InvestigationStarted", () => {});
				}
			});
		}
		else
		{
			// game complete
			GameField.instance.InitCustomers();

			Backend.SetInt("GameComplete", 1);
			// Clamps the chapter index so that ChaptersFinished stays true.
			Backend.SetInt("CurrentChapter", chapters.Length);
			GameField.instance.messageBox.Show("chapter_complete_header", "chapter_complete_text", () => {}, false);
		}
	}

	void Print(string text)
	{
		AddGameTask(stack => {
			Debug.Log(text);
			stack.Next();
		});
	}

	void SetInt(string key, int val)
	{
		AddGameTask(stack =>  {
			Backend.SetInt(key, val);
			stack.Next();
		});
	}

	void ShowNewTask()
	{
		AddGameTask(stack => {
			NewTask.instance.Show(() => {
				stack.Next();
			});
		});
	}

	void Video(string text)
	{
		AddGameTask(stack => {
			GameVideoPlayer.instance.Play(() => {
				stack.Next();
			});
		});
	}

	void ChapterText(string text)
	{
		AddGameTask(stack => {
			ChapterBegin.instance.Show(text, () => {
				stack.Next();
			});
		});
	}
	
	/// <summary>
	/// The move state is recorded when Lua queues the call, not when the walk runs. Example: target
	/// x 3.47 and y 1.2 is stored as "34,12".
	/// </summary>
	void Walk(string characterUid, string toPointUid, float speedMultiply = 1.0f, bool isPlayAnimation = true)
	{
		var gobj = FindEntity(characterUid);
		if (gobj == null)
		{
			gobj = FindEntity(characterUid);
		}
		if (gobj != null && FindMovePoint(toPointUid) != null)
		{
			var toPos = FindMovePoint(toPointUid).GetComponent<IsoTools.IsoObject>().position;
			AddMoveState(gobj.name, ((int)(toPos.x*10)).ToString() + "," + ((int)(toPos.y*10)).ToString());
		}
		AddGameTask(stack => {
			InteractiveObjectComponent io = Find(characterUid);
			if (io == null)
			{
				GameObject gobj = FindEntity(characterUid);
				if (gobj != null)
				{
					// A walking entity needs an InteractiveObjectComponent; one is added if
					// missing and registered so later lookups find it.
					if (gobj.GetComponent<InteractiveObjectComponent>() == null)
					{
						io = gobj.AddComponent<InteractiveObjectComponent>();
						this.interactiveObjectComponents.Add(io);
					}
					else
					{
						io = gobj.GetComponent<InteractiveObjectComponent>();
						this.interactiveObjectComponents.Add(io);
					}
				}
			}

			ResetAnimNow(characterUid);

			if (isPlayAnimation)
			{
				Animator animator = FindAnimatorEx(characterUid);
				if (animator != null)
				{
					animator.SetBool("Walk", true);
					animator.Play("Walk");
				}
			}

			// An unknown target point finishes the task at once, after the walk animation has
			// already been started.
			if (FindMovePoint(toPointUid) == null)
			{
				stack.Next();
				return;
			}

			if (io != null && FindMovePoint(toPointUid) != null)
			{
				io.Walk(speedMultiply, FindMovePoint(toPointUid), () => {
					// Walks by entities whose name contains "sherlock" also move the camera to the
					// target point.
					if (characterUid.ToLower().Contains("sherlock"))
					{
						FindObjectOfType<LocationCameraBehaviour>().MoveCamera(FindMovePoint(toPointUid).transform.position, 1.0f, 0.0f, -1.0f, true, () => {});
					}
					if (isPlayAnimation)
					{
						Animator animator = FindAnimatorEx(characterUid);
						if (animator != null)
						{
							animator.SetBool("Walk", false);
							animator.Play("Idle");
						}
					}
					stack.Next();
				});
			}
			else
			{
				stack.Next();
			}			
		});
	}

	void WalkToObject(string characterUid, string viewName, float speedMultiply = 1.0f, bool isPlayAnimation = true)
	{
	}
	
	void SetTo(string entityName, string toPointUid)
	{
		MoveTo(entityName, toPointUid, 0.0f);
	}

	void MoveTo(string entityName, string pointUid, float timeSeconds = 0)
	{
		AddGameTask(stack => {
			InteractiveObjectComponent io = Find(entityName);
			if (io != null && FindMovePoint(pointUid) != null)
			{
				io.Move(FindMovePoint(pointUid), () =>
				{
					stack.Next();
				});
			}
			else
			{
				stack.Next();
			}
		});
	}

	void StartDialog()
	{
		AddGameTask(stack => {
			Talk.instance.Show();
			stack.Next();
		});
	}

	void EndDialog()
	{
		AddGameTask(stack => {
			Talk.instance.Close();
			stack.Next();
		});
	}

	void Say(string characterUid, string emotionUid, string textKey, string collocutorUid = null,
	          string nameKey = null, string collocutorEmotionUid = null, string emotionAnimationUid = null, bool isPlayAnimation = true, bool isShowCloud = true)
	{
		AddGameTask(stack => {
			
			// stack.Next is called only from Talk's completion callback, so the character uid must
			// be listed in chapterData.characters for the sequence to continue.
			foreach (var curr in chapterData.characters)
			{
				if (curr.uid == characterUid)
				{
					Talk.instance.Say(curr, emotionUid, textKey, collocutorUid, nameKey, collocutorEmotionUid, emotionAnimationUid, isPlayAnimation, isShowCloud, () => {
						stack.Next();
					});
				}
			}
			
		});
	}
	
	void SetupAnim(string entityName, string animationUid, Table options = null)
	{
		AddGameTask(stack => {

			Animator anim = FindAnimatorEx(entityName);
			if (anim != null)
			{
				// Sets both a bool and a trigger of the same name, so controllers keyed on either
				// respond.
				anim.SetBool(animationUid, true);
				anim.SetTrigger(animationUid);
			}
			stack.Next();
		});
	}

	IEnumerator WaitForAnimationParameter(Animator animator, string animationUid, Action action)
	{   
		while (animator.GetBool(animationUid))
		{
			yield return new WaitForFixedUpdate();
		}
		action();
	}

	void ApplyAnimNow(string characterUid)
	{
		Animator anim = FindAnimatorEx(characterUid);
		if (anim != null)
		{
			ResetAnimNow(characterUid);
			bool found = true;
			// Each match is removed and the loop restarts, because changing a Dictionary while
			// enumerating it throws.
			while (found == true)
			{
				found = false;
				foreach (var curr in animProperties)
				{
					if (curr.Value == characterUid)
					{
						anim.SetBool(curr.Key, true);
						animProperties.Remove(curr.Key);
						found = true;
						break;
					}
				}
			}
		}
	}

	void ApplyAnim(string characterUid)
	{
		AddGameTask(stack => {
			ApplyAnimNow(characterUid);
			stack.Next();
		});
	}

	void ResetAnimNow(string characterUid)
	{
		// Uses FindAnimator, so only animators under iso views and interactive components are
		// reset.
		Animator anim = FindAnimator(characterUid);

		if (anim != null)
		{
			foreach (var curr in anim.parameters)
			{
				// Bool, int and float parameters return to their controller defaults, and triggers
				// are cleared.
				if (curr.type == AnimatorControllerParameterType.Bool)
				{
					anim.SetBool(curr.name, curr.defaultBool);
				}
				
				if (curr.type == AnimatorControllerParameterType.Int)
				{
					anim.SetInteger(curr.name, curr.defaultInt);
				}
				
				if (curr.type == AnimatorControllerParameterType.Float)
				{
					anim.SetFloat(curr.name, curr.defaultFloat);
				}

				if (curr.type == AnimatorControllerParameterType.Trigger)
				{
					anim.ResetTrigger(curr.name);
				}
			}
		}
	}
	
	void ResetAnim(string characterUid)
	{
		AddGameTask(stack => {

			ResetAnimNow(characterUid);
			stack.Next();
		});
	}

	void ChangeColor(string viewName)
	{
		AddGameTask(stack => {
			var gobj = FindEntity(viewName);
			if (gobj != null)
			{
				if (gobj.GetComponent<ChangeColor>())
				{
					gobj.GetComponent<ChangeColor>().Change();
				}
			}
			stack.Next();
		});
	}


	void SetActive(string viewName, bool value)
	{
		AddGameTask(stack => {
			if (value)
			{
				// Unlike Walk, the state is recorded when the task runs, so it is saved only if
				// the sequence reaches this step.
				AddEnableState(viewName);
			}
			else
			{
				AddDisableState(viewName);
			}

			var gobj = FindEntity(viewName);
			if (gobj != null)
			{
				// Objects with a View component are switched through View.SetActive rather than on
				// the GameObject directly.
				if (gobj.GetComponent<View>())
				{
					gobj.GetComponent<View>().SetActive(value);
				}
				else
				{
					gobj.SetActive(value);
				}
			}
			stack.Next();
		});
	}

	/// <summary>
	/// This and the other empty bindings below queue no task, so a script call to them takes no
	/// effect and the sequence moves straight on.
	/// </summary>
	void SetAllInteractive(bool value)
	{
	}

	void SetInteractive(string viewName, bool value)
	{
	}

	void SetLock(string viewName, bool value)
	{
	}

	void SetCustomizableLock(string viewName, bool value)
	{
	}

	void SetState(string viewName, string stateName)
	{
		AddGameTask(stack => {
			InteractiveObjectComponent io = Find(viewName);
			if (io != null)
			{
				io.SetState(stateName);
				// Waits 0.01 seconds before continuing, giving the new state a short pause to
				// apply.
				StartCoroutine(waitThenCallback(0.01f, () => {
					stack.Next();
				}));
			}
			else
			{
				stack.Next();
			}
		});
	}

	IEnumerator WaitForFinishedRotation(InteractiveObjectComponent io, Action action)
	{   
		while (!io.FinishedRotation())
		{
			yield return new WaitForFixedUpdate();
		}
		action();
	}

	void Delay(float delaySeconds)
	{
		AddGameTask(stack => {
			StartCoroutine(waitThenCallback(delaySeconds, () => {
				stack.Next();
			}));
		});
	}

	void Play(string entityName, string animationUid = null, float extraDelay = 1.0f)
	{
		AddGameTask(stack => {
			if (animationUid != null)
			{
				Animator anim = FindAnimatorEx(entityName);
				if (anim != null)
				{
					anim.StopPlayback();
					// Update(0) applies the Play at once, so the state info read next describes
					// the new clip. The wait is clip length plus extraDelay minus 1: length 2.5
					// with extraDelay 1.5 waits 3 seconds, and the default extraDelay waits
					// exactly the clip length.
					anim.Play(animationUid);
					anim.Update(0);
					StartCoroutine(waitThenCallback(anim.GetCurrentAnimatorStateInfo(0).length + extraDelay - 1.0f, () => {
						stack.Next();
				    }));
				}
				else
				{
					if (FindEntity(entityName) != null)
					{
						stack.Next();
					}
					else
					{
						stack.Next();
					}
				}
			}
			else
			{
				stack.Next();
			}
		});
	}

	IEnumerator WaitForAnimationLayer(Animator animator, string animationUid, Action action)
	{   
		while (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("BaseLayer"))
		{
			yield return new WaitForFixedUpdate();
		}
		action();
	}

	void SetEnd(string entityName, string animationUid = null)
	{
	}

	Action postChangeLocation = null;
	
	void SetupLocation(Action scriptAction)
	{
		AddGameTask(stack =>
		{
			// Stored and run by SetupLevel after the next matching scene load, not run here.
			postChangeLocation = scriptAction;
			stack.Next();
		});
	}

	void ChangeLocation(string locationUid)
	{
		AddGameTask(stack =>
		{
			// This task does not call Next; the stack stays paused until SetupLevel resumes it
			// after the scene load.
			currentStackAfterChangeLocation = stack;

			if (preparingLocation)
			{
				string loc = Backend.GetString("OverrideLocation", "");
				if (!string.IsNullOrEmpty(loc))
				{
					locationUid = loc;
					Backend.DeleteKey("OverrideLocation");
				}
			}

			locationAfterChangeLocation = locationUid;
			// When LoadScene returns false, SetupLevel is run here so the paused stack still
			// continues.
			if (!Backend.instance.LoadScene(locationUid, 90.0f))
			{
				SetupLevel();
			}
		});
	}

	void ShowLocationCaption(string locationCaptionKey, string timeKey)
	{
		AddGameTask(stack =>
		{
			LocationCaption.instance.Show(locationCaptionKey, timeKey, () => {
				stack.Next();
			});
		});
	}
	
	void MoveCamera(string entityName, float timeSeconds = 3.0f, float zoom = 0.0f, float zoomTimeSeconds = -1.0f, bool zoomWithEasing = true)
	{
		AddGameTask(stack =>
		{
			GameObject point = FindEntity(entityName);
			if (point != null)
			{
				// Offsets the camera target by 8 units along the z axis from the entity's
				// position.
				Vector3 cameraPos = point.transform.position + Vector3.forward * 8;
				
				FindObjectOfType<LocationCameraBehaviour>().MoveCamera(cameraPos, timeSeconds, zoom, zoomTimeSeconds, zoomWithEasing, () =>  {
					stack.Next();
				});
			}
			else
			{
				stack.Next();
			}
		});
	}

	void CameraTo(string entityName, float speedMultiply = 1.0f, float zoom = 0.0f, bool zoomWithEasing = true)
	{
		AddGameTask(stack =>
		{
			Vector3 cameraPos = FindEntityPos(entityName);
			// An entity sitting exactly at the origin is treated as not found and skipped.
			if (cameraPos != Vector3.zero)
			{
				FindObjectOfType<LocationCameraBehaviour>().CameraTo(cameraPos, speedMultiply, zoom, zoomWithEasing, () =>  {
					stack.Next();
				});
			}
			else
			{
				stack.Next();
			}
		});
	}

	void InvestigationCompleted()
	{
		AddGameTask(stack =>
		{
			InvestigationComplete.instance.Show(GameField.instance.GetCaseReward(), () => {
				stack.Next();
			});
		});
	}

	/// <summary>
	/// The first call runs the Lua body into a throwaway stack, so its immediate effects, such as
	/// Walk recording move states, happen when queued and its tasks are dropped. The queued task
	/// calls the body again into a parallel stack and continues the outer stack only after that
	/// inner stack finishes.
	/// </summary>
	void Parallel(Action scriptAction)
	{
		PushStack(true);
		scriptAction();
		PopStack();
		
		AddGameTask(stack =>
		{
			GameStack inner = PushStack(true);
			scriptAction();
			RunStack(inner, () => {
				PopStack();
				stack.Next();
			});
		});
	}
	
	/// <summary>
	/// Same two-pass pattern as Parallel, but the inner stack is created as sequential.
	/// </summary>
	void Sequence(Action scriptAction)
	{
		PushStack();
		scriptAction();
		PopStack();

		AddGameTask(stack =>
		{
			GameStack inner = PushStack();
			scriptAction();
			RunStack(inner, () => {
				PopStack();
				stack.Next();
			});
		});
	}

	void ShowChapterTitle(string header, string title)
	{
		AddGameTask(stack =>
		{
			ChapterTitle.instance.Show(header, title, () => {
				stack.Next();
			});
		});
	}

	void ShowInputNameWindow()
	{
	}

	void ActionCompleted()
	{
	}

	IEnumerator WaitWhilePlaying(UnityAction action)
	{
		GameField.instance.Play();
		// Waits at least three seconds before checking whether play has stopped, and gives up
		// early only once that time has passed and the object is being destroyed.
		float t = 0.0f;
		while (true)
		{
			t += Time.deltaTime;
			if (t > 3.0f && (GameField.instance.IsPlaying() == false || IsDestroying() == true))
			{
				break;
			}
			yield return new WaitForFixedUpdate();
		}
		action();
	}

	void PlayLevel(bool skipGoals = false)
	{
		AddGameTask(stack =>
		{
			StartCoroutine(WaitWhilePlaying(() => {
				stack.Next();
			}));
		});
	}

	void ZoomCamera(float zoom, float timeSeconds, bool useEasing = true)
	{
	}

	void OfferEnableNotifications()
	{
	}
	
	void SetPlayerCharacter(string characterUid)
	{
	}
	
	void FadeIn(float durationSeconds = -1.0f)
	{
	}

	void FadeOut(float durationSeconds = -1.0f)
	{
	}

	void Speech(string characterUid, string[][] speechKeys)
	{
	}

	void ShowAnimatedEmotion(string characterUid, string animatedEmotionUid, float durationSeconds = -1.0f)
	{
	}

	void ShakeCamera(float durationSeconds, float strength, int vibrato, bool fadeOut = true, bool relative = false, string targetEntityName = null)
	{
	}

	void Customize(string objectUid)
	{
	}

	void CleanCustomize(string objectUid)
	{
	}
	
	void CustomizableStatePlay(string objectUid, string animationUid)
	{
	}
}
