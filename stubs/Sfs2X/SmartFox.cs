// Stand-in for the SmartFoxServer 2X client API (Sfs2X): the SmartFox client. It talks to the
// in-process server stand-in (stubs/server/GameServer.cs) instead of a socket; server messages
// update the client's users and rooms at once and become events, queued until ProcessEvents()
// in ThreadSafeMode, dispatched at once otherwise.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Util;
using Stubs.Server;

namespace Sfs2X
{
    public class SmartFox
    {
        // One queued event; log events go to the log listeners of their level.
        struct Pending
        {
            public BaseEvent Evt;
            public LogLevel? Level;
        }

        readonly object sync = new object();
        readonly List<Pending> queue = new List<Pending>();
        readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        readonly Dictionary<LogLevel, List<EventListenerDelegate>> logListeners = new Dictionary<LogLevel, List<EventListenerDelegate>>();
        readonly Dictionary<int, SFSUser> users = new Dictionary<int, SFSUser>();
        readonly Dictionary<string, SFSRoom> rooms = new Dictionary<string, SFSRoom>();
        readonly List<SFSRoom> joinedRooms = new List<SFSRoom>();
        SFSUser mySelf;

        public bool Debug { get; set; }
        public string Version => "1.7 (stand-in)";
        public bool ThreadSafeMode { get; set; } = true;
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public User MySelf => mySelf;

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (sync) Listeners(listeners, eventType).Add(listener);
        }

        // Removes the event listeners; log listeners stay, as in the real API.
        public void RemoveAllEventListeners()
        {
            lock (sync) listeners.Clear();
        }

        public void AddLogListener(LogLevel level, EventListenerDelegate listener)
        {
            lock (sync) Listeners(logListeners, level).Add(listener);
        }

        static List<EventListenerDelegate> Listeners<TKey>(Dictionary<TKey, List<EventListenerDelegate>> map, TKey key)
        {
            if (!map.TryGetValue(key, out var list)) map[key] = list = new List<EventListenerDelegate>();
            return list;
        }

        // Succeeds only when the server stand-in is up at cfg.Host:cfg.Port; the result arrives as
        // a CONNECTION event either way.
        public void Connect(ConfigData cfg)
        {
            if (cfg == null) throw new ArgumentException("Invalid ConfigData: null");
            if (IsConnected || IsConnecting)
            {
                Log(LogLevel.WARN, "Already connected");
                return;
            }
            IsConnecting = true;
            if (GameServer.Accept(this, cfg.Host, cfg.Port))
            {
                IsConnecting = false;
                IsConnected = true;
                Enqueue(SFSEvent.CONNECTION, "success", true);
                return;
            }
            // IsConnecting stays true until the failure is dispatched, as while a real attempt runs.
            string where = cfg.Host + ":" + cfg.Port;
            Log(LogLevel.INFO, "Connection error: Connection refused (" + where + ")");
            Log(LogLevel.WARN, "Connection to " + where + " failed: Connection refused");
            Enqueue(SFSEvent.CONNECTION, "success", false, "errorMessage", "Connection refused");
        }

        public void Send(IRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            string name = request.GetType().Name;
            if (!IsConnected)
            {
                Log(LogLevel.WARN, "You are not connected. Request cannot be sent: " + name);
                return;
            }
            string error = null;
            switch (request)
            {
                case LoginRequest r:
                    if (mySelf != null) error = "You are already logged in. Logout first";
                    else
                    {
                        Trace("send " + name + " " + r.UserName);
                        GameServer.Login(this, r.UserName, r.ZoneName, r.Params);
                    }
                    break;
                case ExtensionRequest r:
                    if (string.IsNullOrEmpty(r.Command)) error = "Missing extension command";
                    else
                    {
                        Trace("send " + name + " " + r.Command);
                        GameServer.Extension(this, r.Command, r.Params, r.Room != null ? r.Room.Name : null);
                    }
                    break;
                case JoinRoomRequest r:
                    if (string.IsNullOrEmpty(r.RoomName)) error = "Missing Room id";
                    else
                    {
                        Trace("send " + name + " " + r.RoomName);
                        GameServer.JoinRoom(this, r.RoomName);
                    }
                    break;
                case LeaveRoomRequest r:
                    Room room = r.Room ?? LastJoinedRoom;
                    if (joinedRooms.Count == 0) error = "You are not joined in any rooms";
                    else if (!(room is SFSRoom sr) || !joinedRooms.Contains(sr)) error = "You are not joined in the specified Room";
                    else
                    {
                        Trace("send " + name + " " + room.Name);
                        GameServer.LeaveRoom(this, room.Name);
                    }
                    break;
                // Any other request type only logs this warning in this stub, while the real
                // client sends each of the many request types it defines.
                default:
                    error = "Unsupported request";
                    break;
            }
            if (error != null) Log(LogLevel.WARN, name + " Error: " + error);
        }

        Room LastJoinedRoom => joinedRooms.Count > 0 ? joinedRooms[joinedRooms.Count - 1] : null;

        // Dispatches the events queued so far; events queued meanwhile wait for the next call. If a
        // listener throws, the events not yet dispatched stay queued and the exception goes on.
        public void ProcessEvents()
        {
            Pending[] batch;
            lock (sync)
            {
                batch = queue.ToArray();
                queue.Clear();
            }
            for (int i = 0; i < batch.Length; i++)
            {
                try
                {
                    Dispatch(batch[i]);
                }
                catch (Exception e)
                {
                    lock (sync) queue.InsertRange(0, new ArraySegment<Pending>(batch, i + 1, batch.Length - i - 1));
                    throw new Exception("Error dispatching event " + batch[i].Evt.Type + ": " + e.Message, e);
                }
            }
        }

