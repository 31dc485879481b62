/*
 * Interacting swaps the barrel for a random prefab from items, placed at its position under its
 * parent.
 */
using UnityEngine;

public class Barrel : MonoBehaviour
{
    [SerializeField] private GameObject[] items;

    public void Interact()
    {
        GameObject item = Instantiate(items[Random.Range(0, items.Length)], transform.parent, true);
        item.transform.position = transform.position;
        Destroy(gameObject);
    }
}
