/*
 * Chapter title banner that fades in and closes after maxTime seconds, on a tap of back or on
 * Escape. The optional callback runs once, when closing begins. IsVisible lets other code check
 * whether it is showing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChapterBegin : MonoBehaviour
{
  public static ChapterBegin instance;
  public Button back;
  public Text chapterTitle;
  public float maxTime = 3f;
  private CanvasGroup cg;
  private float t;
  private bool closeWindow;
  private float time;
  private UnityAction ev;

  public static bool IsVisible()
  {
    return ChapterBegin.instance != null && ChapterBegin.instance.gameObject.activeSelf;
  }

  private void Start()
  {
    ChapterBegin.instance = this;
    // Only the back object's CanvasGroup fades.
    this.cg = this.back.GetComponent<CanvasGroup>();
    this.gameObject.SetActive(false);
  }

  private void Close()
  {
    this.closeWindow = true;
    GameField.instance.Sfx("btn", 1f);
    GameField.instance.Sfx("window", 1f);
  }

  public void Show(string text, UnityAction _ev = null)
  {
    this.time = 0.0f;
    this.chapterTitle.text = LocalizationLoader.Localize(text);
    // Listeners are replaced on each Show, so Close is not added again with every call.
    this.back.onClick.RemoveAllListeners();
    this.back.onClick.AddListener(new UnityAction(this.Close));
    this.ev = _ev;
    this.closeWindow = false;
    this.t = 0.0f;
    this.gameObject.SetActive(true);
    this.cg.alpha = 0.0f;
  }

  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      this.closeWindow = true;
      GameField.instance.Sfx("window", 1f);
    }
    this.cg.alpha = this.t * 2f;
    this.time += Time.deltaTime;
    // The callback runs on the first closing frame and is then cleared so it runs only once; time
    // keeps counting, so closing continues once maxTime has passed.
    if (this.closeWindow || (double) this.time > (double) this.maxTime)
    {
      if (this.ev != null)
      {
        this.ev.Invoke();
        this.ev = null;
      }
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
