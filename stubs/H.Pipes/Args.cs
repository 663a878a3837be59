// Stand-in for the pipe library's event arguments.
using System;

namespace H.Pipes.Args
{
    public class ConnectionEventArgs<T> : EventArgs
    {
        public ConnectionEventArgs(string pipeName)
        {
            PipeName = pipeName;
        }

        public string PipeName { get; }
    }

    public class ConnectionMessageEventArgs<T> : ConnectionEventArgs<T>
    {
        public ConnectionMessageEventArgs(string pipeName, T message) : base(pipeName)
        {
            Message = message;
        }

        public T Message { get; }
    }

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
