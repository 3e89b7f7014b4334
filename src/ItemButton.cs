using UnityEngine;

/// <summary>
/// Base of a store list button (AbstractItemsList keeps these); ProductButton is the store's.
/// </summary>
public class ItemButton : MonoBehaviour
{
}
