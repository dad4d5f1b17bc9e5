// Stand-in for ServiceStack.Logging (LogManager, ILog; no-op until a factory is set) and ServiceStack.Logging.NLog's NLogFactory.
using System;

namespace ServiceStack.Logging
{
    /// <summary>
    /// This stub declares only Debug and Error; ServiceStack's ILog also has Info, Warn, Fatal,
    /// their Format variants and IsDebugEnabled.
    /// </summary>
    public interface ILog
    {
        void Debug(object message);
        void Error(object message);
        void Error(object message, Exception exception);
    }

    public interface ILogFactory
    {
        ILog GetLogger(string typeName);
    }

    public class NullLogFactory : ILogFactory, ILog
    {
        public ILog GetLogger(string typeName) => this;
        public void Debug(object message) { }
        public void Error(object message) { }
        public void Error(object message, Exception exception) { }
    }

    public static class LogManager
    {
        static ILogFactory factory = new NullLogFactory();
        public static ILogFactory LogFactory { get => factory; set => factory = value ?? new NullLogFactory(); }
        public static ILog GetLogger(string typeName) => LogFactory.GetLogger(typeName);
    }
}

namespace ServiceStack.Logging.NLogger
{
    /// <summary>Hands ServiceStack logging on to NLog (configured by the exe's NLog.config).</summary>
    public class NLogFactory : ILogFactory
    {
        public ILog GetLogger(string typeName) => new NLogLogger(NLog.LogManager.GetLogger(typeName));
    }

    public class NLogLogger : ILog
    {
        readonly NLog.Logger log;
        public NLogLogger(NLog.Logger logger) { log = logger; }
        public void Debug(object message) => log.Debug(Convert.ToString(message));
        public void Error(object message) => log.Error(Convert.ToString(message));
        public void Error(object message, Exception exception) => log.Error(exception, Convert.ToString(message));
    }
}
