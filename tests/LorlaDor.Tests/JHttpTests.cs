/*
 * Checks the HTTP helpers against a LocalServer on loopback. It covers GET and POST page fetches,
 * form fields in a POST body, failure on an error status, and a file download with progress, plus
 * its failing case. Each handler writes what the server received into a local variable, which the
 * test asserts on afterwards.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using JWebProtocols;
using Xunit;

namespace LorlaDor.Tests
{
	public class JHttpTests
	{
		[Fact]
		public void GetPageReturnsTheReplyAndSendsTheMethodItIsGiven()
		{
			string method = null;
			// The handler overwrites method on every request, so after the second call it holds
			// that call's method.
			using (var server = new LocalServer(c => { method = c.Request.HttpMethod; LocalServer.Reply(c, Encoding.UTF8.GetBytes("x|1.4.3|2.0.1")); })) {
				var result = JHttp.GetPage(server.Url);

				Assert.True(result.Success);
				Assert.Equal("x|1.4.3|2.0.1", result.Value1);
				Assert.Equal("GET", method);

				// This reuses the same server, showing that the HttpMethod argument is sent as
				// given.
				Assert.True(JHttp.GetPage(server.Url, HttpMethod.POST).Success);
				Assert.Equal("POST", method);
			}
		}

		[Fact]
		public void GetPagePOSTSendsTheFields()
		{
			NameValueCollection received = null;
			using (var server = new LocalServer(c => {
				// The body is parsed as form-encoded text, so "p&ss" arriving intact shows that
				// the value was encoded before it was sent.
				received = System.Web.HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
				LocalServer.Reply(c, Encoding.UTF8.GetBytes("welcome"));
			})) {
				var result = JHttp.GetPagePOST(server.Url, new NameValueCollection { { "user", "anna" }, { "pass", "p&ss" } });

				Assert.True(result.Success);
				Assert.Equal("welcome", result.Value1);
				Assert.Equal("anna", received["user"]);
				Assert.Equal("p&ss", received["pass"]);
			}
		}

		[Fact]
		public void AFailedRequestGivesNoSuccess()
		{
			// A status of 500 with an empty body must give Success false for both kinds of
			// request.
			using (var server = new LocalServer(c => c.Response.StatusCode = 500)) {
				Assert.False(JHttp.GetPage(server.Url).Success);
				Assert.False(JHttp.GetPagePOST(server.Url, new NameValueCollection()).Success);
			}
		}

		[Fact]
		public void DownloadFileAsyncWritesTheReplyAndReportsProgress()
		{
			var body = new byte[200000];
			// A fixed seed keeps the 200000 bytes the same on every run.
			new Random(1).NextBytes(body);
			string user = null;
			// The file's folder does not exist yet, so the final read shows that the download
			// creates it.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "update.zip");
			double progress = 0;
			UploadValuesCompletedEventArgs completed = null;
			var done = new ManualResetEventSlim();

			using (var server = new LocalServer(c => {
				user = System.Web.HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd())["user"];
				LocalServer.Reply(c, body);
			})) {
				// Progress keeps its maximum because events can arrive out of order; the
				// completion callback sets done.
				JHttp.DownloadFileAsync(server.Url, p => progress = Math.Max(progress, p), (s, e) => { completed = e; done.Set(); }, path, new NameValueCollection { { "user", "anna" } });

				// A ten-second limit makes a lost completion fail the test instead of hanging it.
				Assert.True(done.Wait(10000));
			}

			Assert.Null(completed.Error);
			Assert.Equal("anna", user);
			// Without a synchronization context WebClient posts its progress events to the thread pool, so the
			// last one may come after the completion.
			Assert.True(SpinWait.SpinUntil(() => progress == 100, 5000));
			Assert.Equal(body, File.ReadAllBytes(path));
			Directory.Delete(Path.GetDirectoryName(path), true);
		}

		[Fact]
		public void AFailedDownloadReportsTheErrorAndWritesNoFile()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "update.zip");
			UploadValuesCompletedEventArgs completed = null;
			var done = new ManualResetEventSlim();

			// On a 404, the error must reach the completion callback and no file may be left at
			// the path.
			using (var server = new LocalServer(c => c.Response.StatusCode = 404)) {
				JHttp.DownloadFileAsync(server.Url, p => { }, (s, e) => { completed = e; done.Set(); }, path, new NameValueCollection());

				Assert.True(done.Wait(10000));
			}

			Assert.NotNull(completed.Error);
			Assert.False(File.Exists(path));
		}
	}
}
