/*
 * Any collision disables this drag; only the first, while isInSide is false, starts step2's
 * SprinkleFlour coroutine.
 */
using UnityEngine;
public class FlowerSpoonOnTrigger : MonoBehaviour
{
    public bool isInSide = false;
    public FlowerIceStreamStep2 step2;

    void OnCollisionEnter2D(Collision2D coll)
    {
        MyUtil.Log("-------开始碰撞------------");
        transform.GetComponent<UGUIDrag>().enabled = false;
        if (!isInSide)
        {
            StartCoroutine(step2.SprinkleFlour());
            isInSide = true;
        }
    }
}
