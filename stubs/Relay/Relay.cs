// Stand-in for the websocket relay, not the real one: it answers a hello with a connection code, prints what
// it receives and sends each line of its input to every client, as the phone keyboard would. On .NET,
// websocket-sharp fails a socket that gets a message while it opens: so this serves .NET's own websockets
// and answers after 0.1 s, as a relay across the network would.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public static class Relay {
	static readonly List<WebSocket> _clients = new ();

	public static HttpListener Start (int port) {
		var listener = new HttpListener ();
		listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		listener.Start ();
		Task.Run (async () => {
			while (true) _ = Serve (await listener.GetContextAsync ());
		});
		return listener;
	}

	static async Task Serve (HttpListenerContext context) {
		WebSocket socket = (await context.AcceptWebSocketAsync (null)).WebSocket;
		lock (_clients) _clients.Add (socket);
		var buffer = new byte[4096];
		try {
			WebSocketReceiveResult received;
			while ((received = await socket.ReceiveAsync (new ArraySegment<byte> (buffer), CancellationToken.None)).MessageType != WebSocketMessageType.Close) {
				string data = Encoding.UTF8.GetString (buffer, 0, received.Count);
				Console.WriteLine ("relay received " + data);
				Dictionary<string, string> message = null;
				try {
					message = JsonSerializer.Deserialize<Dictionary<string, string>> (data);
				} catch (JsonException) {
				}
				if (message?.GetValueOrDefault ("cmd") == "hello")
					_ = Task.Delay (100).ContinueWith (_ => Send (socket, "|hello|" + message.GetValueOrDefault ("from") + "|" + Random.Shared.Next (1000, 10000)));
			}
			await socket.CloseOutputAsync (WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
		} catch (WebSocketException) {
		}
		lock (_clients) _clients.Remove (socket);
	}

	static void Send (WebSocket socket, string message) {
		lock (socket) socket.SendAsync (new ArraySegment<byte> (Encoding.UTF8.GetBytes (message)), WebSocketMessageType.Text, true, CancellationToken.None).Wait ();
	}

	public static void Broadcast (string message) {
		lock (_clients) foreach (var socket in _clients) if (socket.State == WebSocketState.Open) Send (socket, message);
	}

	static void Main (string[] args) {
		Start (int.Parse (args[0]));
		string line;
		while ((line = Console.ReadLine ()) != null) Broadcast (line);
	}
}
