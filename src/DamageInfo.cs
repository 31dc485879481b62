using UnityEngine;

public class DamageInfo : MonoBehaviour
{
    public float damage;
}
