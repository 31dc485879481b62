/*
 * Relays SendHit to HitPlayer on the EnemyControllerBase component of the parent object.
 */
using UnityEngine;

public class TriggerHit : MonoBehaviour {
    public void SendHit() {
        transform.parent.gameObject.GetComponent<EnemyControllerBase>().HitPlayer();
    }
}
