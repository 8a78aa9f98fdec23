/*
 * Manages one renovation spot with several interchangeable decoration variants. It tracks which
 * variant is chosen, which variants have ever been bought, and the price its Location sets.
 * LoadState must run first, because it sets location, hides every variant and reads the save; Init
 * then shows the saved choice. Preview fades a variant in with a shine effect, CancelPreview
 * restores the chosen one, and Accept commits a variant, records its first unlock and saves, under
 * a key built from the parent's name and this object's name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Coffee.UIExtensions;

public class LocationUpgrade : MonoBehaviour
{
    [HideInInspector]
    public int price;

    public LocationUpgrade[] required;

    List<bool> unlock;

    public GameObject[] upgrades;
    int currentId;

    public Color[] colors;

    public GameObject deactivate;

    [HideInInspector]
    public Location location;

    void OnDrawGizmos()
    {
        float size = 20;

        Gizmos.color = Color.red;

        Gizmos.DrawSphere(transform.position, size);

        if (colors.Length != 0)
        {
            Vector3 pos = transform.position + Vector3.down*size;

            // Places one cube per color below the sphere, each size*3/count apart.
            pos += Vector3.left * (size * colors.Length - size - size);

            foreach(var item in colors)
            {
                Gizmos.color = new Color(item.r, item.g, item.b, 1);
                Gizmos.DrawCube(pos, new Vector3(size, size, size));

                pos += Vector3.right * 1f / colors.Length * size * 3;
            }
        }
    }

    public void LoadState(Location _location)
    {
        location = _location;

        unlock = new List<bool>();

        foreach (var item in upgrades)
        {
            item.SetActive(false);

            unlock.Add(false);
        }

        currentId = -1;
        if (!Backend.HasKey(transform.parent.name + "_" + name))
            return;

        // The saved form is the current id followed by one 0/1 flag per variant, each ending in a
        // comma. For example, "1,1,1,0," means variant 1 is shown and variants 0 and 1 are bought.
        // A value that does not parse as a number makes int.Parse throw.
        string[] strs = Backend.GetString(transform.parent.name + "_" + name, "").Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

        currentId = int.Parse(strs[0]);

        // The flags are rebuilt from the save; variants added since it was written are not bought.
        unlock.Clear();
        for (int i = 1; i < strs.Length; ++i)
        {
            unlock.Add(int.Parse(strs[i]) > 0);
        }
        while (unlock.Count < upgrades.Length) unlock.Add(false);
    }

    public void Init()
    {
        Show(currentId);
    }

    IEnumerator ShinyObject(GameObject obj)
    {
        obj.SetActive(true);

        // A copy of the location's effect image takes on the variant's sprite and size while the
        // real image is hidden. After the fade the real image is shown again and the copy is
        // destroyed.
        Image img = Instantiate(location.effect);
        img.transform.SetParent(obj.transform);
        img.transform.localScale = Vector3.one;
        img.transform.localPosition = Vector3.zero;
        img.GetComponent<RectTransform>().sizeDelta = obj.GetComponent<RectTransform>().sizeDelta;
        img.sprite = obj.GetComponent<Image>().sprite;
        obj.GetComponent<Image>().enabled = false;

        img.gameObject.SetActive(true);

        UIShiny shiny = img.GetComponent<UIShiny>();

        float t = 0;
        // t grows by Time.deltaTime on each step and drives both the alpha and the shine position,
        // so the fade lasts about one second.
        while(t < 1.0f)
        {
            img.color = new Color(1, 1, 1, t);

            t += Time.deltaTime;

            shiny.location = t;

            yield return new WaitForFixedUpdate();
        }

        obj.GetComponent<Image>().enabled = true;

        Destroy(img.gameObject);
    }

    public void Preview(int id)
    {
        for(int i = 0; i < upgrades.Length; ++i)
        {
            if(i == id)
            {
                if (deactivate != null) deactivate.SetActive(false);

                StartCoroutine(ShinyObject(upgrades[i]));
            }
            else
            {
                upgrades[i].SetActive(false);
            }
        }
    }

    public void Accept(int id)
    {
        foreach (var item in upgrades)
        {
            item.SetActive(false);
        }

        currentId = id;

        upgrades[id].SetActive(true);

        // The analytics event fires only the first time a variant is bought.
        if (unlock[id] == false)
            GameEvents.Event("meta", name, location.name, (id + 1).ToString());

        unlock[id] = true;

        SaveState();
    }

    public void CancelPreview()
    {
        // The placeholder object shows only when no variant has been chosen.
        if (deactivate != null) deactivate.SetActive(currentId == -1);

        for (int i = 0; i < upgrades.Length; ++i)
        {
            upgrades[i].SetActive(i == currentId);
        }
    }

    public void SaveState()
    {
        string str = currentId + ",";
        foreach (var item in unlock)
        {

            str += (item ? "1" : "0") + ",";
        }

        Backend.SetString(transform.parent.name + "_" + name, str);
    }

    public int Active()
    {
        return currentId;
    }

    public bool IsAvailable()
    {
        // Checks only direct requirements, unlike the recursive check in Location.
        if (required.Length == 0) return true;
        foreach (var item in required)
        {
            if (item.Active() == -1) return false;
        }
        return true;
    }

    public bool Unlocked(int id)
    {
        return unlock[id];
    }

    public void Show(int id)
    {
        if (deactivate != null) deactivate.SetActive(true);

        foreach (var item in upgrades)
        {
            item.SetActive(false);
        }

        // Whether anything shows depends on currentId, but the variant shown is the id passed in;
        // Init passes currentId, so the two agree there.
        if (currentId == -1) return;

        if (deactivate != null) deactivate.SetActive(false);

        upgrades[id].SetActive(true);
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
