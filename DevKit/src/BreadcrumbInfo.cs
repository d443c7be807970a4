/*
 * Holds a named event with string properties and supports binary serialization through
 * ISerializable. Each field is written under its property name and read back under that same name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DevKit
{
    [Serializable]
    public class BreadcrumbInfo : ISerializable
    {
        /// <summary>
        /// The arguments are stored as given, so a null dictionary stays null until the object
        /// passes through deserialization.
        /// </summary>
        public BreadcrumbInfo(string @event, Dictionary<string, string> properties)
        {
            Event = @event;
            Properties = properties;
        }

        public string Event
        {
            get;
            private set;
        }

        public Dictionary<string, string> Properties
        {
            get;
            private set;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected BreadcrumbInfo(SerializationInfo info, StreamingContext context)
        {
            try
            {
                Event = info.GetString(nameof(Event)) ?? "";
            }
            catch
            {
                Event = "";
            }
            try
            {
                Properties = info.GetValue(nameof(Properties), typeof(Dictionary<string, string>)) as Dictionary<string, string> ?? new Dictionary<string, string>();
            }
            catch
            {
                Properties = new Dictionary<string, string>();
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue(nameof(Event), Event);
            }
            catch
            {
                // ignored
            }
            try
            {
                info.AddValue(nameof(Properties), Properties);
            }
            catch
            {
                // ignored
            }
        }
    }
}
