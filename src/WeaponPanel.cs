/*
 * Shows the held weapon's name and rounded stats in a panel that is visible only while a weapon is
 * held and the character panel is open. RefreshWeaponPanel decides visibility and is called after
 * pickup, drop and character-panel toggles.
 */
using TMPro;
using UnityEngine;

public class WeaponPanel : MonoBehaviour
{
    [SerializeField] private PrimaryStats weaponStats;

    [SerializeField] private GameObject weaponPanel;
    [SerializeField] private TextMeshProUGUI weaponName;
    [SerializeField] private TextMeshProUGUI weaponDamage;
    [SerializeField] private TextMeshProUGUI weaponAttackSpeed;
    [SerializeField] private TextMeshProUGUI weaponProjectilespeed;

    [SerializeField] private GameObject characterPanel;

    public void RefreshWeaponPanel()
    {
        if (!weaponStats.hasWeapon)
        {
            weaponPanel.SetActive(false);
            return;
        }

        // Text is rewritten only when the panel is shown; a hidden panel keeps its old values
        // until the next refresh while open.
        weaponPanel.SetActive(characterPanel.activeSelf);

        if (characterPanel.activeSelf)
        {
            UpdateWeaponPanel();
        }
    }

    private void UpdateWeaponPanel()
    {
        weaponName.text = weaponStats.itemName;
        // Stats are shown as whole numbers; for example, damage 29.6 displays as 30.
        weaponDamage.text = Mathf.RoundToInt(weaponStats.damage).ToString();
        weaponAttackSpeed.text = Mathf.RoundToInt(weaponStats.attackSpeed).ToString();
        weaponProjectilespeed.text = Mathf.RoundToInt(weaponStats.projectileSpeed).ToString();
    }
}
