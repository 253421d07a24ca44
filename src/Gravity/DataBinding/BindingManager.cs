using System;
using System.Collections.Generic;
using System.Linq;

namespace Gravity.DataBinding
{
    /// <summary>
    /// The binding sources by name: a view model registers itself, and a view's data context finds
    /// it here by the name it was given.
    /// </summary>
    public class BindingManager
    {
        private static BindingManager instance;
        public static BindingManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BindingManager();
                }
                return instance;
            }
        }

        private readonly Dictionary<string, object> sources = new Dictionary<string, object>();

        /// <summary>
        /// Raised with the name of a source that was added or removed.
        /// </summary>
        public event Action<string> SourceChanged;

        public void AddSource(object source, string name)
        {
            sources[name] = source;
            if (SourceChanged != null)
            {
                SourceChanged(name);
            }
        }

        public void RemoveSource(object source)
        {
            foreach (var name in sources.Where(pair => pair.Value == source).Select(pair => pair.Key).ToList())
            {
                sources.Remove(name);
                if (SourceChanged != null)
                {
                    SourceChanged(name);
                }
            }
        }

        /// <summary>
        /// The source registered under the name, or null.
        /// </summary>
        public object GetSource(string name)
        {
            object source;
            sources.TryGetValue(name, out source);
            return source;
        }
    }
}
