// Stand-in for the engine's web access (UnityWebRequest, WWW, WWWForm): a file:// URL reads the file; every other URL fails as a network error.
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
	public class CertificateHandler
	{
		protected virtual bool ValidateCertificate(byte[] certificateData) => false;
	}

	public class DownloadHandler
	{
		internal byte[] bytes = new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
	}

	public class UnityWebRequest
	{
		readonly string url;
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public string error { get; private set; }
		public bool isNetworkError => error != null;

		UnityWebRequest(string url) { this.url = url; }
		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
		public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri);

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			error = Fetch(url, out var bytes);
			downloadHandler.bytes = bytes;
			var op = new UnityWebRequestAsyncOperation();
			op.Complete();
			return op;
		}

		// Reads a file:// URL; returns the error, or null.
		internal static string Fetch(string url, out byte[] bytes)
		{
			bytes = new byte[0];
			if (!url.StartsWith("file://")) return "Cannot resolve destination host";
			var path = url.Substring("file://".Length);
			if (!File.Exists(path)) return "Cannot connect to destination host";
			bytes = File.ReadAllBytes(path);
			return null;
		}
	}
}

namespace UnityEngine
{
	public class WWWForm
	{
		// The form goes nowhere: only file:// URLs answer, and they are read.
		public void AddField(string fieldName, string value) { }
	}

	public class WWW : CustomYieldInstruction
	{
		readonly byte[] data;
		readonly string error;
		public string text => Encoding.UTF8.GetString(data);
		// Art is a blank placeholder: a texture of the engine's smallest size, as Resources gives.
		public Texture2D texture => error == null ? new Texture2D(2, 2) : null;
		public override bool keepWaiting => false;

		public WWW(string url) { error = UnityWebRequest.Fetch(url, out data); }

		public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s, Encoding.UTF8);
	}
}
