// Stand-in for Firebase Analytics for Unity (namespace Firebase.Analytics): LogEvent with
// Parameters, as src calls it. Nothing is sent; each event is kept in FirebaseAnalytics.Events.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>Every event logged, in order.</summary>
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Events.Add(new LoggedEvent(name, parameters ?? new Parameter[0]));
        }
    }

    public sealed class LoggedEvent
    {
        public LoggedEvent(string name, Parameter[] parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        public Parameter[] Parameters { get; }
    }
}
