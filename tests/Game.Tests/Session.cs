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
