/*
 * Turns a Unity receipt string into AndroidReceiptFormated in three JsonUtility passes. The first
 * reads the outer object, the second reads the Payload string inside it, and the third reads the
 * json string inside that. The raw json and its signature are kept next to the parsed purchase.
 */
using System;
using UnityEngine;

[Serializable]
public class AndroidReceiptWrapper
{
	public string Store;
	public string TransactionID;
	public string Payload;

	[Serializable]
	class PayloadData
	{
		public string json;
		public string signature;
	}

	public static AndroidReceiptFormated FormatReceipt(string receipt)
	{
		var wrapper = JsonUtility.FromJson<AndroidReceiptWrapper>(receipt);
		var payload = JsonUtility.FromJson<PayloadData>(wrapper.Payload);

		return new AndroidReceiptFormated() {
			Store = wrapper.Store,
			TransactionID = wrapper.TransactionID,
			json = payload.json,
			signature = payload.signature,
			data = JsonUtility.FromJson<AndroidReceiptFormated.GooglePurchase>(payload.json)
		};
	}
}
