using UnityEngine;

public class Aoe : MonoBehaviour
{
    public float damage;
}
