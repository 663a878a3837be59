using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NLog;

namespace UiPath.Orchestrator.Core.Web
{
    /// <summary>
    /// What a log entry carries besides its text: the component that writes it, free-form
    /// properties by name, and the level, message and time of an entry written as a whole.
    /// </summary>
    public class RequestContextData
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public RequestContextData(string componentId)
        {
            _properties["Component"] = componentId;
        }

        public object ComponentId => this["Component"];

        /// <summary>
        /// A missing property reads as null; setting one replaces its value.
        /// </summary>
        public object this[string property]
        {
            get => _properties.TryGetValue(property, out var value) ? value : null;
            set => _properties[property] = value;
        }

        public ReadOnlyDictionary<string, object> Properties => new ReadOnlyDictionary<string, object>(_properties);

        public string Message { get; set; }

        public LogLevel LogLevel { get; set; }

        public DateTime TimeStamp { get; set; }
    }
}
