using UnityEngine;

public class Boss : MonoBehaviour
{
    public string bossName;
    public float damage3;
}
