// Stand-in for UnityHTTP: an HTTP request over HttpClient, waited on by a coroutine.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Response
	{
		public string Text;
	}

	public class Request
	{
		public static bool wwwGlobalFallback = true;
		readonly string method, uri, body;
		Task task;
		public Response response;
		public Exception exception;

		public Request(string method, string uri, string body)
		{
			this.method = method;
			this.uri = uri;
			this.body = body;
		}

		public bool isDone { get { return task != null && task.IsCompleted; } }

		public void Send()
		{
			task = Fetch();
		}

		async Task Fetch()
		{
			Interlocked.Increment(ref PlayerLoop.pendingRequests);
			try
			{
				using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
				{
					var request = new HttpRequestMessage(new HttpMethod(method), uri) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
					var answer = await client.SendAsync(request);
					response = new Response { Text = await answer.Content.ReadAsStringAsync() };
				}
			}
			catch (Exception e) { exception = e.GetBaseException(); }
			finally { Interlocked.Decrement(ref PlayerLoop.pendingRequests); }
		}

		public IEnumerator WaitForResponse()
		{
			if (task == null) Send();
			while (!isDone)
				yield return null;
		}
	}
}
