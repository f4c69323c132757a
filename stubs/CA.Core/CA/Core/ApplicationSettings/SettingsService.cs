// Stand-in for the maker's CA.Core library: SettingsService, written from its callers: one registered instance per settings interface.
using System;
using System.Collections.Concurrent;

namespace CA.Core.ApplicationSettings
{
    public static class SettingsService
    {
        private static readonly ConcurrentDictionary<Type, object> Settings = new ConcurrentDictionary<Type, object>();

        /// <summary>Starts over with no settings registered.</summary>
        public static void Init() => Settings.Clear();

        public static void Register<T>(T settings) => Settings[typeof(T)] = settings;

        public static T Get<T>()
        {
            if (Settings.TryGetValue(typeof(T), out var settings))
            {
                return (T)settings;
            }

            throw new InvalidOperationException($"No {typeof(T).Name} settings are registered.");
        }
    }
}
