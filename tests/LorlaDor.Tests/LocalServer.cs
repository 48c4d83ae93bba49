/*
 * Picks a free loopback port, listens on it with HttpListener, and answers requests one at a time
 * on a background task until it is disposed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace LorlaDor.Tests
{
	/// <summary>
	/// Serves HTTP on 127.0.0.1 for one test: each request is answered by the handler.
	/// </summary>
	public sealed class LocalServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		public string Url { get; }

		public LocalServer(Action<HttpListenerContext> handler)
		{
			// Port 0 lets the system choose a free port, and the probe is stopped so that
			// HttpListener can bind that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			Url = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Url);
			listener.Start();
			Task.Run(() => {
				while (listener.IsListening) {
					HttpListenerContext context;
					try {
						context = listener.GetContext();
					}
					catch (Exception) {
						// GetContext throws once Dispose closes the listener, and that ends the
						// loop.
						return;
					}
					handler(context);
					// Closing the response sends it, even when the handler only set a status code.
					context.Response.Close();
				}
			});
		}

		public static void Reply(HttpListenerContext context, byte[] body)
		{
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
