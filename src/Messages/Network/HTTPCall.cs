/*
 * Posts form data over HTTP and hands the reply text to a callback on Unity's main thread.
 * MakeHTTPCall builds the target address and the form, and post runs the request on one shared
 * HttpClient. A coroutine then waits for that task before calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using CommonLib;
using UnityEngine;

public class HTTPCall : MonoBehaviour
{
	// Setting "host:port" of the HTTP server; without it the socket server's host with the URL's port.
	private const string HTTP_SERVER = "http";

	private static HTTPCall instance;
	private static readonly HttpClient httpClient = new HttpClient();

	public static HTTPCall Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("HTTPCall").AddComponent<HTTPCall>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	// Posts the parameters as a form; the callback gets the response body, or the error when the call fails.
	public void MakeHTTPCall(Dictionary<string, object> parameters, string url, CommonUtils.GenericCallbackWithData callback)
	{
		// Only the port and PathAndQuery of url are kept. Its scheme and host are replaced by the
		// configured server, and the request always goes out as plain http.
		Uri address = new Uri(url);
		string server = GlobalData.Instance.HasConfigValue(HTTP_SERVER) ? GlobalData.Instance.GetConfigValue(HTTP_SERVER)
			: GlobalData.Instance.GetConfigValue(NameConstants.SOCKET_SERVER) + ":" + address.Port;
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (KeyValuePair<string, object> parameter in parameters)
		{
			// Invariant culture keeps a number like 1.5 from becoming 1,5, and a null value
			// becomes an empty string.
			form[parameter.Key] = Convert.ToString(parameter.Value, CultureInfo.InvariantCulture);
		}
		StartCoroutine(waitForResponse(post("http://" + server + address.PathAndQuery, form), callback));
	}

	private static async Task<string> post(string url, Dictionary<string, string> form)
	{
		try
		{
			using (HttpResponseMessage response = await httpClient.PostAsync(url, new FormUrlEncodedContent(form)))
			{
				if (!response.IsSuccessStatusCode)
				{
					// A failed status gives text such as "404 Not Found", which reaches the
					// callback like any body.
					return (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				return await response.Content.ReadAsStringAsync();
			}
		}
		catch (Exception e)
		{
			return e.Message;
		}
	}

	private IEnumerator waitForResponse(Task<string> request, CommonUtils.GenericCallbackWithData callback)
	{
		// Checks the task once per frame, so Result is read after completion and does not block.
		// If this object is destroyed first, the callback never runs.
		yield return new WaitUntil(() => request.IsCompleted);
		if (callback != null)
		{
			callback(request.Result);
		}
	}
}
