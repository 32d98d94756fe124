/*
 * Serializable account data: id, name, email, image URL, coins.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class UserData
{
	public string id;
	public string name;
	public string email;
	public string imageUrl;
	public int coins;
}
