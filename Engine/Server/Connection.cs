/*
 * Wraps the single shared extension connection to a local websocket endpoint, forwarding its
 * events and sends and reconnecting on its own. Connect disposes the previous socket, opens the
 * new one and marks it connected. On disconnect, when KeepAlive is set, a reconnect is tried after
 * two seconds unless another Connect call happened first.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Zallalin.Engine.Server
{
    public class Connection : IDisposable
    {
        public static Connection Instance { get; } = new Connection();

        public bool IsConnected => connection.IsConnected;

        public static bool DebugLog;

        /// <summary>
        /// Event subscriptions added through this class attach to this shared connection object,
        /// not to the wrapper.
        /// </summary>
        private readonly ExtensionConnection connection = ExtensionConnection.Instance;

        /// <summary>
        /// Set after each Connect call and cleared by the Disconnected event; ReconnectAsync reads
        /// it to skip a redundant reconnect.
        /// </summary>
        private bool AlreadyConnected;

        public bool KeepAlive = true;

        public void Connect(int port = 1107)
        {
            Dispose();
            var uri = "ws://127.0.0.1:" + port + "/zallalin-extension";
            connection.Connect(uri);
            AlreadyConnected = true;
            connection.Disconnected += ws =>
            {
                AlreadyConnected = false;
                if (KeepAlive)
                {
                    ReconnectAsync(port);
                }
            };
        }

        public void Close() => connection.Close();

        public event Action<RawMessage> Message
        {
            add => connection.Message += value;
            remove => connection.Message -= value;
        }

        public event Action Connected
        {
            add => connection.Connected += value;
            remove => connection.Connected -= value;
        }

        public event Action Closed
        {
            add => connection.Closed += value;
            remove => connection.Closed -= value;
        }

        public event Action<string> Error
        {
            add => connection.Error += value;
            remove => connection.Error -= value;
        }

        public void Send(string type, JToken data) => connection.Send(type, data);
        public void SendRaw(string str) => connection.SendRaw(str);

        public void Dispose()
        {
            connection?.Dispose();
        }

        private async void ReconnectAsync(int port)
        {
            Console.WriteLine("[ZALLALIN_SERVER] Restarting Websocket");
            // Waits two seconds, then returns without reconnecting if a Connect call in the
            // meantime already set AlreadyConnected.
            await Task.Delay(2000);
            if (AlreadyConnected) return;
            Connect(port);
        }
    }
}
