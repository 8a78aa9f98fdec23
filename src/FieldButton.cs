/*
 * Turns pointer input on a board cell into GameField calls. A press sends Info, and a release with
 * no drag sends Tap. While the mouse button is held, Update sends Drag once the pointer moves past
 * a snap distance, Dragging on other frames, and EndDrag on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FieldButton : Button {
	
	private Vector3 defaultPos;

	public new void Start()
	{
		base.Start();
		defaultPos = this.transform.localPosition;
		transition = Selectable.Transition.None;
	}
	
	private Vector3 touchPos;
	
	bool touch;
	bool drag;

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);

		GameField.instance.Enter(this);
	}
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
		
		touchPos = Input.mousePosition;
		touch = true;
		
		GameField.instance.Info(this);
	}
	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		
		if(!drag)
		{
			GameField.instance.Tap(this);
		}
	}
	
	private void Update()
	{
		if(Input.GetMouseButton(0))
		{
			Tile t = GetComponentInChildren<Tile>();

			float mouseDist = (Input.mousePosition - touchPos).magnitude;

			// Energy tiles with a non-zero maxEnergy use the larger threshold. Both values are
			// pixels at 1500 wide, so 30 becomes 60 on a 3000-pixel screen.
			float snapDist = (t == null || !t.energy || t.maxEnergy == 0) ? 
					Backend.RemoteGetInt("SnapDistance",10) : Backend.RemoteGetInt("SnapDistanceEnergy",30);

			snapDist = snapDist * Camera.main.pixelWidth / 1500f;

			if(touch && mouseDist > snapDist)
			{
				GameField.instance.Drag(this);
				touch = false;
				drag = true;
			}
			else
			{
				GameField.instance.Dragging(this);
			}
		}
		else
		{
			if(drag)
			{
				GameField.instance.EndDrag(this);
				drag = false;
			}
			
			touch = false;
		}
	}

}
