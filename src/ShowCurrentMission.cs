/*
 * Declares button, collider and drag fields, but Start and Update have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ShowCurrentMission : MonoBehaviour
{
    Button button;
    Collider box;

    bool dragging;
    Vector3 draggingPos;
    void Start()
    {
    }

    void Update()
    {

    }
}
