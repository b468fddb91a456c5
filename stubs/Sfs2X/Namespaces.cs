// Stand-in for the SmartFoxServer 2X client API (Sfs2X): namespaces that src imports (WaitingScene.cs)
// but takes no member from. Declaring them empty is enough for the using lines to compile.
namespace Sfs2X.Exceptions { }
namespace Sfs2X.Protocol.Serialization { }
namespace Sfs2X.Requests.Buddylist { }
