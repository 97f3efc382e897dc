// Stand-in for the Firebase SDK (app check and Remote Config): dependencies are always available and the config holds only its defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public static class FirebaseApp
    {
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        private readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public double DoubleValue => value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (defaults)
            {
                defaults.Clear();
                foreach (var pair in values)
                {
                    defaults[pair.Key] = pair.Value;
                }
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (defaults)
            {
                return new ConfigValue(defaults.TryGetValue(key, out var value) ? value : null);
            }
        }

        // Nothing is served remotely: a fetch completes with nothing new, so there is nothing to activate.
        public static Task FetchAsync(TimeSpan cacheExpiration) => Task.CompletedTask;

        public static bool ActivateFetched() => false;
    }
}
