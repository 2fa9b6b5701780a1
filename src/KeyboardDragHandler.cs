/*
 * Moves this object to the pointer's screen position while it is dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardDragHandler : MonoBehaviour, IDragHandler {
    public void OnDrag(PointerEventData eventData) {
        transform.position = eventData.position;
    }
}
