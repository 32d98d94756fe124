/*
 * Sends the game's calls to its web API through UnityWebRequest inside coroutines. CreateRequest
 * puts the query pairs and the app token saved in PlayerPrefs into the URL. It makes a POST with a
 * form-encoded body when a body is given, and a GET otherwise. BaseWWW tries once, or twice with
 * retry, then hands the parsed reply to result or an APIError to error. BaseWWWEnqueue keeps calls
 * in one static queue shared by every caller and sends them in order. It stops, keeping the head
 * entry, when no response arrives. SendS3File PUTs raw bytes to a given URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class APIBase
{
	/// <summary>
	/// Each entry pairs a request that is never sent, used only to hold the finished URL and body,
	/// with the headers to resend.
	/// </summary>
	static List<KeyValuePair<UnityWebRequest, Dictionary<string, string>>> queue = new List<KeyValuePair<UnityWebRequest, Dictionary<string, string>>>();

	/// <summary>
	/// Debug builds, the editor included, use the "next" host.
	/// </summary>
	protected static string API_BASE_URL
	{
		get {
			if (Debug.isDebugBuild) {
				return "https://next.api.game-backend.example/api";
			}
			return "https://api.game-backend.example/api";
		}
	}

	/// <summary>
	/// Gives null when no token is saved. CreateRequest reads it each time it builds a request.
	/// </summary>
	public static string getAppToken()
	{
		return PlayerPrefs.HasKey("app_token") ? PlayerPrefs.GetString("app_token") : null;
	}

	public static void saveAppToken(string token)
	{
		// Null removes the key, so later requests go out without a token.
		if (token == null) {
			PlayerPrefs.DeleteKey("app_token");
		} else {
			PlayerPrefs.SetString("app_token", token);
		}
		PlayerPrefs.Save();
	}

	static UnityWebRequest CreateRequest(string url, APIRequestForm form, Dictionary<string, string> headers, Dictionary<string, List<string>> query, bool auth, byte[] bodyRaw)
	{
		var parameters = new List<string>();
		if (query != null) {
			// Each key may hold several values, and each becomes its own pair: {"id": ["1", null]}
			// gives id=1&id=.
			parameters.AddRange(query.SelectMany(p => p.Value.Select(v => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(v ?? string.Empty))));
		}
		string token = getAppToken();
		// With auth set but no token saved, the request still goes out, just without access_token.
		if (auth && token != null) {
			parameters.Add("access_token=" + Uri.EscapeDataString(token));
		}
		if (parameters.Count > 0) {
			// Example: ".../fetch" with timestamp=5 and token abc gives
			// ".../fetch?timestamp=5&access_token=abc". A URL already holding "?" gets "&"
			// instead.
			url += (url.Contains("?") ? "&" : "?") + string.Join("&", parameters);
		}

		// bodyRaw wins over the form. Any body makes the request a POST, and no body makes it a
		// GET.
		byte[] body = bodyRaw ?? (form != null ? form.data : null);
		var request = new UnityWebRequest(url, body != null ? "POST" : "GET");
		request.downloadHandler = new DownloadHandlerBuffer();
		if (body != null) {
			request.uploadHandler = new UploadHandlerRaw(body);
			request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
		}
		if (headers != null) {
			foreach (var header in headers) {
				request.SetRequestHeader(header.Key, header.Value);
			}
		}
		return request;
	}

	static bool IsSuccess(UnityWebRequest request)
	{
		// responseCode is 0 when no response came back at all, so that counts as failure.
		return request.responseCode >= 200 && request.responseCode < 300;
	}

	static APIError ReadError(UnityWebRequest request)
	{
		APIError apiError = null;
		try {
			// Expects a body like {"error": {...}}. A body that cannot be parsed falls back to
			// request.error.
			var wrapper = JsonUtility.FromJson<WrapperAPIError>(request.downloadHandler.text);
			apiError = wrapper != null ? wrapper.error : null;
		} catch (Exception) {
		}
		if (apiError == null) {
			apiError = new APIError() { message = request.error };
		}
		// Example: a 401 whose body gives no statusCode comes out with statusCode 401.
		if (apiError.statusCode == 0) {
			apiError.statusCode = (int)request.responseCode;
		}
		return apiError;
	}

	protected static IEnumerator BaseWWW<T>(string url, APIRequestForm form, Dictionary<string, string> headers, Dictionary<string, List<string>> query, bool auth, bool retry, Action<T> result, Action<APIError> error, byte[] bodyRaw = null)
	{
		UnityWebRequest request = null;
		// retry allows a second attempt only. The earlier request is disposed before it is
		// rebuilt.
		for (int attempt = 0; attempt < (retry ? 2 : 1); attempt++) {
			if (request != null) {
				request.Dispose();
			}
			request = CreateRequest(url, form, headers, query, auth, bodyRaw);
			yield return request.SendWebRequest();
			if (IsSuccess(request)) {
				break;
			}
		}

		if (!IsSuccess(request)) {
			Debug.LogWarning("API ERROR " + request.responseCode + ": " + url);
			if (error != null) {
				error(ReadError(request));
			}
			request.Dispose();
			yield break;
		}

		if (result != null) {
			// For bool, any 2xx gives true without reading the body. Other types are parsed with
			// JsonUtility.
			result(typeof(T) == typeof(bool) ? (T)(object)true : JsonUtility.FromJson<T>(request.downloadHandler.text));
		}
		request.Dispose();
	}

	protected static IEnumerator BaseWWWEnqueue(string url, APIRequestForm form, Dictionary<string, string> headers, Dictionary<string, List<string>> query, bool auth)
	{
		// Every call also drains entries left from earlier calls, starting at the head.
		queue.Add(new KeyValuePair<UnityWebRequest, Dictionary<string, string>>(CreateRequest(url, form, headers, query, auth, null), headers));

		while (queue.Count > 0) {
			var queued = queue[0];
			queue.RemoveAt(0);
			// A fresh request is rebuilt from the stored URL, which already holds the query and
			// token, and the stored body. Passing auth as false keeps the token from being added
			// twice.
			var request = CreateRequest(queued.Key.url, null, queued.Value, null, false, queued.Key.uploadHandler.data);
			yield return request.SendWebRequest();
			// No response at all: the entry goes back at the head and is tried first by the next
			// enqueue call.
			if (request.responseCode == 0) {
				Debug.LogWarning("API QUEUE: request kept for the next call: " + request.error);
				request.Dispose();
				queue.Insert(0, queued);
				yield break;
			}
			// A refusal from the server is only logged and dropped, not retried.
			if (!IsSuccess(request)) {
				Debug.LogWarning("API QUEUE: request refused with " + request.responseCode);
			}
			request.Dispose();
			queued.Key.Dispose();
		}
	}

	protected static IEnumerator SendS3File(string url, byte[] bytes, Dictionary<string, string> headers, Action<bool> result)
	{
		var request = UnityWebRequest.Put(url, bytes);
		// headers is read without a null check, so callers must pass a dictionary, even an empty
		// one.
		foreach (var header in headers) {
			request.SetRequestHeader(header.Key, header.Value);
		}
		yield return request.SendWebRequest();
		result(IsSuccess(request));
		request.Dispose();
	}
}
