// Stand-in for the SmartFoxServer 2X client API (Sfs2X): events (BaseEvent, SFSEvent and the
// listener delegate).
using System.Collections.Generic;
using System.Text;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    // The event arguments by name. Like the real API's dictionary, a missing key reads as null
    // (the game reads keys an event may not carry, e.g. "reason" on ROOM_JOIN).
    public class EventParams : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get { return key != null && TryGetValue(key, out object v) ? v : null; }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            foreach (var kv in this)
            {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append(kv.Key).Append(": ");
                if (kv.Value is List<string> names) sb.Append('[').Append(string.Join(", ", names)).Append(']');
                else sb.Append(kv.Value);
            }
            return sb.Append('}').ToString();
        }
    }

    public class BaseEvent
    {
        public string Type { get; }
        public EventParams Params { get; }

        public BaseEvent(string type, EventParams args = null)
        {
            Type = type;
            Params = args ?? new EventParams();
        }

        public override string ToString() => Type + " " + Params;
    }

    public class SFSEvent : BaseEvent
    {
        /// <summary>
        /// Only the event types listed here exist; the real SFSEvent also defines others, such as
        /// PRIVATE_MESSAGE and ROOM_ADD, which are not available from this stub.
        /// </summary>
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string HANDSHAKE = "handshake";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string LOGOUT = "logout";
        public const string EXTENSION_RESPONSE = "extensionResponse";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string ADMIN_MESSAGE = "adminMessage";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string CONFIG_LOAD_SUCCESS = "configLoadSuccess";
        public const string CONFIG_LOAD_FAILURE = "configLoadFailure";

        public SFSEvent(string type, EventParams args = null) : base(type, args) { }
    }
}
