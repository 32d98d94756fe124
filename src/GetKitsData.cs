/*
 * Kit list reply. KitCardsController stores its timestamp for the next sync.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GetKitsData
{
	public Kit[] kits;
	public long timestamp;
}
