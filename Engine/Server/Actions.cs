/*
 * Sends server requests through the shared connection; each returns false without sending while
 * disconnected, and true once the message is handed to Send.
 */
namespace Zallalin.Engine.Server
{
    public static class Actions
    {
        public static bool IsConnected => Connection.Instance.IsConnected;

        public static bool RequestSoftServerRestart()
        {
            if (IsConnected == false) return false;
            Connection.Instance.Send("request-soft-server-restart", null);
            return true;
        }
    }
}
