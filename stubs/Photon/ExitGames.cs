// Stand-in for ExitGames.Client.Photon (Hashtable) and the namespaces ExitGames.Client.Photon.LoadBalancing and Photon.Realtime.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set { base[key] = value; }
        }

        public object Clone() { Hashtable copy = new Hashtable(); foreach (KeyValuePair<object, object> kv in this) copy[kv.Key] = kv.Value; return copy; }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<object, object> kv in this) parts.Add(kv.Key + "=" + kv.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }
}

namespace ExitGames.Client.Photon.LoadBalancing
{
    public static class LoadBalancingNamespace { }
}

namespace Photon.Realtime
{
    public static class RealtimeNamespace { }
}
