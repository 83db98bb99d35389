/*
 * Product kinds for purchases, where UnManaged takes the next value, 1.
 */
using UnityEngine;

public enum SkuType
{
    Managed = 0, //consumable automatic pay
    UnManaged, //Non-consumable
}
