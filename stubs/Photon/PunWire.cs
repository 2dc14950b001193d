// Stand-in for Photon's wire format between the PUN client and the server stand-in
// (stubs/Servers/PhotonServer.cs): one JSON object per line; every value is tagged with its type,
// [tag, value], so it arrives as the same type: "b" bool, "y" byte, "h" short, "i" int, "l" long,
// "f" float, "d" double, "s" string, "v2"/"v3"/"q" Vector2/Vector3/Quaternion, "A" typed array
// [A, elementTag, [...]], "a" object[], "H" Hashtable [[key, value]...]; null is JSON null.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.Pun
{
    internal static class PunWire
    {
        static readonly Dictionary<Type, string> scalarTags = new Dictionary<Type, string>
        {
            { typeof(bool), "b" }, { typeof(byte), "y" }, { typeof(short), "h" }, { typeof(int), "i" },
            { typeof(long), "l" }, { typeof(float), "f" }, { typeof(double), "d" }, { typeof(string), "s" },
        };

        public static JsonNode Write(object value)
        {
            switch (value)
            {
                case null: return null;
                case Vector2 v: return new JsonArray("v2", v.x, v.y);
                case Vector3 v: return new JsonArray("v3", v.x, v.y, v.z);
                case Quaternion q: return new JsonArray("q", q.x, q.y, q.z, q.w);
                case object[] items:
                    JsonArray list = new JsonArray();
                    foreach (object item in items)
                        list.Add(Write(item));
                    return new JsonArray("a", list);
                case Hashtable table:
                    JsonArray pairs = new JsonArray();
                    foreach (var kv in table)
                        pairs.Add(new JsonArray(Write(kv.Key), Write(kv.Value)));
                    return new JsonArray("H", pairs);
                case Array array when scalarTags.ContainsKey(array.GetType().GetElementType()):
                    JsonArray elements = new JsonArray();
                    foreach (object item in array)
                        elements.Add(ScalarNode(item));
                    return new JsonArray("A", scalarTags[array.GetType().GetElementType()], elements);
            }
            string tag;
            // In this stub a Player value also ends at this throw, while PUN registers Player as a
            // custom type and sends it as its actor number.
            if (!scalarTags.TryGetValue(value.GetType(), out tag))
                throw new ArgumentException("Photon cannot serialize a value of type " + value.GetType());
            return new JsonArray(tag, ScalarNode(value));
        }

        static JsonNode ScalarNode(object v)
        {
            switch (v)
            {
                case bool b: return JsonValue.Create(b);
                case byte y: return JsonValue.Create(y);
                case short h: return JsonValue.Create(h);
                case int i: return JsonValue.Create(i);
                case long l: return JsonValue.Create(l);
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                default: return JsonValue.Create((string)v);
            }
        }

        public static object Read(JsonNode node)
        {
            JsonArray a = node as JsonArray;
            if (a == null)
                return null;
            string tag = (string)a[0];
            switch (tag)
            {
                case "v2": return new Vector2((float)a[1], (float)a[2]);
                case "v3": return new Vector3((float)a[1], (float)a[2], (float)a[3]);
                case "q": return new Quaternion((float)a[1], (float)a[2], (float)a[3], (float)a[4]);
                case "a":
                    JsonArray list = (JsonArray)a[1];
                    object[] items = new object[list.Count];
                    for (int i = 0; i < items.Length; i++)
                        items[i] = Read(list[i]);
                    return items;
                case "H":
                    Hashtable table = new Hashtable();
                    foreach (JsonNode pair in (JsonArray)a[1])
                        table[Read(pair[0])] = Read(pair[1]);
                    return table;
                case "A":
                    string elementTag = (string)a[1];
                    JsonArray elements = (JsonArray)a[2];
                    Array array = Array.CreateInstance(TypeOf(elementTag), elements.Count);
                    for (int i = 0; i < elements.Count; i++)
                        array.SetValue(Scalar(elementTag, elements[i]), i);
                    return array;
                default: return Scalar(tag, a[1]);
            }
        }

        static Type TypeOf(string tag)
        {
            foreach (var kv in scalarTags)
                if (kv.Value == tag)
                    return kv.Key;
            throw new ArgumentException("unknown Photon type tag " + tag);
        }

        static object Scalar(string tag, JsonNode v)
        {
            switch (tag)
            {
                case "b": return (bool)v;
                case "y": return (byte)v;
                case "h": return (short)v;
                case "i": return (int)v;
                case "l": return (long)v;
                case "f": return (float)v;
                case "d": return (double)v;
                case "s": return (string)v;
            }
            throw new ArgumentException("unknown Photon type tag " + tag);
        }

        // Custom properties travel as a JSON object keyed by the (string) property names.
        public static JsonObject WriteProps(Hashtable props)
        {
            JsonObject o = new JsonObject();
            if (props != null)
                foreach (var kv in props)
                    if (kv.Key is string key)
                        o[key] = Write(kv.Value);
            return o;
        }

        public static Hashtable ReadProps(JsonNode node)
        {
            Hashtable props = new Hashtable();
            if (node is JsonObject o)
                foreach (var kv in o)
                    props[kv.Key] = Read(kv.Value);
            return props;
        }
    }
}
