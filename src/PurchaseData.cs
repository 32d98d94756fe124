/*
 * Serializable record of one purchase: id, kit id, account id.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PurchaseData
{
	public string id;
	public int kitId;
	public string accountId;
}