        public void Disconnect()
        {
            if (!IsConnected) return;
            GameServer.Drop(this);
            Lost("manual");
        }

        // An abrupt loss of the connection, for tests.
        public void KillConnection()
        {
            if (!IsConnected) return;
            GameServer.Drop(this);
            Lost("unknown");
        }

        // ---- queueing and dispatching ----

        void Enqueue(string type, params object[] keyValues)
        {
            var args = new EventParams();
            for (int i = 0; i + 1 < keyValues.Length; i += 2) args[(string)keyValues[i]] = keyValues[i + 1];
            Enqueue(new Pending { Evt = new SFSEvent(type, args) });
        }

        void Log(LogLevel level, string message)
        {
            Trace(level + " " + message);
            var args = new EventParams();
            args["message"] = message;
            Enqueue(new Pending { Evt = new BaseEvent(level.ToString().ToLowerInvariant(), args), Level = level });
        }

        void Enqueue(Pending p)
        {
            if (!ThreadSafeMode)
            {
                Dispatch(p);
                return;
            }
            lock (sync) queue.Add(p);
        }

        void Dispatch(Pending p)
        {
            if (p.Evt.Type == SFSEvent.CONNECTION && !IsConnected) IsConnecting = false;
            if (p.Level == null) Trace("event " + p.Evt);
            EventListenerDelegate[] targets;
            lock (sync)
            {
                List<EventListenerDelegate> list = null;
                if (p.Level != null) logListeners.TryGetValue(p.Level.Value, out list);
                else listeners.TryGetValue(p.Evt.Type, out list);
                targets = list != null ? list.ToArray() : new EventListenerDelegate[0];
            }
            foreach (var target in targets) target(p.Evt);
        }

        void Trace(string text)
        {
            if (Debug) Console.Error.WriteLine("[sfs] " + text);
        }

        // The connection is gone: the client forgets its user and rooms, as the real API resets.
        void Lost(string reason)
        {
            if (!IsConnected) return;
            IsConnected = false;
            mySelf = null;
            users.Clear();
            rooms.Clear();
            joinedRooms.Clear();
            Enqueue(SFSEvent.CONNECTION_LOST, "reason", reason);
        }

        SFSUser UserFor(int id, string name, SFSObject variables)
        {
            if (mySelf != null && mySelf.Id == id) return mySelf;
            if (!users.TryGetValue(id, out SFSUser user)) users[id] = user = new SFSUser(id, name);
            user.SetVariables(variables);
            return user;
        }

        SFSRoom RoomFor(int id, string name)
        {
            if (!rooms.TryGetValue(name, out SFSRoom room)) rooms[name] = room = new SFSRoom(id, name);
            return room;
        }

        // ---- messages from the server stand-in ----

        internal void OnServerLogin(int id, string name, SFSObject variables)
        {
            mySelf = new SFSUser(id, name, true);
            mySelf.SetVariables(variables);
            users[id] = mySelf;
            // The LOGIN event's data is always an empty SFSObject here. In the real API it carries
            // whatever the server's login handling sends back.
            Enqueue(SFSEvent.LOGIN, "user", mySelf, "data", new SFSObject());
        }

        internal void OnServerLoginError(string message)
        {
            // The error code is always 2 here, whatever the message says. The real server sends
            // the code that matches each error.
            Enqueue(SFSEvent.LOGIN_ERROR, "errorMessage", message, "errorCode", (short)2);
        }

        internal void OnServerRoomJoin(int roomId, string roomName, List<(int Id, string Name, SFSObject Variables)> others)
        {
            SFSRoom room = RoomFor(roomId, roomName);
            room.ClearUsers();
            foreach (var u in others) room.AddUser(UserFor(u.Id, u.Name, u.Variables));
            room.AddUser(mySelf);
            joinedRooms.Remove(room);
            joinedRooms.Add(room);
            Enqueue(SFSEvent.ROOM_JOIN, "room", room);
        }

        internal void OnServerRoomJoinError(string message)
        {
            // The error code is always 19 here, whatever the message says. The real server sends
            // the code that matches each error.
            Enqueue(SFSEvent.ROOM_JOIN_ERROR, "errorMessage", message, "errorCode", (short)19);
        }

        internal void OnServerUserEnter(int roomId, string roomName, int id, string name, SFSObject variables)
        {
            SFSRoom room = RoomFor(roomId, roomName);
            SFSUser user = UserFor(id, name, variables);
            room.AddUser(user);
            Enqueue(SFSEvent.USER_ENTER_ROOM, "user", user, "room", room);
        }

        // The user may be me: then I am no longer in the room.
        internal void OnServerUserExit(int roomId, string roomName, int id, string name)
        {
            SFSRoom room = RoomFor(roomId, roomName);
            SFSUser user = UserFor(id, name, null);
            room.RemoveUser(user);
            if (user == mySelf) joinedRooms.Remove(room);
            Enqueue(SFSEvent.USER_EXIT_ROOM, "user", user, "room", room);
        }

        internal void OnServerUserVariables(SFSObject variables)
        {
            List<string> changed = mySelf.SetVariables(variables);
            Enqueue(SFSEvent.USER_VARIABLES_UPDATE, "user", mySelf, "changedVars", changed);
        }

        internal void OnServerExtension(string cmd, SFSObject parameters)
        {
            Enqueue(SFSEvent.EXTENSION_RESPONSE, "cmd", cmd, "params", parameters);
        }

        internal void OnServerAdmin(string message)
        {
            // The data of the admin message is always empty here. In the real API it can carry
            // parameters sent with the message.
            Enqueue(SFSEvent.ADMIN_MESSAGE, "message", message, "data", new SFSObject());
        }

        internal void OnServerDrop(string reason)
        {
            Lost(reason);
        }
    }
}
