// Stand-in for the SmartFoxServer 2X client API (Sfs2X): the requests the game sends. They only
// carry their arguments; SmartFox.Send hands them to the in-process server stand-in.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
    public interface IRequest
    {
    }

    public class LoginRequest : IRequest
    {
        internal string UserName { get; }
        internal string ZoneName { get; }
        internal SFSObject Params { get; }

        public LoginRequest(string userName, string password, string zoneName, SFSObject parameters)
        {
            UserName = userName;
            ZoneName = zoneName;
            Params = parameters;
        }
    }

    public class ExtensionRequest : IRequest
    {
        internal string Command { get; }
        internal SFSObject Params { get; }
        internal Room Room { get; }

        public ExtensionRequest(string extCmd, SFSObject parameters, Room room = null)
        {
            Command = extCmd;
            Params = parameters;
            Room = room;
        }
    }

    public class JoinRoomRequest : IRequest
    {
        internal string RoomName { get; }

        public JoinRoomRequest(string roomName)
        {
            RoomName = roomName;
        }
    }

    // Without a room (or with null) the last joined room is left, as in the real API.
    public class LeaveRoomRequest : IRequest
    {
        internal Room Room { get; }

        public LeaveRoomRequest(Room room = null)
        {
            Room = room;
        }
    }
}
