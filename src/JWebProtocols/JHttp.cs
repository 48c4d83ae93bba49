using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using JGeneral;

namespace JWebProtocols
{
	public static class JHttp
	{
		/// <summary>
		/// GetPage 
		/// </summary>
		/// <param name="url"></param>
		/// <param name="httpMethod"> optional <- HttpMethod.GET, HttpMethod.POST </param>
		public static Result<string> GetPage(string url, HttpMethod httpMethod = HttpMethod.GET)
		{
			// Any exception is returned as a failed Result whose value holds the message and stack
			// trace. Callers must check Success before treating the value as content.
			try {
				using (var client = new WebClient()) {
					client.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (Macintosh; Intel Mac OS X) AppleWebKit/537.21 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.21";
					// DownloadString issues a GET; for POST, UploadString sends an empty body.
					var response = httpMethod == HttpMethod.POST ? client.UploadString(url, "") : client.DownloadString(url); //send request and return response

					return new Result<string>(true, response);
				}
			}
			catch (Exception e) {
				return new Result<string>(false, $"request failed for url({url}): " + e.Message + " " + e.StackTrace);
			}

		}

		public static Result<string> GetPagePOST(string url, NameValueCollection arguments)
		{
			try {
				using (var wc = new WebClient()) {
					wc.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (Macintosh; Intel Mac OS X) AppleWebKit/537.21 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.21";

					// UploadValues sends the collection form-encoded in the POST body. The reply bytes
					// are always decoded as UTF-8.
					var output = wc.UploadValues(url, "POST", arguments);
					return new Result<string>(true, Encoding.UTF8.GetString(output));
				}
			}
			catch (Exception e) {
				// Failure text includes the URL, so callers must not display this value as page
				// content.
				return new Result<string>(false, $"POST request failed for url({url}): " + e.Message + " " + e.StackTrace);
			}
		}

		/// <summary>
		/// Starts a POST of the arguments (form-encoded) and returns at once. Reports the reply's progress from 0 to 100,
		/// writes the complete reply to filePath, then calls onCompleted (its Error is set on failure).
		/// </summary>
		public static void DownloadFileAsync(string url, Action<double> onProgress, UploadValuesCompletedEventHandler onCompleted, string filePath, NameValueCollection arguments)
		{
			var wc = new WebClient();
			wc.Headers[HttpRequestHeader.UserAgent] = "Mozilla/5.0 (Macintosh; Intel Mac OS X) AppleWebKit/537.21 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.21";

			// ProgressPercentage counts the sent half too, so the received bytes give the progress.
			wc.UploadProgressChanged += (sender, e) => {
				if (e.TotalBytesToReceive > 0) {
					onProgress(100.0 * e.BytesReceived / e.TotalBytesToReceive);
				}
			};
			wc.UploadValuesCompleted += (sender, e) => {
				if (e.Error == null) {
					Directory.CreateDirectory(Path.GetDirectoryName(filePath));
					File.WriteAllBytes(filePath, e.Result);
				}
				wc.Dispose();
				onCompleted(sender, e);
			};
			wc.UploadValuesAsync(new Uri(url), "POST", arguments);
		}
	}
}
