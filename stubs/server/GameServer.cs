// Stand-in for the SmartFoxServer 2X game server and the game's server extension: an in-process
// server that does SmartFox's own part (connections, login, rooms, user variables) and answers the
// game's extension commands from a script. It computes no game rules.
//
// The script is a JSON object (comments and trailing commas allowed); every part is optional:
//   {
//     "login": {"name": "me", "id": 1, "variables": {"pt": 100, "ut": "Rookie"}},
//         // MySelf after a login. Without "name" the LoginRequest's user name is used (or
//         // "Guest#<id>" when that is empty); "id" defaults to 1.
//     "loginError": "text",            // when a string, every login fails with this LOGIN_ERROR
//     "rooms": {"lobby": [{"name": "u2", "id": 2, "variables": {"ufn": "Two"}}]},
//         // the users already in each room (ids default to 100, 101, ...). Joining a room that
//         // is not listed creates it empty.
//     "on": {
//       "$login": [message, ...],      // sent after a successful login
//       "$join":  [message, ...],      // sent after each JoinRoomRequest, "$leave" likewise
//       "GS":     [message, ...],      // the answer to ExtensionRequest "GS", on every call
//       "QA":     [[...], [...]]       // a list of lists: the nth call gets the nth list, the
//                                      // last list repeats
//     }
//   }
// A message is one of:
//   {"cmd": "RDY", "params": {...}}   EXTENSION_RESPONSE with cmd and params (an SFSObject, see
//                                      SFSObject.FromJson: integers Int, or Long beyond int, other
//                                      numbers Double, strings UtfString, true/false Bool, null Null)
//   {"uservars": {"pt": 120}}         sets MySelf's user variables (null removes one):
//                                      USER_VARIABLES_UPDATE with user and changedVars
//   {"enter": {"room": "lobby", "user": {"name": "u3", "id": 3, "variables": {...}}}}
//                                      the user enters the room: USER_ENTER_ROOM if I am in it
//   {"exit": {"room": "lobby", "user": "u2"}}
//                                      the named user (it may be me) leaves: USER_EXIT_ROOM if I am in it
//   {"admin": "text"}                 ADMIN_MESSAGE with message
//   {"lost": "reason"}                the server drops the connection: CONNECTION_LOST with reason
//
// One player per run: each connected client sees the script's users and itself, not the other
// clients. Push sends to the client that connected last. Requests lists every request received,
// in order: extension requests by their cmd, LoginRequest as "$login" (its params), JoinRoomRequest
// as "$join" and LeaveRoomRequest as "$leave" (params {"room": name}).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Sfs2X;
using Sfs2X.Entities.Data;

namespace Stubs.Server
{
    public static class GameServer
    {
        class ServerUser
        {
            public int Id;
            public string Name;
            public SFSObject Variables;
        }

        class ServerRoom
        {
            public int Id;
            public string Name;
            public List<ServerUser> Users = new List<ServerUser>();
        }

        class Session
        {
            public SmartFox Client;
            public ServerUser Me;
            public HashSet<string> Rooms = new HashSet<string>();
        }

        static readonly object sync = new object();
        static readonly List<Session> sessions = new List<Session>();
        static readonly Dictionary<string, ServerRoom> rooms = new Dictionary<string, ServerRoom>();
        static readonly Dictionary<string, int> calls = new Dictionary<string, int>();
        static readonly HashSet<string> unanswered = new HashSet<string>();
        static JsonElement script = Parse("{}");
        static string host;
        static int port;
        static int nextUserId, nextRoomId;

        public static bool IsUp { get; private set; }
        public static List<(string Cmd, SFSObject Params)> Requests { get; } = new List<(string Cmd, SFSObject Params)>();

        public static void Start(string host, int port, string scriptPath)
        {
            Load(File.ReadAllText(scriptPath));
            Start(host, port);
        }

        public static void Start(string host, int port)
        {
            lock (sync)
            {
                GameServer.host = host;
                GameServer.port = port;
                IsUp = true;
            }
            Console.Error.WriteLine("[server] up at " + host + ":" + port);
        }

        // Replaces the script; rooms and call counts start again from it.
        public static void Load(string json)
        {
            JsonElement root = Parse(json);
            if (root.ValueKind != JsonValueKind.Object) throw new FormatException("server script: the root must be a JSON object");
            lock (sync)
            {
                script = root;
                rooms.Clear();
                calls.Clear();
                unanswered.Clear();
                nextUserId = 100;
                nextRoomId = 1;
                if (root.TryGetProperty("rooms", out JsonElement list) && list.ValueKind == JsonValueKind.Object)
                {
                    foreach (var p in list.EnumerateObject())
                    {
                        ServerRoom room = RoomNamed(p.Name);
                        foreach (var u in p.Value.EnumerateArray()) room.Users.Add(UserFrom(u));
                    }
                }
            }
        }

