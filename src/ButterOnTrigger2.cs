/*
 * On the first collision with an object tagged Butter, it asks step5 to play the paint animation
 * for this transform, using offsets for the side that was hit. It then latches isCollision and
 * disables dragging, so it fires only once.
 */
using UnityEngine;
using UnityEngine.UI;

// 涂黄油碰撞
public class ButterOnTrigger2 : MonoBehaviour
{
    public FishIceStreamStep5 step5;

    [HideInInspector]
    public bool isCollision;

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (!isCollision && coll.transform.CompareTag("Butter"))
        {

            // Only a collider named exactly butterLeft gets the left offsets and true; any other
            // Butter-tagged name falls through to the right branch.
            if(coll.transform.name=="butterLeft")
            {
                MyUtil.Log("-------左侧-----Butter-------");
                step5.PaintAnimi(transform, new Vector2(-286f, 0f), new Vector2(-99f, -113f), true);
            }
            else
            {
                MyUtil.Log("-------右侧-----Butter-------");
                step5.PaintAnimi(transform, new Vector2(0f, 0f), new Vector2(99f, -113f), false);
            }
            isCollision = true;
            GetComponent<UGUIDrag>().enabled = false;
        }
    }
}
