/*
 * Shows the upgrade menu while any collider is inside this trigger and hides it when any collider
 * leaves.
 */
using UnityEngine;

public class UpgradeColider : MonoBehaviour
{
    [SerializeField] private GameObject upgradeMenu;
    private void OnTriggerEnter(Collider other)
    {
        upgradeMenu.SetActive(true);
    }

    private void OnTriggerExit(Collider other)
    {
        upgradeMenu.SetActive(false);
    }
}
