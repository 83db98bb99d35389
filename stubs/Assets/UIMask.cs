/*
 * Stands in for the UIMask asset script (a UI masking behaviour); only its enabled state matters.
 */
using UnityEngine;

public class UIMask : MonoBehaviour
{
}
