// Stand-in for the Unity engine (UnityEngine), which cannot run here: WWWForm and WWW, a real HTTP
// POST of the form's fields, url-encoded, through HttpClient.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}
	}

	/// <summary>
	/// Yielded, it waits until the request is done; text is "" and error set when it failed.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<string[]> request;

		public WWW(string url, WWWForm form)
		{
			request = Post(url, form);
		}

		static async Task<string[]> Post(string url, WWWForm form)
		{
			try
			{
				using (HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false))
				{
					string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
					{
						return new string[] { "", (int)response.StatusCode + " " + response.ReasonPhrase };
					}
					return new string[] { body, null };
				}
			}
			catch (Exception e)
			{
				return new string[] { "", e.Message };
			}
		}

		public bool isDone { get { return request.IsCompleted; } }
		public string text { get { return isDone ? request.Result[0] : ""; } }
		public string error { get { return isDone ? request.Result[1] : null; } }

		public override bool keepWaiting { get { return !isDone; } }

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}
