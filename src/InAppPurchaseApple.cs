/*
 * Provider with no overrides of its own; it uses the base behaviour.
 */
using UnityEngine;
using P31RestKit;

public class InAppPurchaseApple : InAppPurchaseProvider {

}
