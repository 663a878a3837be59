/*
 * Holds a request's time, size, processing time and error; RequestTime defaults to local creation
 * time.
 */
using System;

namespace UiPath.CVLocalServer
{
    class RequestInfo
    {
        public DateTime RequestTime { get; set; } = DateTime.Now;
        public int Size { get; set; }
        public TimeSpan ProcessingTime { get; set; }
        public Exception Error { get; set; }
    }
}
