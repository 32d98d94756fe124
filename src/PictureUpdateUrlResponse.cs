/*
 * Serializable reply carrying a signed upload URL and a file path.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PictureUpdateUrlResponse
{
	public string signedUrl;
	public string path;
}
