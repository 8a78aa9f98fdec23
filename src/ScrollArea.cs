/*
 * Turns a press on its area into sideways drags of the linked Location. On each frame the button
 * is held after a press here, the x movement since the last frame is passed to Location.Drag.
 * Releasing the button anywhere ends the drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollArea : Button {

    Vector3 defaultPos;
    Vector3 touchPos;
    bool touch;

    Location loc;

	public void Start () {
        base.Start();
        // Turning off the transition means a press gives no tint feedback.
        transition = Selectable.Transition.None;
	}

    public void SetLocation(Location _loc)
    {
        loc = _loc;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        
        touchPos = Input.mousePosition;

        touch = true;
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        touch = false;
        base.OnPointerUp(eventData);
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (touch)
            {
                loc.Drag(Input.mousePosition.x - touchPos.x);
                touchPos = Input.mousePosition;
            }
        }
        else
        {
            touch = false;
        }
    }
}
