/*
 * The first collision with anything calls step5.SpoonFoodDrop and disables this drag; another
 * needs isCollision set back to false.
 */
using UnityEngine;
public class FlowerSpoonOnTrigger2 : MonoBehaviour
{
    public FlowerIceStreamStep5 step5;
    [HideInInspector]public bool isCollision = false;
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!isCollision)
        {
            step5.SpoonFoodDrop();
            isCollision = true;
            transform.GetComponent<UGUIDrag>().enabled = false;
        }
    }
}
