using UnityEngine;

public class DropSplash : MonoBehaviour
{
    public float damage;
}
