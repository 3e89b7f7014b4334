/*
 * Abstract MonoBehaviour contract for offerwall components; subclasses supply platform support,
 * setup, availability, display and currency checks.
 */
using UnityEngine;

/**
 * Interface for handling different offerwalls
 */
public abstract class OfferwallProvider : MonoBehaviour {

  public abstract bool SupportsPlatform (RuntimePlatform platform);  

  public abstract void InitializeMultiwall ();

  public abstract bool HasOffers ();

  public abstract void ShowOfferwall ();

  public abstract void CheckForNewCurrency ();
}