        // Drops every connection (each client gets CONNECTION_LOST); later connections fail.
        public static void Stop()
        {
            Session[] dropped;
            lock (sync)
            {
                IsUp = false;
                dropped = sessions.ToArray();
                sessions.Clear();
            }
            foreach (var s in dropped) s.Client.OnServerDrop("unknown");
        }

        // Sends one message (or a JSON array of messages) now to the client that connected last.
        public static void Push(string messageJson)
        {
            JsonElement msg = Parse(messageJson);
            lock (sync)
            {
                Session s = sessions.LastOrDefault();
                if (s == null) throw new InvalidOperationException("no client is connected");
                if (msg.ValueKind == JsonValueKind.Array) foreach (var m in msg.EnumerateArray()) Apply(s, m);
                else Apply(s, msg);
            }
        }

        // Back to a stopped server with an empty script and no recorded requests.
        public static void Reset()
        {
            Stop();
            lock (sync)
            {
                Requests.Clear();
                host = null;
                port = 0;
            }
            Load("{}");
        }

        // ---- called by the SmartFox client stand-in ----

        internal static bool Accept(SmartFox client, string host, int port)
        {
            lock (sync)
            {
                if (!IsUp || port != GameServer.port || !SameHost(host, GameServer.host)) return false;
                sessions.Add(new Session { Client = client });
                return true;
            }
        }

        internal static void Drop(SmartFox client)
        {
            lock (sync) sessions.RemoveAll(s => s.Client == client);
        }

        internal static void Login(SmartFox client, string userName, string zone, SFSObject parameters)
        {
            lock (sync)
            {
                Record("$login", parameters);
                Session s = SessionOf(client);
                if (s == null) return;
                if (script.TryGetProperty("loginError", out JsonElement error) && error.ValueKind == JsonValueKind.String)
                {
                    client.OnServerLoginError(error.GetString());
                    return;
                }
                script.TryGetProperty("login", out JsonElement login);
                var me = new ServerUser { Id = 1, Variables = new SFSObject() };
                if (login.ValueKind == JsonValueKind.Object)
                {
                    if (login.TryGetProperty("id", out JsonElement id)) me.Id = id.GetInt32();
                    if (login.TryGetProperty("name", out JsonElement name)) me.Name = name.GetString();
                    if (login.TryGetProperty("variables", out JsonElement vars)) me.Variables = SFSObject.FromJson(vars);
                }
                if (me.Name == null) me.Name = string.IsNullOrEmpty(userName) ? "Guest#" + me.Id : userName;
                s.Me = me;
                client.OnServerLogin(me.Id, me.Name, me.Variables.Clone());
                Run(s, "$login");
            }
        }

        internal static void Extension(SmartFox client, string cmd, SFSObject parameters, string roomName)
        {
            lock (sync)
            {
                Record(cmd, parameters);
                Session s = SessionOf(client);
                if (s == null) return;
                if (s.Me == null)
                {
                    Console.Error.WriteLine("[server] " + cmd + " ignored: not logged in");
                    return;
                }
                Run(s, cmd);
            }
        }

        internal static void JoinRoom(SmartFox client, string roomName)
        {
            lock (sync)
            {
                Record("$join", RoomParams(roomName));
                Session s = SessionOf(client);
                if (s == null || s.Me == null) return;
                ServerRoom room = RoomNamed(roomName);
                if (!s.Rooms.Add(room.Name))
                {
                    client.OnServerRoomJoinError("User " + s.Me.Name + " is already joined in Room " + room.Name);
                    return;
                }
                var others = room.Users.Select(u => (u.Id, u.Name, u.Variables.Clone())).ToList();
                client.OnServerRoomJoin(room.Id, room.Name, others);
                Run(s, "$join");
            }
        }

        internal static void LeaveRoom(SmartFox client, string roomName)
        {
            lock (sync)
            {
                Record("$leave", RoomParams(roomName));
                Session s = SessionOf(client);
                if (s == null || s.Me == null || !s.Rooms.Remove(roomName)) return;
                ServerRoom room = RoomNamed(roomName);
                client.OnServerUserExit(room.Id, room.Name, s.Me.Id, s.Me.Name);
                Run(s, "$leave");
            }
        }

        // ---- the script ----

