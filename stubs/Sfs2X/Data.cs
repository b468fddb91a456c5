// Stand-in for the SmartFoxServer 2X client API (Sfs2X): SFSObject / SFSArray, the typed key/value
// and index containers that carry every request and response.
//
// The real API also has the interfaces ISFSObject / ISFSArray, with SFSObject / SFSArray their only
// implementations. src never names ISFSArray, and it hands ISFSObject-typed values to SFSObject
// fields and parameters without a cast (ChallengeScene.cs: GlobalScript.gameSceneSFSobject = param,
// GlobalScript.showOnlinePopup(viewPanel, param), ...), so ISFSObject is an alias of SFSObject here.
global using ISFSObject = Sfs2X.Entities.Data.SFSObject;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Sfs2X.Entities.Data
{
    // The type tag kept with each value, as the real containers keep one (it decides GetDump's labels
    // and which getters accept the value).
    internal enum SfsType { Null, Bool, Int, Long, Double, UtfString, SFSObject, SFSArray }

    internal struct SfsValue
    {
        public SfsType Type;
        public object Value;
        public SfsValue(SfsType type, object value) { Type = type; Value = value; }

        static bool IsNumber(SfsType t) => t >= SfsType.Int && t <= SfsType.Double;

        // A getter of the wrong kind fails as a cast would; numeric getters convert any stored number
        // (values read from JSON scripts are all Int, Long or Double).
        static InvalidCastException Mismatch(string where, SfsType t, string wanted) =>
            new InvalidCastException(where + " holds " + Label(t) + ", not " + wanted);

        public static T Number<T>(SfsValue? d, string where, Func<object, T> convert, string wanted)
        {
            if (d == null || d.Value.Value == null) return default(T);
            if (!IsNumber(d.Value.Type)) throw Mismatch(where, d.Value.Type, wanted);
            return convert(d.Value.Value);
        }

        public static T Of<T>(SfsValue? d, string where, SfsType type, string wanted) where T : class
        {
            if (d == null || d.Value.Value == null) return null;
            if (d.Value.Type != type) throw Mismatch(where, d.Value.Type, wanted);
            return (T)d.Value.Value;
        }

        public static bool Bool(SfsValue? d, string where)
        {
            if (d == null || d.Value.Value == null) return false;
            if (d.Value.Type != SfsType.Bool) throw Mismatch(where, d.Value.Type, "bool");
            return (bool)d.Value.Value;
        }

        public static int ToInt(object v) => Convert.ToInt32(v, CultureInfo.InvariantCulture);
        public static long ToLong(object v) => Convert.ToInt64(v, CultureInfo.InvariantCulture);
        public static byte ToByte(object v) => Convert.ToByte(v, CultureInfo.InvariantCulture);
        public static double ToDouble(object v) => Convert.ToDouble(v, CultureInfo.InvariantCulture);

        public static string Label(SfsType t)
        {
            switch (t)
            {
                case SfsType.UtfString: return "utf_string";
                case SfsType.SFSObject: return "sfs_object";
                case SfsType.SFSArray: return "sfs_array";
                default: return t.ToString().ToLowerInvariant();
            }
        }

        // One dump line (or block, for nested containers) per value.
        public static void Dump(StringBuilder sb, string indent, string key, SfsValue d)
        {
            sb.Append(indent).Append('(').Append(Label(d.Type)).Append(')');
            if (key != null) sb.Append(' ').Append(key).Append(':');
            if (d.Value is SFSObject o) { sb.Append('\n'); o.DumpTo(sb, indent + "\t"); return; }
            if (d.Value is SFSArray a) { sb.Append('\n'); a.DumpTo(sb, indent + "\t"); return; }
            sb.Append(' ');
            if (d.Value == null) sb.Append("null");
            else if (d.Value is bool b) sb.Append(b ? "true" : "false");
            else if (d.Value is IFormattable f) sb.Append(f.ToString(null, CultureInfo.InvariantCulture));
            else sb.Append(d.Value);
            sb.Append('\n');
        }

        // JSON value -> typed value: objects SFSObject, arrays SFSArray, strings UtfString,
        // true/false Bool, integers Int (Long beyond int), other numbers Double, null Null.
        public static SfsValue FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return new SfsValue(SfsType.SFSObject, SFSObject.FromJson(e));
                case JsonValueKind.Array: return new SfsValue(SfsType.SFSArray, SFSArray.FromJson(e));
                case JsonValueKind.String: return new SfsValue(SfsType.UtfString, e.GetString());
                case JsonValueKind.True: return new SfsValue(SfsType.Bool, true);
                case JsonValueKind.False: return new SfsValue(SfsType.Bool, false);
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i)) return new SfsValue(SfsType.Int, i);
                    if (e.TryGetInt64(out long l)) return new SfsValue(SfsType.Long, l);
                    return new SfsValue(SfsType.Double, e.GetDouble());
                default: return new SfsValue(SfsType.Null, null);
            }
        }

        public SfsValue Clone()
        {
            if (Value is SFSObject o) return new SfsValue(Type, o.Clone());
            if (Value is SFSArray a) return new SfsValue(Type, a.Clone());
            return this;
        }
    }

    public class SFSObject
    {
        readonly Dictionary<string, SfsValue> items = new Dictionary<string, SfsValue>();

        SfsValue? Find(string key) => key != null && items.TryGetValue(key, out SfsValue d) ? d : (SfsValue?)null;
        void Put(string key, SfsType type, object val)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            items[key] = new SfsValue(type, val);
        }
        string Where(string key) => "SFSObject key \"" + key + "\"";

        public bool ContainsKey(string key) => key != null && items.ContainsKey(key);
        public bool IsNull(string key) { var d = Find(key); return d == null || d.Value.Value == null; }
        public int Size() => items.Count;
        public string[] GetKeys() { var k = new string[items.Count]; items.Keys.CopyTo(k, 0); return k; }

        public int GetInt(string key) => SfsValue.Number(Find(key), Where(key), SfsValue.ToInt, "int");
        public long GetLong(string key) => SfsValue.Number(Find(key), Where(key), SfsValue.ToLong, "long");
        public byte GetByte(string key) => SfsValue.Number(Find(key), Where(key), SfsValue.ToByte, "byte");
        public double GetDouble(string key) => SfsValue.Number(Find(key), Where(key), SfsValue.ToDouble, "double");
        public bool GetBool(string key) => SfsValue.Bool(Find(key), Where(key));
        public string GetUtfString(string key) => SfsValue.Of<string>(Find(key), Where(key), SfsType.UtfString, "utf_string");
        public SFSObject GetSFSObject(string key) => SfsValue.Of<SFSObject>(Find(key), Where(key), SfsType.SFSObject, "sfs_object");
        public SFSArray GetSFSArray(string key) => SfsValue.Of<SFSArray>(Find(key), Where(key), SfsType.SFSArray, "sfs_array");

        /// <summary>
        /// Only these four Put methods exist here, unlike the real SFSObject, which also has
        /// PutLong, PutSFSObject, PutSFSArray and more, so in this stub a long, a nested object or
        /// an array inside an object can only come in through FromJson.
        /// </summary>
        public void PutInt(string key, int val) => Put(key, SfsType.Int, val);
        public void PutDouble(string key, double val) => Put(key, SfsType.Double, val);
        public void PutBool(string key, bool val) => Put(key, SfsType.Bool, val);
        public void PutUtfString(string key, string val) => Put(key, SfsType.UtfString, val);

        public string GetDump()
        {
            var sb = new StringBuilder();
            DumpTo(sb, "");
            return sb.ToString();
        }

        internal void DumpTo(StringBuilder sb, string indent)
        {
            foreach (var kv in items) SfsValue.Dump(sb, indent, kv.Key, kv.Value);
        }

        // The raw value and its tag (the client stand-in reads user variables this way).
        internal SfsValue Raw(string key) => items[key];

        internal SFSObject Clone()
        {
            var copy = new SFSObject();
            foreach (var kv in items) copy.items[kv.Key] = kv.Value.Clone();
            return copy;
        }

        /// <summary>
        /// The real API builds an object from JSON text with SFSObject.NewFromJsonData; this
        /// JsonElement entry point is the stub's own, and the number tags it gives (Int, then Long,
        /// then Double) come from SfsValue.FromJson.
        /// </summary>
        public static SFSObject FromJson(JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("SFSObject.FromJson needs a JSON object, got " + json.ValueKind);
            var obj = new SFSObject();
            foreach (var p in json.EnumerateObject()) obj.items[p.Name] = SfsValue.FromJson(p.Value);
            return obj;
        }
    }

    public class SFSArray
    {
        readonly List<SfsValue> items = new List<SfsValue>();

        SfsValue? At(int index) => items[index];
        string Where(int index) => "SFSArray index " + index;

        /// <summary>
        /// This stub's SFSArray has no Add methods and reads only strings and objects, unlike the
        /// real SFSArray, which has AddInt, AddUtfString, AddSFSObject and matching getters; here
        /// an array is filled only by FromJson.
        /// </summary>
        public int Size() => items.Count;

        public string GetUtfString(int index) => SfsValue.Of<string>(At(index), Where(index), SfsType.UtfString, "utf_string");
        public SFSObject GetSFSObject(int index) => SfsValue.Of<SFSObject>(At(index), Where(index), SfsType.SFSObject, "sfs_object");

        public string GetDump()
        {
            var sb = new StringBuilder();
            DumpTo(sb, "");
            return sb.ToString();
        }

        internal void DumpTo(StringBuilder sb, string indent)
        {
            foreach (var d in items) SfsValue.Dump(sb, indent, null, d);
        }

        internal SFSArray Clone()
        {
            var copy = new SFSArray();
            foreach (var d in items) copy.items.Add(d.Clone());
            return copy;
        }

        public static SFSArray FromJson(JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Array)
                throw new ArgumentException("SFSArray.FromJson needs a JSON array, got " + json.ValueKind);
            var arr = new SFSArray();
            foreach (var e in json.EnumerateArray()) arr.items.Add(SfsValue.FromJson(e));
            return arr;
        }
    }
}
