/*
 * Thin static wrappers over LitJson's JsonMapper. Serialize returns null for a null object instead
 * of calling the mapper, and overloads without a usingTypeInfo flag pass false. The untyped
 * Deserialize returns LitJson's result as an IDictionary.
 */
using System.Collections;

namespace Alsanor.Services.Core.Data
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return LitJson.JsonMapper.ToJson(obj, false);
        }

        public static string Serialize(object obj, bool usingTypeInfo)
        {
            return obj == null ? null : LitJson.JsonMapper.ToJson(obj, usingTypeInfo);
        }

        public static T Deserialize<T>(string json, bool usingTypeInfo)
        {
            return LitJson.JsonMapper.ToObject<T>(json, usingTypeInfo);
        }

        public static IDictionary Deserialize(string json)
        {
            return LitJson.JsonMapper.ToObject(json);
        }

        public static T Deserialize<T>(string json)
        {
            return LitJson.JsonMapper.ToObject<T>(json, false);
        }
    }
}
