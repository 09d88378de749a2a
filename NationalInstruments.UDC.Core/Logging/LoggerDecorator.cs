/*
 * Base for ILogger wrappers in which each member passes straight to WrappedLogger, so a subclass
 * overrides only the calls it changes. Every call throws NullReferenceException until a subclass
 * sets WrappedLogger.
 */
namespace NationalInstruments.UDC.Core.Logging
{
    /// <summary>
    /// Forwards every call to WrappedLogger, which a derived constructor sets; derived classes
    /// override the calls they change.
    /// </summary>
    public abstract class LoggerDecorator : ILogger
    {
        protected ILogger WrappedLogger { get; set; }

        public virtual void Start(string logType) => WrappedLogger.Start(logType);

        public virtual void LogSessionHeader(string clientId, string installLocation) => WrappedLogger.LogSessionHeader(clientId, installLocation);

        public virtual void Log(string key, string value) => WrappedLogger.Log(key, value);

        public virtual void AddCount(string key, int increment) => WrappedLogger.AddCount(key, increment);

        public virtual void SetCount(string key, int value) => WrappedLogger.SetCount(key, value);

        public virtual void LogSessionFooter() => WrappedLogger.LogSessionFooter();

        public virtual string DecodeValue(string encryptedText) => WrappedLogger.DecodeValue(encryptedText);

        /// <summary>
        /// Disposing the decorator disposes the wrapped logger as well, so the decorator owns it.
        /// </summary>
        public virtual void Dispose() => WrappedLogger.Dispose();
    }
}
