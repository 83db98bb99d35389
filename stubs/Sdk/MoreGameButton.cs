/*
 * Stands in for the publisher SDK's more-games button: a component that shows nothing here.
 */
using UnityEngine;

public class MoreGameButton : MonoBehaviour
{
}
