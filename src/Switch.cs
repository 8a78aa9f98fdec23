/*
 * A two-state toggle whose state is whether the on object is active; each click plays a sound and
 * swaps which of on and off is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class Switch : MonoBehaviour
{
    public GameObject on;
    public GameObject off;
    public Button button;

    void Start()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(() =>
        {
            AudioManager.Sfx("button");
            Set(!GetState());
        });
    }

    public bool GetState()
    {
        return on.activeSelf;
    }

    public void Set(bool state)
    {
        on.SetActive(state);
        off.SetActive(!state);
    }
}
