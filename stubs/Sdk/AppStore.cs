// Stand-in for the app store (in-app purchases): it lists no prices and answers every purchase unpaid,
// unless a test's own code sets TestPaidPurchases.
using System;

public static class AppStore
{
	public static bool TestPaidPurchases;

	public static event Action<string> PurchaseSucceededEvent;
	public static event Action<string, string> PurchaseFailedEvent;

	public static string GetPrice(string productId)
	{
		return null;
	}

	public static void Purchase(string productId)
	{
		if (TestPaidPurchases)
		{
			if (PurchaseSucceededEvent != null)
			{
				PurchaseSucceededEvent(productId);
			}
		}
		else if (PurchaseFailedEvent != null)
		{
			PurchaseFailedEvent(productId, "payment declined");
		}
	}
}
