/*
 * On pointer press, moves this object last among its siblings, so UI draws it on top.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SetAsLastSiblingAfterTouch : MonoBehaviour , IPointerDownHandler {

	public void OnPointerDown(PointerEventData eventData)
	{
		transform.SetAsLastSibling();
	}
}
