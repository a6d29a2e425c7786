/*
 * Holds one message as its type name and its JSON payload.
 */
using Newtonsoft.Json.Linq;

namespace Zallalin.Engine.Server
{
    public struct RawMessage
    {
        public string type;
        public JToken data;
    }
}
