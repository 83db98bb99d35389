/*
 * Animation styles for the more-games button, where MGAT_EXPAND takes the next value, 2.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public enum MoreGameAnimationType
{
    MGAT_NORMAL = 0,
    MGAT_BOUNCE = 1,
    MGAT_EXPAND
}
