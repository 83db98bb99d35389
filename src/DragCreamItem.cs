using UnityEngine;

public class DragCreamItem : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 超出摄像机可视范围
    /// </summary>
    void OnBecameInvisible()
    {
        MyUtil.Log("在摄像机外");
        Destroy(transform.gameObject);
    }
}
