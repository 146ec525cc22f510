/*
 * Forwards drag and click events on this object to a BikeSelectionHandler: drag start, drag deltas
 * and drag end pass straight through, and a click steps the selection one vehicle left or right as
 * ActionWhenClicked says.
 */
using UnityEngine;

public class BikeSelectDragHandler : MonoBehaviour
{
	public PickCar pickCar;
	public BikeSelectionHandler HandlerScript;
    public ClickAction ActionWhenClicked = ClickAction.None;
	public enum ClickAction
    {
        None,
        MoveLeft,
        MoveRight
    };

	private void OnDrag(Vector2 Delta)
	{
		HandlerScript.DragSelection(Delta);


	}

	private void OnDragStart()
	{
		HandlerScript.OnDragStart();
	}

	private void OnDragEnd()
	{
		HandlerScript.OnDragEnd();
	}

    private void OnClick()
    {
        switch (ActionWhenClicked)
        {
            case ClickAction.MoveLeft:
                HandlerScript.ChangeSelection(-1);
                break;
            case ClickAction.MoveRight:
				Debug.Log("拖动");
                HandlerScript.ChangeSelection(1);
                break;
        }
    }
}
