/*
 * Castle logger factory that builds a UiPathLogger for each name, passing itself and null; asking
 * for a logger with an explicit level throws NotSupportedException.
 */
using Castle.Core.Logging;
using System;

namespace UiPath.Core.Logging
{
    public class UiPathLogFactory : AbstractLoggerFactory
    {
        public UiPathLogFactory()
        {
        }

        public override ILogger Create(string name)
        {
            return new UiPathLogger(name, this, null);
        }

        public override ILogger Create(string name, LoggerLevel level)
        {
            throw new NotSupportedException();
        }
    }
}
