/*
 * This component only carries an EnemyStats reference that other code reads or assigns.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
    public EnemyStats stats;
}
