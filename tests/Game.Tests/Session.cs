using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // one run of the program from the start, on fresh PlayerPrefs, driven through the console
    public class Session
    {
        public readonly string Prefs;

        public Session(string serverScript = null, string prefs = null)
        {
            Prefs = prefs ?? Directory.CreateTempSubdirectory("prefs").FullName;
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", Prefs);
            string script = null;
            if (serverScript != null)
            {
                script = Path.Combine(Prefs, "server.json");
                File.WriteAllText(script, serverScript);
            }
            GamePlayer.Boot(script);
            Engine.Run(0.1f);
        }

        // a returning player: the profile a previous sign-in saved, so the start goes through the
        // silent login (the sample server script's profile, unless another is given)
        public static Session ReturningPlayer(string serverScript = null)
        {
            string prefs = Directory.CreateTempSubdirectory("prefs").FullName;
            File.WriteAllText(Path.Combine(prefs, "playerprefs.json"),
                "{\"isSilentLogin\":1,\"userDBID\":\"7\",\"playerName\":\"Sam Player\",\"playerScore\":\"1200\",\"playerPoints\":\"250\",\"playerTitle\":\"Scholar\",\"lastSelectedLanguage\":\"english\",\"socialNetwork\":\"facebook\"}");
            return new Session(serverScript ?? File.ReadAllText(SampleScript), prefs);
        }

        public static string SampleScript
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "stubs", "server", "sample.json");
            }
        }

        public string Do(params string[] lines)
        {
            var output = new StringWriter();
            foreach (string line in lines) GamePlayer.Execute(line, output);
            return output.ToString();
        }

        public string Screen() { return Do("screen"); }

        public void NoExceptions()
        {
            Assert.True(Engine.ExceptionCount == 0, string.Join("\n", Engine.Exceptions));
        }
    }
}
