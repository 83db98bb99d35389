/*
 * Holds state shared across the classic ice cream steps: the chosen cone id, the cream id being
 * made, six per-cream flags and the four-number table picked for that cream. On Start only the
 * first step object is active; GlassicStep1 later switches to step 1.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Glassic : MonoBehaviour
{
    /// <summary>
    /// Needs seven non-null step objects, since InitAllStep touches each one.
    /// </summary>
    public GameObject[] steps = new GameObject[7];

    private List<bool> creamMakeList = new List<bool>() { false, false, false, false, false, false };
    public List<bool> CreamMakeList
    {
        get { return creamMakeList; }
        set { creamMakeList = value; }
    }

    [System.NonSerialized]
    public int[] cream5 = new int[] { 8, 6, 10, 5 };
    [System.NonSerialized]
    public int[] cream6 = new int[] { 5, 4, 8, 9 };
    [System.NonSerialized]
    public int[] cream7 = new int[] { 4, 3, 7, 10 };
    [System.NonSerialized]
    public int[] cream8 = new int[] { 10, 3, 4, 8 };
    [System.NonSerialized]
    public int[] cream9 = new int[] { 8, 7, 10, 5 };
    [System.NonSerialized]
    public int[] cream10 = new int[] { 9, 10, 5, 4 };

    [System.NonSerialized]
    public int[] curCream = new int[4];

    private int _theConeId = -1;
    /// <summary>
    /// 这个简易的雪糕桶的值
    /// </summary>
    public int TheConeId
    {
        get { return _theConeId; }
        set { _theConeId = value; }
    }
    [System.NonSerialized]
    public int makeCreamId = -1;
    // Use this for initialization
    void Start()
    {
        InitAllStep();
    }
    private void InitAllStep()
    {
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(i == 0);
        }
    }
    /// <summary>
    /// 设置当前冰淇淋
    /// </summary>
    public void SetCurCream()
    {
        // curCream is pointed at the matching creamN array, not copied, so writing into it changes
        // that table; an id outside 5 to 10 leaves curCream as it was, initially four zeros.
        switch (makeCreamId)
        {
            case 5:
                curCream = cream5;
                break;
            case 6:
                curCream = cream6;
                break;
            case 7:
                curCream = cream7;
                break;
            case 8:
                curCream = cream8;
                break;
            case 9:
                curCream = cream9;
                break;
            case 10:
                curCream = cream10;
                break;
        }
    }
}
