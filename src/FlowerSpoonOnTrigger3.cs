/*
 * Routes the step-7 spoon's collisions: a cream hit picks that cream up through PlaySpoonAnimi,
 * and a line hit drops the held cream through PlayCreamDrop. Each accepted hit sets isCollision
 * and disables drag until step7 re-arms both.
 */
using UnityEngine;
public class FlowerSpoonOnTrigger3 : MonoBehaviour
{
    public FlowerIceStreamStep7 step7;
    [HideInInspector] public bool isCollision = false;
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!isCollision)
        {
            int value = int.Parse(coll.transform.name);
            if (coll.transform.CompareTag("cream") && step7.curCream != value) //碰到冰淇淋
            {
                // Even-numbered creams can be locked: while the child LockItem is active, the hit
                // goes to its OnClick and the spoon stays armed.
                if (value % 2 == 0)
                {
                    LockItem lockItem = coll.transform.GetChild(0).GetComponent<LockItem>();
                    if (lockItem.gameObject.activeSelf)
                    {
                        lockItem.OnClick();
                        return;
                    }
                }  
                isCollision = true;
                transform.GetComponent<UGUIDrag>().enabled = false;
                MyUtil.Log("铲冰淇淋" + value);
                step7.PlaySpoonAnimi(value);
            }
            else if (coll.transform.CompareTag("line")) //碰到线条
            {
                isCollision = true;
                transform.GetComponent<UGUIDrag>().enabled = false;
                MyUtil.Log("放冰淇淋" + value);
                step7.PlayCreamDrop(step7.curCream);
            }
        }
    }
}
