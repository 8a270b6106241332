/*
 * Defines a four-step severity scale and a logging contract that extends Prism's ILoggerFacade
 * with one method per level plus an exception method. Every method takes optional caller member
 * name, source file path and line number, which the compiler fills in at each call site unless the
 * caller passes them. The abstract Logger implements this contract and leaves only Prism's
 * Log(message, Category, Priority) for subclasses to supply.
 */
namespace Evravan.Forms.Services
{
    using System.Runtime.CompilerServices;
    using Prism.Logging;

    /// <summary>
    /// Ordered by rising severity, so the underlying values run from 0 for Debug to 3 for Error,
    /// and a test such as level &gt;= LogLevel.Warning matches Warning and Error.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error,
    }

    public interface ILog : ILoggerFacade
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Log(LogLevel level, string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0);

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Debug(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Info(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Warning(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Error(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0);

        /// <summary>
        /// Takes an exception in place of a text message, with the same caller-info parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Exception(System.Exception ex, [CallerMemberName]string caller = null,
            [CallerFilePath]string file = null, [CallerLineNumber]int line = 0);
    }

    /// <summary>
    /// The Prism overload below is the only abstract member that a concrete subclass must
    /// implement.
    /// </summary>
    public abstract class Logger : ILog
    {
        /// <summary>
        /// Uses Prism's Category and Priority rather than this file's LogLevel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public abstract void Log(string message, Category category, Priority priority);
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Debug(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Error(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Exception(System.Exception ex, [CallerMemberName]string caller = null,
            [CallerFilePath]string file = null, [CallerLineNumber]int line = 0)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Info(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Warning(string msg, [CallerMemberName]string caller = null, [CallerFilePath]string file = null,
            [CallerLineNumber]int line = 0)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Log(LogLevel level, string msg, [CallerMemberName]string caller = null,
            [CallerFilePath]string file = null, [CallerLineNumber]int line = 0)
        {
        }
    }
}
