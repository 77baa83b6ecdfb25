// Stand-in for the Android in-app billing plug-in (GoogleIAB): the events the store answers with.
// A hidden persistent object raises the queued answers on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
#region Events
	public static event Action billingSupportedEvent;
	/// <summary>
	/// billingNotSupportedEvent, queryInventoryFailedEvent and purchaseSucceededEvent are never
	/// raised in this stub, unlike the plug-in, which raises them when the store answers that way.
	/// </summary>
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
#endregion

#region Properties
	private static GoogleIABManager instance;
	private static List<Action> pending = new List<Action>();
#endregion

#region Commands
	internal static void Queue(Action answer)
	{
		if (!instance)
		{
			GameObject go = new GameObject("GoogleIABManager");
			instance = go.AddComponent<GoogleIABManager>();
			DontDestroyOnLoad(go);
		}
		pending.Add(answer);
	}

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null) billingSupportedEvent();
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
	}
#endregion

#region Updaters
	void Update()
	{
		List<Action> answers = pending;
		pending = new List<Action>();
		for (int i = 0; i < answers.Count; i++)
		{
			answers[i]();
		}
	}
#endregion
}
