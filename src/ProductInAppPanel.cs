using UnityEngine;

/// <summary>
/// The in-app panel InAppPurchase.inAppPanel refers to; it holds nothing of its own.
/// </summary>
public class ProductInAppPanel : MonoBehaviour
{
}