        // Sends the script's messages for key; a missing entry answers nothing.
        static void Run(Session s, string key)
        {
            if (!script.TryGetProperty("on", out JsonElement on) || on.ValueKind != JsonValueKind.Object ||
                !on.TryGetProperty(key, out JsonElement entry))
            {
                if (unanswered.Add(key)) Console.Error.WriteLine("[server] no script entry for " + key);
                return;
            }
            if (entry.ValueKind != JsonValueKind.Array || entry.GetArrayLength() == 0) return;
            JsonElement list = entry;
            if (entry[0].ValueKind == JsonValueKind.Array)
            {
                calls.TryGetValue(key, out int n);
                calls[key] = n + 1;
                list = entry[Math.Min(n, entry.GetArrayLength() - 1)];
            }
            foreach (var msg in list.EnumerateArray())
            {
                if (!sessions.Contains(s)) return; // a "lost" message ended the session
                try
                {
                    Apply(s, msg);
                }
                catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is KeyNotFoundException)
                {
                    Console.Error.WriteLine("[server] script entry " + key + ": " + e.Message);
                }
            }
        }

        static void Apply(Session s, JsonElement msg)
        {
            if (msg.ValueKind != JsonValueKind.Object) throw new FormatException("a message must be a JSON object: " + msg.GetRawText());
            SmartFox client = s.Client;
            if (msg.TryGetProperty("cmd", out JsonElement cmd))
            {
                SFSObject parameters = msg.TryGetProperty("params", out JsonElement p) ? SFSObject.FromJson(p) : new SFSObject();
                client.OnServerExtension(cmd.GetString(), parameters);
            }
            else if (msg.TryGetProperty("uservars", out JsonElement vars))
            {
                if (s.Me == null) throw new InvalidOperationException("uservars before login");
                client.OnServerUserVariables(SFSObject.FromJson(vars));
            }
            else if (msg.TryGetProperty("enter", out JsonElement enter))
            {
                ServerRoom room = RoomNamed(enter.GetProperty("room").GetString());
                ServerUser user = UserFrom(enter.GetProperty("user"));
                room.Users.RemoveAll(u => u.Name == user.Name);
                room.Users.Add(user);
                if (s.Rooms.Contains(room.Name)) client.OnServerUserEnter(room.Id, room.Name, user.Id, user.Name, user.Variables.Clone());
            }
            else if (msg.TryGetProperty("exit", out JsonElement exit))
            {
                ServerRoom room = RoomNamed(exit.GetProperty("room").GetString());
                string name = exit.GetProperty("user").GetString();
                ServerUser user = s.Me != null && s.Me.Name == name ? s.Me : room.Users.FirstOrDefault(u => u.Name == name);
                if (user == null) throw new InvalidOperationException("exit: no user " + name + " in room " + room.Name);
                room.Users.Remove(user);
                bool wasIn = user == s.Me ? s.Rooms.Remove(room.Name) : s.Rooms.Contains(room.Name);
                if (wasIn) client.OnServerUserExit(room.Id, room.Name, user.Id, user.Name);
            }
            else if (msg.TryGetProperty("admin", out JsonElement admin))
            {
                client.OnServerAdmin(admin.GetString());
            }
            else if (msg.TryGetProperty("lost", out JsonElement lost))
            {
                sessions.Remove(s);
                client.OnServerDrop(lost.ValueKind == JsonValueKind.String ? lost.GetString() : "unknown");
            }
            else throw new FormatException("unknown message: " + msg.GetRawText());
        }

        // ---- helpers ----

        static JsonElement Parse(string json)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (var doc = JsonDocument.Parse(json, options)) return doc.RootElement.Clone();
        }

        static Session SessionOf(SmartFox client) => sessions.FirstOrDefault(s => s.Client == client);

        static void Record(string cmd, SFSObject parameters)
        {
            Requests.Add((cmd, parameters != null ? parameters.Clone() : new SFSObject()));
        }

        static SFSObject RoomParams(string roomName)
        {
            var p = new SFSObject();
            p.PutUtfString("room", roomName);
            return p;
        }

        static ServerRoom RoomNamed(string name)
        {
            if (!rooms.TryGetValue(name, out ServerRoom room)) rooms[name] = room = new ServerRoom { Id = nextRoomId++, Name = name };
            return room;
        }

        static ServerUser UserFrom(JsonElement u)
        {
            var user = new ServerUser { Name = u.GetProperty("name").GetString(), Variables = new SFSObject() };
            user.Id = u.TryGetProperty("id", out JsonElement id) ? id.GetInt32() : nextUserId++;
            if (u.TryGetProperty("variables", out JsonElement vars)) user.Variables = SFSObject.FromJson(vars);
            return user;
        }

        static bool SameHost(string a, string b)
        {
            string[] loopback = { "127.0.0.1", "localhost", "::1" };
            if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase)) return a != null;
            return a != null && b != null &&
                   loopback.Contains(a.ToLowerInvariant()) && loopback.Contains(b.ToLowerInvariant());
        }
    }
}
