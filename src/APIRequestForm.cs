/*
 * Builds a URL-encoded form body. Each AddField escapes the name and the value into a name=value
 * pair, and data joins the pairs with & as UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class APIRequestForm
{
	List<string> fields = new List<string>();

	public byte[] data {
		get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); }
	}

	public void AddField(string fieldName, string value)
	{
		fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? string.Empty));
	}

	public void AddField(string fieldName, int value)
	{
		AddField(fieldName, value.ToString(CultureInfo.InvariantCulture));
	}

	public void AddField(string fieldName, float value)
	{
		// The invariant culture keeps the decimal point a dot whatever the device locale, so 1.5f
		// is sent as 1.5.
		AddField(fieldName, value.ToString(CultureInfo.InvariantCulture));
	}
}
