using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Sfs2X.Entities.Data;
using Stubs.Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // one run of the program from the start, on fresh PlayerPrefs, driven through the console
    public class Session
    {
        public readonly string Prefs;

        // the statics of the game and its stand-ins as a new process has them
        static List<(FieldInfo Field, object Value)> statics;

        static void FreshStatics()
        {
            if (statics == null)
            {
                Type[] types = typeof(GlobalScript).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
                foreach (Type t in types) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                statics = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral).Select(f => (f, Copy(f.GetValue(null)))).ToList();
            }
            foreach (var (field, value) in statics)
            {
                if (field.IsInitOnly && value is IList list) { var now = (IList)field.GetValue(null); now.Clear(); foreach (object o in list) now.Add(o); }
                else if (field.IsInitOnly && value is IDictionary dict) { var now = (IDictionary)field.GetValue(null); now.Clear(); foreach (DictionaryEntry e in dict) now.Add(e.Key, e.Value); }
                else if (!field.IsInitOnly) field.SetValue(null, Copy(value));
            }
        }

        static object Copy(object value)
        {
            if (value is Array array) return array.Clone();
            if (value is IList || value is IDictionary || value?.GetType().Name.StartsWith("HashSet") == true)
                return Activator.CreateInstance(value.GetType(), value);
            return value;
        }

        public Session(string serverScript = null, string prefs = null)
        {
            FreshStatics();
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
        // silent login (the sample server script's profile, unless another is given), with these
        // saved prefs besides (",\"key\":value...")
        public static Session ReturningPlayer(string serverScript = null, string morePrefs = "")
        {
            string prefs = Directory.CreateTempSubdirectory("prefs").FullName;
            File.WriteAllText(Path.Combine(prefs, "playerprefs.json"),
                "{\"isSilentLogin\":1,\"userDBID\":\"7\",\"playerName\":\"Sam Player\",\"playerScore\":\"1200\",\"playerPoints\":\"250\",\"playerTitle\":\"Scholar\",\"lastSelectedLanguage\":\"english\",\"socialNetwork\":\"facebook\"" + morePrefs + "}");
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

        // the start's server script with these answers in place of its own ("CMD": [messages, ...]
        // on every call, or [[...], [...]] the nth list on the nth call)
        public static string Script(string on = "")
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            JsonNode root = JsonNode.Parse(File.ReadAllText(SampleScript), null, options);
            foreach (var entry in JsonNode.Parse("{" + on + "}", null, options).AsObject().ToList())
                root["on"][entry.Key] = entry.Value.DeepClone();
            return root.ToJsonString();
        }

        // a returning player in the lobby, on the start's script with these answers and these saved
        // prefs besides (the new-features tour and the match tutorial already seen)
        public static Session Lobby(string on = "", string prefs = "")
        {
            var game = ReturningPlayer(Script(on), ",\"shownfirsttime\":1,\"MultiGameTutorial\":1" + prefs);
            game.Do("wait 4");
            return game;
        }

        // the requests of that command the server received, in order
        public static List<SFSObject> Sent(string cmd)
        {
            return GameServer.Requests.Where(r => r.Cmd == cmd).Select(r => r.Params).ToList();
        }

        // the lines of a screen that hold the text
        public static int Count(string screen, string text) { return screen.Split('\n').Count(l => l.Contains(text)); }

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
