using System;

namespace Evravan.Forms.Services
{
    /// <summary>
    /// Crash reporting. Each mobile platform supplies its own implementation.
    /// </summary>
    public interface IFirebaseService
    {
        /// <summary>
        /// Reports an exception to Firebase Crashlytics backend. Requires Mobile platform specific impl.
        /// </summary>
        void ReportCrash(Exception exception);

        /// <summary>
        /// Sends a log to Firebase Crashlytics. Requires Mobile platform specific impl.
        /// </summary>
        void LogCrash(string message);
    }
}
