// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's client library): a Dictionary whose
// indexer returns null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }

        public override string ToString()
        {
            List<string> items = new List<string>();
            foreach (var kv in this)
                items.Add(kv.Key + "=" + kv.Value);
            return "{" + string.Join(", ", items) + "}";
        }

        // Custom properties carry string keys only; a null value removes the key when merged.
        internal Hashtable StripToStringKeys()
        {
            Hashtable result = new Hashtable();
            foreach (var kv in this)
                if (kv.Key is string)
                    result[kv.Key] = kv.Value;
            return result;
        }

        internal void MergeProperties(Hashtable changed)
        {
            if (changed == null)
                return;
            foreach (var kv in changed)
            {
                if (kv.Value == null)
                    Remove(kv.Key);
                else
                    this[kv.Key] = kv.Value;
            }
        }
    }
}
