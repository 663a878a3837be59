/*
 * Converts a serialized Quartz HolidayCalendar between .NET binary serialization and Quartz's JSON
 * object serializer, in either direction. The constructor creates both serializers once and
 * initializes the JSON one before use, so an instance can run many conversions. Each conversion
 * takes a whole byte array and returns a new one.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Quartz.Impl.Calendar;
using Quartz.Simpl;
using Quartz.Spi;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util
{
    public class QuartzCalendarMigrator
    {
        private readonly BinaryFormatter _binaryFormatter;
        private readonly IObjectSerializer _jsonFormatter;  
        
        public QuartzCalendarMigrator() 
        {  
            _binaryFormatter = new BinaryFormatter();
            _jsonFormatter = new JsonObjectSerializer();
            _jsonFormatter.Initialize();
        }

        public byte[] ToJsonFormat(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var holidayCalendarObj = _binaryFormatter.Deserialize(stream);
                // The as-cast turns any other deserialized type into null, which is then rejected
                // with an exception.
                var holidayCalendar = (holidayCalendarObj as HolidayCalendar);
                if (holidayCalendar == null)
                {
                    throw new Exception("Serialized object was not a HolidayCalendar.");
                }

                return _jsonFormatter.Serialize(holidayCalendar);
            }  
        }

        public byte[] ToBinaryFormat(byte[] data)
        {
            HolidayCalendar holidayCalendar = _jsonFormatter.DeSerialize<HolidayCalendar>(data);
            if (holidayCalendar == null)
            {
                throw new Exception("Serialized object was not a HolidayCalendar.");
            }

            using (var stream = new MemoryStream())
            {
                _binaryFormatter.Serialize(stream, holidayCalendar);
                // ToArray returns only the bytes written, not the stream's spare buffer capacity.
                return stream.ToArray();
            }
        }
    }
}
