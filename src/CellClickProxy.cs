/*
 * Relays mouse events from this child collider to its parent cell; right clicks are polled during
 * hover because OnMouseDown fires only for the left button.
 */
using UnityEngine;

public class CellClickProxy : BaseBehavior {

    void OnMouseDown()
    {
        transform.parent.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
    }

    void OnMouseOver()
    {
        transform.parent.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
        if (Input.GetMouseButtonDown(1)) {
            transform.parent.SendMessage("OnRightClick", SendMessageOptions.DontRequireReceiver);
        }
    }


}
