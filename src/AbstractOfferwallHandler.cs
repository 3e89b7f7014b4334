/*
 * Base type that BrinerexOfferwallManager stores for each offerwall network name.
 */
using UnityEngine;

public abstract class AbstractOfferwallHandler : MonoBehaviour
{
	public abstract bool ApiKeysConfigured { get; }
	public abstract void ShowOffers();
	public abstract void CheckForCurrency();
}
