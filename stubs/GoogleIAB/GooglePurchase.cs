// Stand-in for the Android in-app billing plug-in (GoogleIAB): a purchase as the store reports it.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId;
	public GooglePurchaseState purchaseState;
}
