/*
 * Level-complete screen. Show fills in the coin reward and fades the panel in while the character
 * slides in from the left. The continue button marks the level finished, advances level, and flies
 * the star and coins to their counters. Delayed callbacks then start the screen fade at 2 seconds
 * and end the game at 3 seconds. Show relies on cg, which is assigned in Start.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Win : MonoBehaviour
{
    public static Win instance;

    public GameObject jenny;
    public GameObject star;
    public GameObject coin;
    public GameObject targetCoin;
    public GameObject targetStar;
    public Button btnContinue;
    public Text goldWin;
    public Text stars;
    public GameObject bg;
    public GameObject taptocontinue;
    int coinsWin = 0;
    CanvasGroup cg;

    Vector3 defaultJennPos;

    void Start()
    {
        defaultJennPos = jenny.transform.localPosition;
        // The character starts a third of the screen width to the left. Update slides it back by
        // that distance per second, so it arrives after one second.
        jenny.transform.localPosition += Vector3.left * Camera.main.pixelWidth / 3f;
        instance = this;
        gameObject.SetActive(false);
        cg = GetComponent<CanvasGroup>();
        btnContinue.onClick.AddListener(() =>
        {
            Backend.SetInt("levelfinished" + Backend.GetInt("level", 0), 1);
            Backend.SetInt("level", Backend.GetInt("level", 0) + 1);
            btnContinue.interactable = false;
            taptocontinue.SetActive(false);
            goldWin.gameObject.SetActive(false);
            coin.gameObject.SetActive(false);
            star.GetComponent<StarAnimator>().enabled = false;
            ObjectMove sm = bg.AddComponent<ObjectMove>();
            sm.MoveTo(bg.transform.position, 0.001f, 10f, 0);
            ObjectMove om = star.AddComponent<ObjectMove>();
            om.MoveTo(targetStar.transform.position, 0.5f, 1.5f, -1);
            AudioManager.Sfx("gold");
            // Spawns one flying coin per 4 won, each carrying 4 except the last, which carries the
            // remainder. For example, 10 coins spawn three that carry 4, 4 and 2.
            for (int i = 0; i < coinsWin; i += 4)
            {
                GameObject g = Instantiate(coin);
                g.gameObject.SetActive(true);
                g.transform.SetParent(transform.parent);
                g.transform.position = coin.transform.position;
                g.transform.localScale = Vector3.one * 0.6f;
                om = g.AddComponent<ObjectMove>();
                if (i + 4 <= coinsWin)
                    om.MoveTo(targetCoin.transform.position, 0f, 1.5f, 4);
                else
                    om.MoveTo(targetCoin.transform.position, 0f, 1.5f, coinsWin - i);
            }

            StartCoroutine(waitThenCallback(2f, delegate
            {
                Fader.fader.fadein = true;
            }));

            StartCoroutine(waitThenCallback(3f, delegate
            {
                Solitaire.EndGame(true);
            }));
        });
    }

    System.Collections.IEnumerator waitThenCallback(float time, UnityAction callback)
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(time);
        callback();
    }

    public void Show(int coins)
    {
        goldWin.text = coins.ToString();
        coinsWin = coins;
        cg.alpha = 0f;
        base.gameObject.SetActive(true);
        AudioManager.Sfx("win");
    }

    void Update()
    {
        // Shows the stored Coins value, refreshed every frame while the screen is open.
        stars.text = Backend.GetInt("Coins", 0).ToString();
        jenny.transform.localPosition = Vector3.MoveTowards(jenny.transform.localPosition, defaultJennPos, Camera.main.pixelWidth / 3f * Time.deltaTime);
        cg.alpha += Time.deltaTime;
        if (cg.alpha > 1f)
            cg.alpha = 1f;
    }
}
