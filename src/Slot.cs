/*
 * Holds a slot's income, requirement and header texts and its build button so that other code can
 * fill them in.
 */
using UnityEngine;
using UnityEngine.UI;
public class Slot : MonoBehaviour
{
    public Text income;
    public Text require;
    public Text header;
    public Button build;
}
