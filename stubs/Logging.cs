// Replacement for the logging frontend (Evvovik.Connect.Logging) that the library imports:
// errors go, with the class's name, to standard error.
using System;

namespace Evvovik.Connect.Logging.Interfaces
{
    public interface ILog
    {
        void Error(string message);
    }

    public interface IClassLogger
    {
        ILog Log { get; }
    }
}

namespace Evvovik.Connect.Logging.Frontend.Library
{
    using Evvovik.Connect.Logging.Interfaces;

    public static class LoggerFactory
    {
        public static IClassLogger GetClassLogger(Type type)
        {
            return new ClassLogger(type.Name);
        }

        private class ClassLogger : IClassLogger, ILog
        {
            private readonly string _className;

            public ClassLogger(string className)
            {
                _className = className;
            }

            public ILog Log
            {
                get { return this; }
            }

            public void Error(string message)
            {
                Console.Error.WriteLine("ERROR " + _className + ": " + message);
            }
        }
    }
}
