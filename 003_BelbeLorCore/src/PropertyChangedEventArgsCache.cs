using System.Collections.Generic;
using System.ComponentModel;

namespace BelbeLor.Core
{
    /// <summary>
    /// Process-wide singleton holding one PropertyChangedEventArgs per property name, so repeated
    /// notifications reuse it instead of allocating.
    /// </summary>
    public sealed class PropertyChangedEventArgsCache
    {
        public static PropertyChangedEventArgsCache Instance { get; } = new PropertyChangedEventArgsCache();

        private PropertyChangedEventArgsCache()
        {
        }

        private readonly Dictionary<string, PropertyChangedEventArgs> cache = new Dictionary<string, PropertyChangedEventArgs>();

        /// <summary>
        /// Gets the instance of PropertyChangedEventArgs for a given propertyName, where the
        /// propertyName is an instance property of the sender instance.
        /// </summary>
        public PropertyChangedEventArgs Get(string propertyName)
        {
            // The lock makes Get callable from any thread. Entries are never removed, and a null
            // propertyName throws from the dictionary.
            lock (cache)
            {
                if (!cache.TryGetValue(propertyName, out var eventArg))
                {
                    eventArg = new PropertyChangedEventArgs(propertyName);
                    cache.Add(propertyName, eventArg);
                }

                return eventArg;
            }
        }
    }
}
