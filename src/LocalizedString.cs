/*
 * Replaces the text of a Text or TextMesh on the same object with its translation, using the text
 * present at Start as the key. Update translates again every frame, so a language that loads after
 * Start still shows up. UpdateFromKey swaps in a new key.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedString : MonoBehaviour
{
    string key;

    void Start()
    {
        if (gameObject.GetComponent<Text>() != null)
        {
            // The key is captured before the first translation overwrites the text, so later
            // frames keep looking up the original key rather than the translated string.
            key = gameObject.GetComponent<Text>().text;

            LocalizeNow();
        }

        if (gameObject.GetComponent<TextMesh>() != null)
        {
            key = gameObject.GetComponent<TextMesh>().text;

            LocalizeNow();
        }
    }

    public void UpdateFromKey(string theKey)
    {
        key = theKey;
        LocalizeNow();
    }

    public static string Localize(string key, bool returnEmpty = false)
    {
        return LocalizationLoader.Localize(key, returnEmpty);
    }

    void Update()
    {
        LocalizeNow();
    }

    private void LocalizeNow()
    {
        // If no key has been captured yet, it is read from the current text, with Text checked
        // before TextMesh.
        if (key == null || key == "")
        {
            if (gameObject.GetComponent<Text>() != null)
            {
                key = gameObject.GetComponent<Text>().text;
            }

            if (key == null || key == "")
            {
                if (gameObject.GetComponent<TextMesh>() != null)
                {
                    key = gameObject.GetComponent<TextMesh>().text;
                }
            }
        }
        // With an empty key the text is left untouched.
        if (key == null || key == "")
        {
            return;
        }
        
        string val = LocalizedString.Localize(key);

        if (gameObject.GetComponent<Text>())
        {
            gameObject.GetComponent<Text>().text = val;
        }

        if (gameObject.GetComponent<TextMesh>())
        {
            gameObject.GetComponent<TextMesh>().text = val;
        }
    }
}
