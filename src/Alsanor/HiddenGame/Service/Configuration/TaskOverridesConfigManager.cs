/*
 * Holds per-task property overrides loaded from JSON, keyed first by a task's CompleteId and then
 * by property name. It writes them into a task's public properties by reflection, converting each
 * value to the property's type. A missing property, a failed conversion or a failed assignment is
 * logged with the task details and skipped, so one bad key never stops the other keys from being
 * applied.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection; 
using Alsanor.Services.ErrorAnalytics;
using Log = Alsanor.Services.ErrorAnalytics.Log;
using Alsanor.Services.Utilities;
using LitJson;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.Services.Core;
namespace Alsanor.HiddenGame.Service.Configuration
{
    public class TaskOverridesConfigManager : IConfigHolder
    {
        public Dictionary<string, Dictionary<string, object>> overrides;
        
        /// <summary>
        /// Replaces all overrides, so a later config fully supersedes the earlier one.
        /// </summary>
        public void UpdateConfig(string json)
        {
            overrides = Alsanor.Services.Core.Data.Json.Deserialize<TaskOverrides>(json).overrides;
        }

        /// <summary>
        /// Returns null both when no config has loaded and when the task has no entry.
        /// </summary>
        public Dictionary<string,object> GetOverridesForTask(string taskId)
        {
            if (overrides != null && overrides.ContainsKey(taskId))
            {
                return overrides[taskId];
            }

            return null;
        }

        public void ApplyOverridesToTask(ITask task)
        {
            Dictionary<string, object> propsToOverride = GetOverridesForTask(task.CompleteId); 
            if(propsToOverride != null) 
            {
                foreach ( string key in propsToOverride.Keys)
                {
                    var property = GetPropertyForKey(task, key);

                    if (property == null)
                    {
                        NotifyMissingProperty(key, task);
                        continue;
                    }
                    
                    try
                    {
                        // Convert.ChangeType turns the parsed JSON value into the property type,
                        // for example a numeric 3 into an int property or "true" into a bool. A
                        // value that cannot convert, such as "abc" for an int, or a property
                        // without a setter throws and is handled by the catch.
                        property.SetValue(task, Convert.ChangeType(propsToOverride[key],  property.PropertyType),null);
                        AlsanorDebug.Trace("new value for " + property.Name + " = " + property.GetValue(task, null));
                    }
                    catch(Exception e)
                    {
                        NotifyError(e, property, key, task);
                    }
                }
            }
        }
          
        private void NotifyError(Exception e, PropertyInfo property, string key, ITask task)
        {   
            Dictionary<string, object> userinfo = new Dictionary<string, object>();
            userinfo["propertyName"] = property.Name;
            userinfo["popertyType"] = property.PropertyType.Name;
            userinfo["taskName"] = task.CompleteId;
            userinfo["taskType"] = task.GetType().Name;
            userinfo["key"] = key;
            Log.Warning(e, e.Message, userinfo);
        }
        
        private void NotifyMissingProperty(string propName, ITask task)
        {
            AlsanorDebug.LogWarning("notify missing property", propName, task.CompleteId);
            Dictionary<string, object> userinfo = new Dictionary<string, object>();
            userinfo["propertyName"] = propName;
            userinfo["taskName"] = task.CompleteId;
            userinfo["taskType"] = task.GetType().Name;
            Log.Warning("Couldn't find task property to override.", "Check config file task_overrides", userinfo);
        }

        /// <summary>
        /// Looks on the task's runtime type rather than on ITask, using a case-sensitive public
        /// lookup; null means no such property exists.
        /// </summary>
        private PropertyInfo GetPropertyForKey(ITask task, string key)
        {
            return task.GetType().GetProperty(key);
        }
    }

    /// <summary>
    /// Shape of the JSON root that UpdateConfig reads.
    /// </summary>
    public class TaskOverrides
    {
        public Dictionary<string, Dictionary<string, object>> overrides;
    }
}
