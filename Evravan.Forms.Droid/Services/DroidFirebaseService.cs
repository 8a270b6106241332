/*
 * Implements the crash service with two empty methods, so logging and reporting crashes do
 * nothing.
 */
using System;
using Evravan.Forms.Services;

namespace Evravan.Forms.Droid.Services
{
    public class DroidFirebaseService : IFirebaseService
    {
        public void LogCrash(string message)
        {
        }

        public void ReportCrash(Exception exception)
        {
        }
    }
}
