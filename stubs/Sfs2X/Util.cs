// Stand-in for the SmartFoxServer 2X client API (Sfs2X): ConfigData (connection settings) and
// LogLevel (log listener levels).
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 9933;
        public int HttpPort { get; set; } = 8080;
        public int HttpsPort { get; set; } = 8443;
        public bool UseBlueBox { get; set; } = true;
        public string Zone { get; set; }
    }
}

namespace Sfs2X.Logging
{
    public enum LogLevel
    {
        INFO = 200,
        WARN = 300,
        ERROR = 400,
    }
}
