/*
 * On the first collision with an object tagged Salt, starts step3's salt animation, then latches
 * isCollision and disables this drag.
 */
using UnityEngine;
public class FlowerSaltOnTrigger : MonoBehaviour
{
    public FlowerIceStreamStep3 step3;
    bool isCollision;
    void OnCollisionEnter2D(Collision2D coll)
    {
        if(!isCollision && coll.transform.CompareTag("Salt"))
        {
            MyUtil.Log("-------开始碰撞-----Salt-------");
            step3.SaltAnimi();
            isCollision = true;
            transform.GetComponent<UGUIDrag>().enabled = false;
        }
    }
}
