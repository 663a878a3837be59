namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    
    /// <summary>
    /// CreateCalendarDto model, extending CreateCalendarDto by adding ID from
    /// the Entity class
    /// </summary>
    public class ExtendedCalendarDto
    {
        /// <summary>
        /// Initializes a new instance of the ExtendedCalendarDto class.
        /// </summary>
        public ExtendedCalendarDto() { }
    
        /// <summary>
        /// Initializes a new instance of the ExtendedCalendarDto class.
        /// </summary>
        public ExtendedCalendarDto(string name = default(string), string timeZoneId = default(string), IList<DateTime?> excludedDates = default(IList<DateTime?>), long? id = default(long?))
        {
            // The list is stored as the same reference that was passed in, not copied, so later
            // changes by the caller show through.
            Name = name;
            TimeZoneId = timeZoneId;
            ExcludedDates = excludedDates;
            Id = id;
        }
    
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Kept as a plain string; nothing here checks that it names a real time zone.
        /// </summary>
        [JsonProperty(PropertyName = "TimeZoneId")]
        public string TimeZoneId { get; set; }
        /// <summary>
        /// Both the list and each entry may be null, so readers must check for both.
        /// </summary>
        [JsonProperty(PropertyName = "ExcludedDates")]
        public IList<DateTime?> ExcludedDates { get; set; }
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }
    }
}
