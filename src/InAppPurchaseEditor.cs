using UnityEngine;
using P31RestKit;
using System.Collections.Generic;

public class InAppPurchaseEditor : InAppPurchaseProvider 
{
	public override void StartPurchase(StoreItem storeItem) 
	{
		// Yes completes the purchase with an empty receipt. No reports a failure without an error
		// dialog.
		ObjectBroker.Get<Dialog>().ShowYesNo("DEBUG MODE", "Complete IAP purchase?", "YES", "NO", () => {
			InAppPurchase.instance.PurchaseSuccessful(storeItem, string.Empty, null);
		}, () => {
			InAppPurchase.instance.NotifyPurchaseFailed("PURCHASE CANCELED");
		}, false, true);
	}
		
	public override bool DoConsumeBeforeAdding(StoreItem product) 
	{
		return false;
	}
	
	/// <summary>
	/// Nothing is reported from the editor.
	/// </summary>
	public override void ReportPurchase(Dictionary<string, int> productValues, StoreItem product, string receipt, string signedData) 
	{
		
	}
	
	public override bool CanMakePurchase() 
	{
		return true;
	}
	
	public override void ShowErrorDialog(string title, string body, string ok)
	{
		Dialog.Instance.ShowOk(title, body, ok, null, true);
	}
	
	public override void RequestProductList() 
	{
		// Fires the price delegates without filling productToPrice, so GetPrice returns an empty
		// string here.
		InAppPurchase.instance.NotifyPriceUpdateDelegates();
	}
}
