// Stand-in for the Unity engine (the host program): WWW and WWWForm, real HTTP through HttpClient
// (which follows the standard HTTP_PROXY setting, or HttpClient.DefaultProxy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW
	{
		Task task;
		string body, failure;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			task = Fetch(url, form);
		}

		async Task Fetch(string url, WWWForm form)
		{
			Interlocked.Increment(ref PlayerLoop.pendingRequests);
			try
			{
				// The ten-second timeout belongs to this stub; Unity's WWW sets none.
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
				{
					var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
					var response = await client.SendAsync(request);
					body = await response.Content.ReadAsStringAsync();
					headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					if (!response.IsSuccessStatusCode) failure = headers["STATUS"];
				}
			}
			catch (Exception e) { failure = e.GetBaseException().Message; }
			finally { Interlocked.Decrement(ref PlayerLoop.pendingRequests); }
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return body ?? string.Empty; } }
		public string error { get { return failure; } }
		public Dictionary<string, string> responseHeaders { get { return headers; } }

		/// <summary>
		/// This escapes spaces as %20 with uppercase hex, unlike Unity, which gives + and lowercase
		/// hex.
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty); }
	}
}
