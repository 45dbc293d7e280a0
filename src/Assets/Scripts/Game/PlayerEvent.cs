/*
 * Turns pointer drags into steering. Each drag position is measured against the point where the
 * drag began, and the difference is passed to GameManager.RotatePlayerCar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// 处理玩家行为
/// </summary>
public class PlayerEvent : MonoBehaviour, IPointerDownHandler , IPointerUpHandler, IBeginDragHandler,IDragHandler,IEndDragHandler{
    private Vector3 startPoint;

    //新方法
    public void OnPointerDown(PointerEventData eventData) {
    }

    //新方法
    public void OnPointerUp(PointerEventData eventData) {
        
    }

    //新方法
    public void OnBeginDrag(PointerEventData eventData) {
        startPoint = PositionWithEventData(eventData);
    }

    //新方法
    public void OnDrag(PointerEventData eventData) {
        
        Vector3 v = PositionWithEventData(eventData);

        // The direction is measured from the start of the drag, not from the previous frame.
        Vector3 d = v - startPoint;

        GameManager.Instance.RotatePlayerCar(d);
    }
    //新方法
    public void OnEndDrag(PointerEventData eventData) {
    }

    public Vector3 PositionWithEventData(PointerEventData eventData) {
        RectTransform r = null;
        // If the pointer is not over a RectTransform the position is Vector3.zero, and that zero
        // still enters the difference in OnDrag.
        if (eventData.pointerEnter != null && eventData.pointerEnter.transform as RectTransform) {
            r = eventData.pointerEnter.transform as RectTransform;
        } else {
            return Vector3.zero;
        }

        Vector3 outScreen;
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(r, eventData.position, eventData.pressEventCamera, out outScreen)) {
        }
        return outScreen;
    }
}
