// Stand-in for the UnityHTTP library's HTTP.Request / HTTP.Headers / HTTP.Response, as NwBase
// calls them: new Request(url, form) is a POST of form.data with the form's headers, sent in the
// background by Send(); the caller polls isDone, exception and response every frame. The request
// ends with exactly one of exception (no answer: refused, timed out, ...) or response (any HTTP
// status), set before isDone turns true. Headless frames run far faster than a device's, so the
// first poll of isDone waits for the answer: a reply comes the frame after the request is sent,
// whatever the machine's speed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Headers
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Sets the header, replacing any value it had.</summary>
		public void Set(string name, string value) { values[name] = value; }

		internal IEnumerable<KeyValuePair<string, string>> All { get { return values; } }
	}

	public class Response
	{
		internal Response(string text) { Text = text; }

		/// <summary>The body, decoded as UTF-8 (or the charset the server names).</summary>
		public string Text { get; private set; }
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly string url;
		readonly byte[] body;
		volatile bool done;
		volatile Exception error;
		volatile Response answer;
		Task posting;

		public readonly Headers headers = new Headers();

		/// <summary>A POST of the form's data to url, with the form's headers.</summary>
		public Request(string url, WWWForm form)
		{
			this.url = url;
			body = form.data;
			foreach (DictionaryEntry h in form.headers) headers.Set(h.Key.ToString(), h.Value == null ? "" : h.Value.ToString());
		}

		public bool isDone { get { if (posting != null) posting.Wait(); return done; } }
		public Exception exception { get { return error; } }
		public Response response { get { return answer; } }

		/// <summary>Starts the request in the background; a second call does nothing.</summary>
		public void Send()
		{
			if (posting == null) posting = Task.Run(Post);
		}

		async Task Post()
		{
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url))
				{
					message.Content = new ByteArrayContent(body);
					foreach (KeyValuePair<string, string> h in headers.All)
						if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
						{
							message.Content.Headers.Remove(h.Key);
							message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					using (HttpResponseMessage reply = await client.SendAsync(message))
						answer = new Response(await reply.Content.ReadAsStringAsync());
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			done = true;
		}
	}
}
