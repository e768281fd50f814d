// Stand-in for Unity's WWW and WWWForm: a download (file:// or a bare path is read at once, http(s) GET or
// multipart POST runs in the background with HttpClient). The environment variable UNITY_URL_MAP
// ("from=to;from=to", URL prefixes) rewrites the addresses before any request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient sClient = new HttpClient();

		private readonly CancellationTokenSource mCancel = new CancellationTokenSource();
		private volatile bool mIsDone;
		private string mError;
		private byte[] mBytes;
		private AssetBundle mAssetBundle;
		private string mUrl;

		public WWW(string url)
		{
			Start(url, null);
		}

		public WWW(string url, WWWForm form)
		{
			Start(url, form);
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
		{
			// no cache here: the bundle is always read from its address
			return new WWW(url);
		}

		// the address UNITY_URL_MAP points url at (the stand-in's own, not Unity's: a host's browser reads it too)
		public static string MapUrl(string url)
		{
			var map = Environment.GetEnvironmentVariable("UNITY_URL_MAP");
			if (string.IsNullOrEmpty(map) || url == null) return url;
			foreach (var pair in map.Split(';'))
			{
				var eq = pair.IndexOf('=');
				if (eq <= 0) continue;
				var from = pair.Substring(0, eq).Trim();
				if (url.StartsWith(from, StringComparison.OrdinalIgnoreCase))
					return pair.Substring(eq + 1).Trim() + url.Substring(from.Length);
			}
			return url;
		}

		public bool isDone { get { return mIsDone; } }
		public override bool keepWaiting { get { return !mIsDone; } }
		public string error { get { return mIsDone ? mError : null; } }

		public byte[] bytes
		{
			get { return mIsDone && mBytes != null ? mBytes : new byte[0]; }
		}

		public string text
		{
			get { return TextAsset.Decode(bytes); }
		}

		public Texture2D texture
		{
			get { return Texture2D.FromImageBytes(bytes); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (ReferenceEquals(mAssetBundle, null) && mIsDone && mBytes != null)
					mAssetBundle = AssetBundle.LoadFromBytes(mBytes, mUrl);
				return mAssetBundle;
			}
		}

		public void Dispose()
		{
			mCancel.Cancel();
			mBytes = null;
		}

		private void Start(string address, WWWForm form)
		{
			mUrl = MapUrl(address);
			if (mUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !mUrl.Contains("://"))
			{
				var path = mUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? mUrl.Substring(7) : mUrl;
				try { mBytes = File.ReadAllBytes(path); }
				catch (Exception) { mError = "Couldn't open file " + path; }
				mIsDone = true;
				return;
			}
			var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, mUrl);
			if (form != null) request.Content = form.BuildContent();
			Task.Run(() => Send(request));
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (var response = await sClient.SendAsync(request, mCancel.Token))
				{
					mBytes = await response.Content.ReadAsByteArrayAsync(mCancel.Token);
					if (!response.IsSuccessStatusCode)
						mError = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
				}
			}
			catch (Exception e)
			{
				mError = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				request.Dispose();
				mIsDone = true;
			}
		}
	}

	public class WWWForm
	{
		private readonly List<KeyValuePair<string, byte[]>> mBinary = new List<KeyValuePair<string, byte[]>>();

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			mBinary.Add(new KeyValuePair<string, byte[]>(fieldName, contents));
		}

		internal HttpContent BuildContent()
		{
			var content = new MultipartFormDataContent();
			foreach (var field in mBinary)
			{
				var part = new ByteArrayContent(field.Value);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
				// Unity names a binary field without a file name "file.dat"
				content.Add(part, field.Key, "file.dat");
			}
			return content;
		}
	}
}
