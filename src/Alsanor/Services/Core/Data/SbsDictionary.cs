/*
 * Wraps a LitJson JsonData node as a dictionary-like object for reading and writing JSON. Typed
 * getters take an optional key: null reads the wrapped node itself, otherwise the child under that
 * key. Nested objects and arrays come back wrapped in new SbsDictionary instances. The indexer
 * picks a getter from the node's JSON type. Add stores primitives directly and round-trips other
 * objects through JSON text, and ToJson serializes the whole tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Alsanor.Services.Core.Data
{
    public class SbsDictionary
    {
        private readonly JsonData _jsonData;

        public SbsDictionary()
        {
            _jsonData = new JsonData();
            // A bare JsonData has no type yet. Forcing Object lets keys be listed and checked
            // before anything is added.
            _jsonData.SetJsonType(JsonType.Object);
        }

        public SbsDictionary(string json)
        {
            _jsonData = JsonMapper.ToObject(json);
        }

        /// <summary>
        /// Serializing and reparsing gives a copy whose later changes do not affect the original.
        /// </summary>
        public SbsDictionary(SbsDictionary other) : this(other.ToJson())
        {

        }

        //Private construction, used for multilevel data
        private SbsDictionary(JsonData jsonData)
        {
            _jsonData = jsonData;
        }

        //Allow iterate over DataJson
        private System.Collections.Specialized.IOrderedDictionary _jsonDataDict {
            get {
                return _jsonData;
            }
        }

        public List<SbsDictionary> GetCollection(string key = null)
        {
            var data = GetNode(key);
            var collection = new List<SbsDictionary>();

            // Reads by position, so the key must point to an array, or the wrapped node must be
            // one. Each element becomes its own SbsDictionary.
            for (int position = 0; position < data.Count; position++)
            {
                var element = data[position];
                collection.Add(new SbsDictionary(element));
            }
            return collection;
        }

        public SbsDictionary GetDictionary(string key = null)
        {
            var data = GetNode(key);
            return new SbsDictionary(data);
        }

        public string GetString(string key = null)
        {
            var data = GetNode(key);
            // The conversion uses LitJson's explicit JsonData casts, as do the other typed
            // getters.
            return (string)data;
        }

        public bool GetBoolean(string key = null)
        {
            var data = GetNode(key);
            return (bool)data;
        }

        public int GetInt(string key = null)
        {
            var data = GetNode(key);
            return (int)data;
        }

        public long GetLong(string key = null)
        {
            var data = GetNode(key);
            return (long)data;
        }

        public double GetDouble(string key = null)
        {
            var data = GetNode(key);
            return (double)data;
        }

        public float GetFloat(string key = null)
        {
            // Read as a double and then narrowed, so precision beyond float is lost.
            return (float)GetDouble(key);
        }

        public void Add(string key, object value)
        {
            // These types map directly onto JsonData constructors. Anything else, such as a list
            // or another object, is serialized to JSON and parsed back into a node.
            if (value is Int32 || value is string || value is bool || value is long || value is double) 
            {
                _jsonData[key] = new JsonData(value);
            } else {
                var json = JsonMapper.ToJson(value);
                _jsonData[key] = JsonMapper.ToObject(json);
            }
        }

        public void Remove(string key) {
            ((System.Collections.IDictionary)_jsonData).Remove(key);
        }

        public object this[string index]
        {
            get
            {
                // The child is read first to learn its type, then read again by the matching
                // getter.
                JsonData data = _jsonData[index];
                
                // For {"n":5}, this["n"] returns an int 5, while a nested object returns an
                // SbsDictionary.
                switch (data.GetJsonType())
                {
                    case JsonType.None:
                        return null;
                    case JsonType.Object:
                        return GetDictionary(index);
                    case JsonType.Array:
                        return GetCollection(index);
                    case JsonType.String:
                        return GetString(index);
                    case JsonType.Int:
                        return GetInt(index);
                    case JsonType.Long:
                        return GetLong(index);
                    case JsonType.Double:
                        return GetDouble(index);
                    case JsonType.Boolean:
                        return GetBoolean(index);
                    default:
                        return null;
                }
            }
            set
            {
                // Setting a value delegates to Add, so the key's entry is written through the
                // JsonData indexer.
                Add(index, value);
            }
        }

        public List<string> GetKeys() {
            return GetDataKeys() as List<string>;
        }

        /*
         * Method to access Keys of data Json independent of version Protocol
         * @return dataJson keys
         */
        public System.Collections.ICollection GetDataKeys()
        {
            return _jsonDataDict.Keys;
        }

        public bool HasKey(string key) {
            return _jsonDataDict.Contains(key);
        }

        public string ToJson()
        {
            return _jsonData.ToJson();
        }

        private JsonData GetNode(string key)
        {
            // A null key means the wrapped node itself, which lets GetCollection() read a
            // top-level array.
            return key == null ? _jsonData : _jsonData[key];
        }
    }
}
