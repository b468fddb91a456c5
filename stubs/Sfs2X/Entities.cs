// Stand-in for the SmartFoxServer 2X client API (Sfs2X): users, rooms and user variables as the
// client sees them.
using System;
using System.Collections.Generic;
using System.Globalization;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface User
    {
        int Id { get; }
        string Name { get; }
        bool IsItMe { get; }
        UserVariable GetVariable(string name);
        bool ContainsVariable(string name);
        bool IsJoinedInRoom(Room room);
    }

    public interface Room
    {
        string Name { get; }
        List<User> UserList { get; }
    }

    public class SFSUser : User
    {
        readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();

        public int Id { get; }
        public string Name { get; }
        public bool IsItMe { get; }

        public SFSUser(int id, string name, bool isItMe = false)
        {
            Id = id;
            Name = name;
            IsItMe = isItMe;
        }

        // A missing variable gives null, as in the real API.
        public UserVariable GetVariable(string name) =>
            name != null && variables.TryGetValue(name, out UserVariable v) ? v : null;
        public bool ContainsVariable(string name) => name != null && variables.ContainsKey(name);
        public bool IsJoinedInRoom(Room room) => room is SFSRoom r && r.ContainsUser(this);

        // Sets the variables held in obj (a null value removes the variable); returns their names.
        internal List<string> SetVariables(SFSObject obj)
        {
            var changed = new List<string>();
            if (obj == null) return changed;
            foreach (string key in obj.GetKeys())
            {
                if (obj.IsNull(key)) variables.Remove(key);
                else variables[key] = new SFSUserVariable(key, obj.Raw(key));
                changed.Add(key);
            }
            return changed;
        }

        public override string ToString() => "[User: " + Name + ", Id: " + Id + ", isItMe: " + IsItMe + "]";
    }

    public class SFSRoom : Room
    {
        readonly List<User> users = new List<User>();

        public int Id { get; }
        public string Name { get; }

        public SFSRoom(int id, string name)
        {
            Id = id;
            Name = name;
        }

        // A fresh list each time, as in the real API: changing it does not change the room.
        public List<User> UserList => new List<User>(users);
        internal bool ContainsUser(User user) => users.Contains(user);

        internal void AddUser(User user) { if (!users.Contains(user)) users.Add(user); }
        internal void RemoveUser(User user) => users.Remove(user);
        internal void ClearUsers() => users.Clear();

        public override string ToString() => "[Room: " + Name + ", Id: " + Id + "]";
    }
}

namespace Sfs2X.Entities.Variables
{
    public interface Variable
    {
        int GetIntValue();
        string GetStringValue();
    }

    public interface UserVariable : Variable
    {
    }

    // A getter of the wrong kind throws InvalidCastException, as the real (T)value cast does
    // (the game relies on it: it reads "scr" as an int and falls back to parsing the string).
    public class SFSUserVariable : UserVariable
    {
        readonly SfsValue data;

        public string Name { get; }

        internal SFSUserVariable(string name, SfsValue value)
        {
            Name = name;
            data = value;
        }

        string Where => "user variable \"" + Name + "\"";

        public int GetIntValue() => SfsValue.Number(data, Where, SfsValue.ToInt, "int");
        public string GetStringValue() => SfsValue.Of<string>(data, Where, SfsType.UtfString, "utf_string");

        public override string ToString() =>
            "[UVar: " + Name + ", type: " + SfsValue.Label(data.Type) + ", value: " +
            Convert.ToString(data.Value, CultureInfo.InvariantCulture) + "]";
    }
}
