// Stand-in for the Infinario analytics SDK (not the real SDK): events are logged and remembered, never sent.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Infinario
{
    public class Infinario
    {
        /// <summary>The event types tracked, in order.</summary>
        public static readonly List<string> tracked = new List<string>();

        public void Track(string eventType, object properties = null)
        {
            string text = "Infinario event: " + eventType;
            if (properties is IDictionary dict)
            {
                var pairs = new List<string>();
                foreach (DictionaryEntry e in dict)
                    pairs.Add(e.Key + "=" + e.Value);
                text += " " + string.Join(", ", pairs);
            }
            else if (properties != null)
                text += " " + properties;
            lock (tracked)
                tracked.Add(eventType);
            Debug.Log(text);
        }
    }
}
