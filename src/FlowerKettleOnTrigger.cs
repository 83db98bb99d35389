/*
 * On the first collision with an object tagged Kettle, calls step3's water prompt, then latches
 * isCollision and disables this drag.
 */
using UnityEngine;
public class FlowerKettleOnTrigger : MonoBehaviour
{
    public FlowerIceStreamStep3 step3;
    bool isCollision;
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!isCollision && coll.transform.CompareTag("Kettle"))
        {
            MyUtil.Log("-------开始碰撞-----Kettle-------");
            step3.DropWaterPrompt();
            isCollision = true;
            transform.GetComponent<UGUIDrag>().enabled = false;
        }
    }
}
