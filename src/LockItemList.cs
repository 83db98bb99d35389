/*
 * Keeps the lock overlays for each item panel and hides them to show items as unlocked. Awake
 * publishes the component as a static singleton, and Start reads purchase flags from IAPManager to
 * hide whole panels. The full-version flag hides all eight arrays. Otherwise, separate dec, food
 * and no-ads flags each hide their own panels. Other scripts can later hide one lock by index, or
 * a whole panel, through the public methods. Nothing here reactivates a lock, so hiding is one-way
 * for the life of the scene.
 */
using UnityEngine;

public class LockItemList : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is set before any Start runs; if several copies exist, the last one
    /// to wake overwrites it.
    /// </summary>
    public static LockItemList instance;

    /// <summary>
    /// food panel
    /// </summary>
    public LockItem[] foodItemList = new LockItem[4];

    /// <summary>
    /// fish machine/snack machine panel
    /// </summary>
    public LockItem[] fishMachineItemList = new LockItem[5];

    /// <summary>
    /// watermelon machine panel
    /// </summary>
    public LockItem[] watermelonMachineItemlist = new LockItem[5];

    /// <summary>
    /// cream machine panel
    /// </summary>
    public LockItem[] creamMakeItemList = new LockItem[4];

    /// <summary>
    /// cup panel
    /// </summary>
    public LockItem[] cupItemList = new LockItem[5];

    /// <summary>
    /// roll panel
    /// </summary>
    public LockItem[] rollItemList = new LockItem[5];

    /// <summary>
    /// flower panel
    /// </summary>
    public LockItem[] flowerItemList = new LockItem[5];

    /// <summary>
    /// dec panel
    /// </summary>
    public LockItem[] decItemList = new LockItem[6];

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Lock state from purchases is applied once per scene load; a purchase made afterwards
        // must call the hide methods itself.
        CheckLockState();
    }

    void Update()
    {

    }

    /// <summary>
    /// A null or empty list does nothing. With hideAll set, every entry is deactivated and index is
    /// ignored. Otherwise only list[index] is hidden: index 2 on a five-slot list hides the third
    /// lock, and an index outside 0..Length-1 throws IndexOutOfRangeException.
    /// </summary>
    public void SetItemLockState(LockItem[] list,int index,bool hideAll)
    {
        if(list!=null && list.Length > 0)
        {
            if (hideAll)
            {
                for (int i = 0; i < list.Length; i++)
                {
                    list[i].gameObject.SetActive(false);
                }
            }
            else
            {
                list[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// lock or unlock food item
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hideAll">unlock all</param>
	public void HideAllFoodLock(int index, bool hideAll = false)
    {
        // Same pattern as SetItemLockState but fixed to the food array, with a null check only.
        // HideAllFoodLock(1) hides foodItemList[1], and HideAllFoodLock(0, true) hides all four
        // default slots. Roll, flower and dec have no such method and go through SetItemLockState.
        if (foodItemList != null)
        {
            if (hideAll)
            {
                for (int i = 0; i < foodItemList.Length; i++)
                {
                    foodItemList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // index must be within the array; with the default size of 4, valid values are 0
                // to 3.
                foodItemList[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// lock or unlock fish machine item
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hideAll">unlock all</param>
	public void HideAllFishMachineLock(int index, bool hideAll = false)
    {
        if (fishMachineItemList != null)
        {
            if (hideAll)
            {
                for (int i = 0; i < fishMachineItemList.Length; i++)
                {
                    fishMachineItemList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                fishMachineItemList[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// lock or unlock cream make item
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hideAll">unlock all</param>
	public void HideAllCreamMakeLock(int index, bool hideAll = false)
    {
        if (creamMakeItemList != null)
        {
            if (hideAll)
            {
                for (int i = 0; i < creamMakeItemList.Length; i++)
                {
                    creamMakeItemList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                creamMakeItemList[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// lock or unlock watermelon machine item
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hideAll">unlock all</param>
	public void HideAllWatermelonMachineLock(int index, bool hideAll = false)
    {
        if (watermelonMachineItemlist != null)
        {
            if (hideAll)
            {
                for (int i = 0; i < watermelonMachineItemlist.Length; i++)
                {
                    watermelonMachineItemlist[i].gameObject.SetActive(false);
                }
            }
            else
            {
                watermelonMachineItemlist[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// lock or unlock cup item
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hideAll">unlock all</param>
	public void HideAllCupLock(int index, bool hideAll = false)
    {
        if (cupItemList != null)
        {
            if (hideAll)
            {
                for (int i = 0; i < cupItemList.Length; i++)
                {
                    cupItemList[i].gameObject.SetActive(false);
                }
            }
            else
            {
                cupItemList[index].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only deactivates overlays; a flag that is false leaves that panel's locks exactly as the
    /// scene set them.
    /// </summary>
    private void CheckLockState()
    {
        if (IAPManager.GetIAPMgr._unLockAllVersion)
        {
            // The 0 index is unused because hideAll is true.
            SetItemLockState(foodItemList, 0, true);
            SetItemLockState(fishMachineItemList, 0, true);
            SetItemLockState(watermelonMachineItemlist, 0, true);
            SetItemLockState(creamMakeItemList, 0, true);
            SetItemLockState(cupItemList, 0, true);
            SetItemLockState(rollItemList, 0, true);
            SetItemLockState(decItemList, 0, true);
            SetItemLockState(flowerItemList, 0, true);
        }
        else
        {
            // These checks are independent, so any combination of the three flags applies all its
            // panels.
            if (IAPManager.GetIAPMgr._unLockAllDec)
            {
                SetItemLockState(decItemList, 0, true);
            }
            if (IAPManager.GetIAPMgr._unLockAllFood)
            {
                SetItemLockState(foodItemList, 0, true);
            }
            // The no-ads purchase also unlocks the six machine, cup, roll and flower panels, while
            // dec and food need their own flags.
            if (IAPManager.GetIAPMgr._unLockNoAds)
            {
                SetItemLockState(fishMachineItemList, 0, true);
                SetItemLockState(watermelonMachineItemlist, 0, true);
                SetItemLockState(creamMakeItemList, 0, true);
                SetItemLockState(cupItemList, 0, true);
                SetItemLockState(rollItemList, 0, true);
                SetItemLockState(flowerItemList, 0, true);
            }
        }
    }
}
