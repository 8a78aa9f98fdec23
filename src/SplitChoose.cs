using UnityEngine;

public class SplitChoose : MonoBehaviour
{
    public GameObject a;
    public GameObject b;
    public string variable;
    // Start is called before the first frame update
    void Start()
    {
        a.SetActive(!Backend.RemoteGetBool(variable, false));
        b.SetActive(!a.activeSelf);
    }
}
