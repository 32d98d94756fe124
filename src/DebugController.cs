/*
 * Passes error messages on to Unity's error log.
 */
using UnityEngine;

public static class DebugController
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
