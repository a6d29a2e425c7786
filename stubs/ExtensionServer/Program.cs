// Stand-in for the Zallalin extension server: prints and echoes each message; a soft restart closes every connection
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

var port = args[0];
var clients = new ConcurrentDictionary<WebSocket, bool>();
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/zallalin-extension/");
listener.Start();
while (true)
	_ = Serve((await (await listener.GetContextAsync()).AcceptWebSocketAsync(null)).WebSocket);

async Task Serve(WebSocket socket)
{
	clients[socket] = true;
	var buffer = new byte[1 << 20];
	try
	{
		while (true)
		{
			ValueWebSocketReceiveResult result;
			var count = 0;
			do count += (result = await socket.ReceiveAsync(buffer.AsMemory(count), default)).Count;
			while (!result.EndOfMessage);
			if (result.MessageType == WebSocketMessageType.Close) break;
			var text = Encoding.UTF8.GetString(buffer, 0, count);
			Console.WriteLine(text);
			await socket.SendAsync(buffer.AsMemory(0, count), WebSocketMessageType.Text, true, default);
			if (JsonDocument.Parse(text).RootElement.GetProperty("type").GetString() == "request-soft-server-restart")
				foreach (var client in clients.Keys)
					await client.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "restart", default);
		}
	}
	catch (Exception e)
	{
		Console.WriteLine(e.Message);
	}
	clients.TryRemove(socket, out _);
	socket.Dispose();
}
