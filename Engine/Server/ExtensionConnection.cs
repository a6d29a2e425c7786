/*
 * Keeps one WebSocket client connection, shared through Instance, whose receive loop parses each
 * complete message as JSON and reports it and the connection's lifecycle through events. Connect
 * replaces any current socket; a loop raises Error and Disconnected only while its socket is still
 * the current one, so a replaced or closed connection ends quietly.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zallalin.Engine.Server
{
    public class ExtensionConnection : IDisposable
    {
        public static ExtensionConnection Instance { get; } = new();

        private ClientWebSocket socket;

        public bool IsConnected => socket?.State == WebSocketState.Open;

        public event Action Connected;
        public event Action<RawMessage> Message;
        public event Action Closed;
        public event Action<string> Error;
        public event Action<ClientWebSocket> Disconnected;

        public void Connect(string uri)
        {
            // Clearing the field first makes the old loop, failing on its disposed socket, see ws
            // != socket and stay silent.
            Dispose();
            Receive(socket = new ClientWebSocket(), new Uri(uri));
        }

        private async void Receive(ClientWebSocket ws, Uri uri)
        {
            try
            {
                await ws.ConnectAsync(uri, default);
                Connected?.Invoke();
                // Frames collect in text until EndOfMessage, so messages longer than the 8192-byte
                // buffer still arrive whole.
                var buffer = new byte[8192];
                var text = new MemoryStream();
                WebSocketReceiveResult result;
                while ((result = await ws.ReceiveAsync(buffer, default)).MessageType != WebSocketMessageType.Close)
                {
                    text.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage) continue;
                    Message?.Invoke(JsonConvert.DeserializeObject<RawMessage>(Encoding.UTF8.GetString(text.ToArray())));
                    text.SetLength(0);
                }
                // The server started the close; answering it completes the close handshake.
                if (ws.State == WebSocketState.CloseReceived)
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, default);
                Closed?.Invoke();
            }
            catch (Exception e)
            {
                if (ws == socket) Error?.Invoke(e.Message);
            }
            ws.Dispose();
            if (ws == socket) Disconnected?.Invoke(ws);
        }

        public void Send(string type, JToken data) => SendRaw(JsonConvert.SerializeObject(new RawMessage { type = type, data = data }));

        /// <summary>
        /// The send isn't awaited, and with no socket this throws NullReferenceException.
        /// </summary>
        public void SendRaw(string str) => socket.SendAsync(Encoding.UTF8.GetBytes(str), WebSocketMessageType.Text, true, default);

        public void Close()
        {
            var ws = socket;
            socket = null;
            // An open socket is closed gracefully and then disposed by its receive loop; any other
            // is disposed now.
            if (ws?.State == WebSocketState.Open) _ = ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, default);
            else ws?.Dispose();
        }

        public void Dispose()
        {
            var ws = socket;
            socket = null;
            ws?.Dispose();
        }
    }
}
