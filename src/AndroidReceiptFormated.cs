/*
 * Flat form of an Android receipt: store, transaction id, the raw purchase json and its signature,
 * plus that json parsed into GooglePurchase.
 */
using System;

[Serializable]
public class AndroidReceiptFormated
{
	public string Store;
	public string TransactionID;
	public string json;
	public string signature;
	public GooglePurchase data;

	[Serializable]
	public class GooglePurchase
	{
		public string orderId;
		public string packageName;
		public string productId;
		public long purchaseTime;
		public int purchaseState;
		public string purchaseToken;
	}
}
