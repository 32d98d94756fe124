// Stand-in for Firebase Analytics: LogEvent prints the event and its parameters.
using System;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string name;
        internal object value;
        public Parameter(string parameterName, string parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { name = parameterName; value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { name = parameterName; value = parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            // Nothing is stored or sent, unlike Firebase Analytics, which queues events and
            // uploads them to Firebase.
            Console.WriteLine("FIREBASE EVENT: " + name + string.Concat(parameters.Select(p => " " + p.name + "=" + p.value)));
        }
    }
}
