/*
 * On the first collision with an object tagged Butter, it starts step3's ButterControl coroutine
 * on this component. It then latches isCollision and disables dragging, so later hits do nothing.
 */
using UnityEngine;

// 撒黄油碰撞
public class ButterOnTrigger : MonoBehaviour
{
    public FishIceStreamStep3 step3;

    private bool isCollision;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (!isCollision && coll.transform.CompareTag("Butter"))
        {
            MyUtil.Log("-------开始碰撞-----Butter-------");
            StartCoroutine(step3.ButterControl());
            isCollision = true;
            GetComponent<UGUIDrag>().enabled = false;
        }
    }
}
