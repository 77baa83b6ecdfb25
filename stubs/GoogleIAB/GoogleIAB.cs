// Stand-in for the Android in-app billing plug-in (GoogleIAB): billing is not rebuilt here.
// It answers as a store where nothing was ever bought: init reports billing supported, the
// inventory holds no purchase and every purchase fails. Answers come on the next frame, as the
// store's callbacks would, through GoogleIABManager.
using System.Collections.Generic;

public class GoogleIAB
{
#region Commands
	public static void init(string publicKey)
	{
		GoogleIABManager.Queue(GoogleIABManager.RaiseBillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		GoogleIABManager.Queue(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		GoogleIABManager.Queue(() => GoogleIABManager.RaisePurchaseFailed("Billing unavailable: no store on this machine", 3));
	}
#endregion
}
