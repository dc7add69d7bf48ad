/*
 * Keeps one object of type T in memory and mirrors it to a JSON file at a fixed path. The
 * constructor creates a default T. Load replaces that object from the file when the file exists,
 * and Write serializes the current object and saves it through File.SafeWriteAllText. Read, parse
 * and write exceptions are caught and sent as warnings to the error analytics log. If a load
 * leaves the object null, it falls back to a new T, so data stays non-null.
 */
using System.Collections.Generic;
using LitJson;

using Alsanor.Services.Utilities;
using Alsanor.Services.ErrorAnalytics;

using System;

namespace Alsanor.Tracking.Tools
{
    public class PersistentData<T> where T : class, new()
    {
        private T _data;
        private string _path;

        public PersistentData(string path)
        {
            _path = path;
            _data = new T();
        }

        /// <summary>
        /// Returns the live object, so edits to it are saved by the next Write. A successful Load
        /// swaps in a new instance, so any reference taken before Load becomes stale.
        /// </summary>
        public T data
        {
            get
            {
                return _data;
            }
        }

        public void Load()
        {
            if (!RetryIO.FileExists(_path))
            {
                // A missing file is not an error: the current object, the default T on first load,
                // is kept and nothing is logged.
                return; 
            }

            string jsonData;

            try
            {
                jsonData = RetryIO.ReadAllText(_path);
                _data = JsonMapper.ToObject<T>(jsonData);
            }
            catch (Exception ex)
            {
                string message = "Tracking: Failed to load persistent data";
                Dictionary<string, object> customData = new Dictionary<string, object>();
                customData.Add("path", _path);
                customData.Add("datatype", typeof(T).Name);
                customData.Add("ex.Name", ex.GetType().Name);
                customData.Add("ex.Message", ex.Message);
                customData.Add("ex.StackTrace", ex.StackTrace);
                Alsanor.Services.ErrorAnalytics.Log.Warning(message, null, customData);
            }

            // Covers parsing that produced null, so callers never receive null from data.
            if (_data == null)
            {
                string message = "Tracking: Failed to load persistent data -> became null, recreating it.";
                Dictionary<string, object> customData = new Dictionary<string, object>();
                customData.Add("path", _path);
                customData.Add("datatype", typeof(T).Name);
                Alsanor.Services.ErrorAnalytics.Log.Warning(message, null, customData);

                _data = new T();
            }
        }


        public void Write()
        {
            try
            {
                string dataStr = JsonMapper.ToJson(_data);

                // Goes through a temporary file, so a failed save leaves the previous JSON file in
                // place.
                File.SafeWriteAllText(_path, dataStr);
            }
            catch (Exception ex)
            {
                Alsanor.Services.ErrorAnalytics.Log.Warning("Failed to save persistent data path " + _path + " " + ex.Message, null, null);
            }
        }
    }
}
