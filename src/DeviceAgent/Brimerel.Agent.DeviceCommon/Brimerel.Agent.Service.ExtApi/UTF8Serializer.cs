/*
 * Converts objects to and from UTF-8 encoded JSON using Newtonsoft JSON. Serialize returns null
 * for null input. Deserialize returns the type's default for null input or for text that fails to
 * parse.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace Brimerel.Agent.Service.ExtApi
{
    public static class UTF8Serializer
    {
        public static byte[] SerializeFromString(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        public static string SerializeToString(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            JToken jt;
            // Value types go through JToken, so 5 serializes to 5; reference types go through
            // JObject, so they must serialize to a JSON object.
            if (obj is ValueType)
            {
                jt = JToken.FromObject(obj);
            }
            else
            {
                jt = JObject.FromObject(obj);
            }

            return jt.ToString();
        }

        public static byte[] Serialize(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return SerializeFromString(SerializeToString(obj));
        }

        public static string DeserializeToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data, 0, data.Length);
        }

        public static T DeserializeFromString<T>(string str)
        {
            try
            {
                JToken jt;
                // Mirrors SerializeToString: value types parse as any token, while a reference
                // type T must parse as a JSON object. A JSON array or null for a class T lands in
                // the catch and returns default.
                if (typeof(T).IsValueType)
                {
                    jt = JToken.Parse(str);
                }
                else
                {
                    jt = JObject.Parse(str);
                }

                return jt.ToObject<T>();
            }
            catch
            {
                return default(T);
            }
        }

        public static T Deserialize<T>(byte[] data)
        {
            if (data == null)
            {
                return default(T);
            }

            try
            {
                return DeserializeFromString<T>(DeserializeToString(data));
            }
            catch
            {
                return default(T);
            }
        }
    }
}
