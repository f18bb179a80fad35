/*
 * Turns the same object's SimpleSpring off when a pointer drag begins and back on when the drag
 * ends, through the EventSystem drag callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(SimpleSpring))]
public class DisableSpringOnDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

  private SimpleSpring spring;

  void Awake() {
    spring = GetComponent<SimpleSpring>();
  }

  public void OnEndDrag(PointerEventData eventData) {
    spring.SpringActive = true;
  }

  public void OnBeginDrag(PointerEventData eventData) {
    spring.SpringActive = false;
  }

}
