/*
 * Shows a reward popup that credits gems as soon as it opens and closes when play is pressed. Show
 * resets the animation state and wires the button. Update drives a progress value t, which rises
 * at two per second to a 0.9 cap while the popup is open. While closing, t falls, and the popup
 * deactivates once t drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvestigationComplete : MonoBehaviour
{
    public static InvestigationComplete instance;


    public Button play;

    public RectTransform frame;

    public Text reward;

    public Animation animBox;

    CanvasGroup cg;
    float t;

    void Start()
    {
        instance = this;
        cg = frame.GetComponent<CanvasGroup>();
        gameObject.SetActive(false);
    }

    public void Show(int _reward, UnityEngine.Events.UnityAction _ev)
    {
        GameField.instance.Sfx("window", 1);
        reward.text = "+" + _reward.ToString();
        time = 0;
        closeWindow = false;
        t = 0;
        gameObject.SetActive(true);
        cg.alpha = 0;
        // Gems are credited on Show, not on the button press; for a reward of 50, the label reads
        // +50 and Gems grows by 50.
        Backend.SetInt("Gems", Backend.GetInt("Gems", 0) + _reward);
        play.onClick.RemoveAllListeners();
        play.onClick.AddListener(() => {
            _ev.Invoke();
            closeWindow = true;
        });
        animBox.Stop();
        animBox.Play();


    }

    bool closeWindow;
    float time;
    void Update()
    {



        frame.transform.localScale = Vector3.one * (1.5f * GameField.easeInOutBack(t) + 1.1f) * 0.6f;
        cg.alpha = t * 2;

        time += Time.deltaTime;

        if (closeWindow)
        {
            t -= Time.deltaTime * 2;
            if (t < 0)
            {
                gameObject.SetActive(false);
                t = 0;
            }
        }
        else
        {
            t += Time.deltaTime * 2;
            if (t > 0.9f)
            {
                t = 0.9f;
            }
        }
    }
}
