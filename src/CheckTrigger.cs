/*
 * Relays this object's 2D trigger enter, stay and exit callbacks to C# events so other scripts can
 * react without their own trigger handlers; with no subscribers each callback does nothing.
 */
using UnityEngine;

public class CheckTrigger : MonoBehaviour
{
    bool _isOnTriggerEnter;
    public bool IsOnTriggerEnter { get => _isOnTriggerEnter; set => _isOnTriggerEnter = value; }

    public event System.Action<Collider2D> OnTriggerEnterAction;
    public event System.Action<Collider2D> OnTriggerExitAction;

    public event System.Action<Collider2D> OnTriggerStayAction;
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (OnTriggerEnterAction != null)
        {
            OnTriggerEnterAction(collider);
        }
    }
    void OnTriggerExit2D(Collider2D collider)
    {
        if (OnTriggerExitAction != null)
        {
            OnTriggerExitAction(collider);
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        // Stay fires on every physics step while the overlap lasts, so subscribers run repeatedly.
        if(OnTriggerStayAction!=null)
        {
            OnTriggerStayAction(collider);
        }
    }
}
