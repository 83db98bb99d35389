/*
 * Drives one draggable cream item in a scroll list: it hooks the UGUIDrag begin, end and validity
 * events and keeps the item small and hidden while idle. On release it hands the drop point and
 * the parent's numeric name to GlassicStep2, which creates the cream.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CreamDragStep2 : MonoBehaviour
{
    public GlassicStep2 step2;
    public ScrollRect sr;
    private UGUIDrag _dragItem;
    // Use this for initialization
    void Start()
    {
        _dragItem = transform.GetComponent<UGUIDrag>();
        _dragItem.OnBeginDragAction += OnBeginDragAction;
        _dragItem.OnEndDragAction += OnEndDragAction; ;
        _dragItem.DragValidCheckEvent += DragValidCheck;
        transform.localScale = new Vector2(0.8f, 0.8f);
    }
    void OnBeginDragAction(UGUIDrag drag, PointerEventData data)
    {
        MyUtil.PlayOnceM("Spoon ice into snow cone");
        MyUtil.Showobject(step2.handMove, false);
        step2.CurDragItem = _dragItem;
        MyUtil.SetImageAlpha(transform, 1);
        transform.localScale = Vector2.one;
        MyUtil.Log("可以拖");
    }
    void OnEndDragAction(UGUIDrag drag, PointerEventData data)
    {
        MyUtil.Showobject(step2.handMove, false);
        MyUtil.SetImageAlpha(transform, 0);
        transform.localPosition = Vector2.zero;
        transform.localScale = new Vector2(0.25f, 0.25f);
        // The parent object's name must parse as an integer. The screen position goes through the
        // main camera so the cream is created under the pointer.
        step2.CreateCream(Camera.main.ScreenToWorldPoint(data.position), int.Parse(transform.parent.name));
    }
    bool DragValidCheck(PointerEventData data)
    {
        bool res = MyUtil.CheckDragAngle(sr, data);
        MyUtil.SetImageAlpha(transform, 0);
        transform.localScale = res ? Vector2.one : new Vector2(0.25f, 0.25f);
        return res;
    }
}
