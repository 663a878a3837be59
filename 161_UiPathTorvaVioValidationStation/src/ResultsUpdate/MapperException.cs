/*
 * Serializable exception type whose only constructor passes a message to the base Exception.
 */
using System;

namespace UiPath.TorvaVio.ValidationStation.ResultsUpdate
{
    [Serializable]
    internal class MapperException : Exception
    {
        public MapperException(string message)
            : base(message)
        {
        }
    }
}
