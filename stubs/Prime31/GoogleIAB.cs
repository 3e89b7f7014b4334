// Stand-in for the Prime31 Google IAB plugin (Android in-app billing v3): GoogleIAB, GoogleIABManager events,
// GooglePurchase, GoogleSkuInfo. Billing is supported, the inventory holds only purchases made (and not consumed) in
// this process, and every purchase answers "not paid" (purchaseFailedEvent "User canceled") unless a test armed the
// next one with GoogleIAB.SimulateNextPurchaseSucceeds. With auto-verify on (as src sets it), a purchase only counts
// when its signature verifies (SHA1withRSA) against the base64 public key passed to init, as Google Play purchases do.
// Events arrive on the next frame (EngineHost.Post), except the answer to init: the real plugin binds the billing
// service and asks whether billing is supported, which takes a few hundred milliseconds (BindFrames).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

public class GooglePurchase
{
	public string productId;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

public static class GoogleIAB
{
	public static bool consumingSomething;
	/// <summary>Purchases the user owns and has not consumed (none unless a test armed a purchase).</summary>
	public static readonly List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();
	static string publicKey;
	static bool bound, autoVerify;
	static GooglePurchase armed;
	/// <summary>Frames (1/30 s each) from init to billingSupported: the service bind and the isBillingSupported call.</summary>
	const int BindFrames = 10;

	/// <summary>Test-only: the next purchaseProduct call succeeds with this signed purchase (productId read from
	/// originalJson). It still has to pass signature verification against the key given to init.</summary>
	public static void SimulateNextPurchaseSucceeds(string originalJson, string signature)
	{
		armed = new GooglePurchase { originalJson = originalJson, signature = signature };
	}

	public static void init(string publicKey)
	{
		GoogleIAB.publicKey = publicKey;
		bound = true;
		EngineHost.Post(GoogleIABManager.OnBillingSupported, BindFrames);
	}

	public static void setAutoVerifySignatures(bool shouldVerify) { autoVerify = shouldVerify; }

	public static void unbindService() { bound = false; }

	public static void queryInventory(string[] skus)
	{
		if (!bound) { EngineHost.Post(() => GoogleIABManager.OnQueryInventoryFailed("Billing service is not connected")); return; }
		List<GooglePurchase> purchases = new List<GooglePurchase>(ownedPurchases);
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			infos.Add(new GoogleSkuInfo { productId = sku, price = "$0.99" });
		EngineHost.Post(() => GoogleIABManager.OnQueryInventorySucceeded(purchases, infos));
	}

	public static void testPurchaseProduct() { purchaseProduct("android.test.purchased"); }

	public static void purchaseProduct(string sku)
	{
		GooglePurchase purchase = armed;
		armed = null;
		string error = null;
		if (!bound) error = "Billing service is not connected";
		else if (purchase == null) error = "User canceled";
		else if (ownedPurchases.Exists(p => p.productId == sku)) error = "Item Already Owned";
		else if ((purchase.productId = ProductIdOf(purchase.originalJson)) == null) error = "Failed to parse purchase data";
		else if (autoVerify && !Verify(purchase.originalJson, purchase.signature)) error = "Signature verification failed for sku " + sku;
		if (error != null) { EngineHost.Post(() => GoogleIABManager.OnPurchaseFailed(error)); return; }
		ownedPurchases.Add(purchase);
		if (!autoVerify) EngineHost.Post(() => GoogleIABManager.OnPurchaseAwaitingVerification(purchase.originalJson, purchase.signature));
		EngineHost.Post(() => GoogleIABManager.OnPurchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		consumingSomething = true;
		GooglePurchase purchase = ownedPurchases.Find(p => p.productId == sku);
		if (purchase == null) { EngineHost.Post(() => GoogleIABManager.OnConsumeFailed("Item not owned: " + sku)); return; }
		ownedPurchases.Remove(purchase);
		EngineHost.Post(() => GoogleIABManager.OnConsumeSucceeded(purchase));
	}

	public static void consumeProducts(string[] skus)
	{
		foreach (string sku in skus)
			consumeProduct(sku);
	}

	static string ProductIdOf(string json)
	{
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return doc.RootElement.TryGetProperty("productId", out JsonElement id) ? id.GetString() : null;
		}
		catch (Exception) { return null; }
	}

	static bool Verify(string signedData, string signature)
	{
		if (string.IsNullOrEmpty(publicKey) || string.IsNullOrEmpty(signedData) || string.IsNullOrEmpty(signature)) return false;
		try
		{
			using (RSA rsa = RSA.Create())
			{
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
			}
		}
		catch (Exception) { return false; }
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void OnQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
	internal static void OnPurchaseAwaitingVerification(string signedData, string signature) { purchaseCompleteAwaitingVerificationEvent?.Invoke(signedData, signature); }
	internal static void OnPurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void OnPurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void OnConsumeSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void OnConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
}
