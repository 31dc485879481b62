/*
 * Attaches a PrimaryStats asset to a scene object.
 */
using UnityEngine;

public class Item : MonoBehaviour
{
    public PrimaryStats itemStats;
}
