/*
 * Polls touches every frame to classify gestures. With one finger, the position at Began is kept
 * in screenPos and compared with the position at Ended to pick a swipe direction, and only a left
 * swipe acts, by enabling the UGUIDrag on this object. With two or more fingers, positions at
 * Began give distance1 and positions on Moved give distance2, and comparing them only logs whether
 * the pinch spread or closed. The mouse check and the angle helper stand apart from this path.
 */
using UnityEngine;

public class CheckTouch : MonoBehaviour
{
    //定义一个检测手势操作类型的枚举

    private enum FingerTouchType
    {
        type_LeftMove,
        type_RightMove,
        type_UpMove,
        type_DownMove,
        type_ScaleMin,
        type_ScaleMax,
    }

    //两指间距离
    float distance1;
    float distance2;

    // 两指触点坐标  
    private Vector2 screenPos = new Vector2();
    Vector2 finger1 = new Vector2();
    Vector2 finger2 = new Vector2();

    Vector2 mov1 = new Vector2();
    Vector2 mov2 = new Vector2();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        FingerTouch();
    }

    private bool _onPress;

    /// <summary>   
    /// 判断单点还是多点触控,以此来辨别是放大、缩小还是移动   
    /// </summary>   
    public void FingerTouch()
    {
        if (Input.touchCount <= 0)
        {
            return;
        }


        if (Input.touchCount == 1)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                screenPos = Input.touches[0].position;

            }
            else if (Input.touches[0].phase == TouchPhase.Moved)
            {

                //判断是否移动   
            }
            //手指抬起    

            if (Input.touches[0].phase == TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Canceled)
            {
                     // screenPos holds the Began position from an earlier frame; a touch whose
                     // Began was not seen compares against the last stored value or the zero
                     // vector.
                     Vector2 fingerPos = Input.touches[0].position;
                //判断手指移动方向   
                FingerTouchType fingerType = CheckTouchMove(screenPos, fingerPos);

                switch (fingerType)
                {
                    case FingerTouchType.type_LeftMove:
                        GetComponent<UGUIDrag>().enabled = true; 
                        break;
                    case FingerTouchType.type_RightMove:
                        break;
                    case FingerTouchType.type_UpMove:
                        break;
                    case FingerTouchType.type_DownMove:


                        break;
                    default:
                        break;
                }
            }
        }
        else if (Input.touchCount > 1)
        {

            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.touches[i];
                //判断手指是否抬起  
                if (touch.phase == TouchPhase.Ended)
                {
                    // Leaving on the first lifted finger skips the remaining touches for this
                    // frame.
                    break;
                }

                if (touch.phase == TouchPhase.Began)
                {
                    // Index 0 feeds finger1 and every other index feeds finger2, so with three
                    // fingers the later one overwrites the second.
                    if (i == 0)
                    { //第一只手指   
                        finger1 = touch.position;
                    }
                    else
                    {   // 第二只手指   
                        finger2 = touch.position;
                    }
                    // Measured whenever either finger begins, using the other finger's last stored
                    // position.
                    distance1 = Vector2.Distance(finger1, finger2);
                }
                //如果接触屏幕的手指处于移动状态     
                if (touch.phase == TouchPhase.Moved)
                {
                    if (i == 0)
                    { //第一只手指   
                        finger1 = touch.position;
                    }
                    else
                    {       // 第二只手指    
                        finger2 = touch.position;
                    }
                    distance2 = Vector2.Distance(finger1, finger2);
                    FingerTouchType fingerType = CheckTouchScale(distance1, distance2);
                     if(fingerType== FingerTouchType.type_ScaleMax)
                    {
                        Debug.Log("max");
                    }
                    else
                    {
                        Debug.Log("min");
                    }

                }
            }
        }
    }
    /// <summary>   
    /// 判断触点滑动方向   
    /// </summary>   
    /// <param name="start">手指从屏幕上接触点的坐标</param>   
    /// <param name="end">手指从屏幕上抬起点的坐标</param>   
    /// <returns>返回枚举类型</returns>   
    private FingerTouchType CheckTouchMove(Vector2 start, Vector2 end)
    {
        //比较x,y坐标的大小, 即判断是横向移动还是纵向移动   
        if (Mathf.Abs(start.x - end.x) > Mathf.Abs(start.y - end.y))
        { //横向移动 //比较x坐标   
            // Example: start (100,100) and end (40,80) give |dx| 60 > |dy| 20, and start.x is
            // larger, so LeftMove.
            if (start.x > end.x)
            {
                return FingerTouchType.type_LeftMove;
            }
            else
            {
                return FingerTouchType.type_RightMove;
            }
        }
        else
        { //纵向移动//比较Y坐标  
            // Ties, including a tap with no movement, land here, and since start.y > end.y is then
            // false they return UpMove.
            if (start.y > end.y)
            {
                return FingerTouchType.type_DownMove;
            }
            else
            {
                return FingerTouchType.type_UpMove;
            }
        }
    }
    /// <summary>   
    /// 检测用户手势操作的类型   
    /// </summary>   
    /// <returns>FingerTouchType类型的枚举</returns>   
    private FingerTouchType CheckTouchScale(float dis1, float dis2)
    {

        // Equal distances count as ScaleMin; example: fingers started 200 apart and are now 150
        // apart, 200 - 150 = 50 >= 0, so ScaleMin.
        if (Mathf.Abs(dis1) - Mathf.Abs(dis2) >= 0)
        {
            return FingerTouchType.type_ScaleMin;
        }
        else
        {
            return FingerTouchType.type_ScaleMax;
        }

    }

    /// <summary>
    /// Mouse version of the swipe check: press sets _onPress, release clears it and snaps this
    /// object back to local zero, and while held a frame whose horizontal mouse delta is positive
    /// and larger than the vertical delta enables UGUIDrag.
    /// </summary>
    public void CheckMouseControl()
    {
        if (Input.GetMouseButtonDown(0))
        {
            _onPress = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _onPress = false;
            this.transform.localPosition = Vector2.zero;
        }

        if (_onPress)
        {
            //左滑
            if (Input.GetAxis("Mouse X") > 0 && Input.GetAxis("Mouse X")>Input.GetAxis("Mouse Y"))
            {
                MyUtil.Log("鼠标左滑");

                GetComponent<UGUIDrag>().enabled = true;
            }
            else if (Input.GetAxis("Mouse X") < 0 && Input.GetAxis("Mouse X") <= Input.GetAxis("Mouse Y"))
            {



            }
        }


    }

    private float GetAngleByTwoVector(Vector2 fromVector, Vector2 toVector)
    {
        // dirRef shares fromVector's x and toVector's y, so fromVector - dirRef is purely vertical
        // and the result is the angle between the difference vector and the vertical axis.
        Vector2 dirRef = new Vector2(fromVector.x, toVector.y);
        float dir = 0;
        Vector2 diffVector = fromVector - toVector;
        // Example: from (0,10) and to (10,0) give (0,1) and (-0.707,0.707), dot 0.707, about 45
        // degrees; equal y values make the vertical vector zero, the dot 0 and the angle 90.
        dir = Vector2.Dot((fromVector - dirRef).normalized, diffVector.normalized);
        dir = Mathf.Acos(dir) * 180 / 3.1416926f;
        return dir;
    }
}
