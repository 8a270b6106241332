// Stand-in for Mono.Android's Java.Lang types: a plain base object, Boolean, Math and Thread (managed thread ids).
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object : IJavaObject, IJavaPeerable
    {
        /// <summary>
        /// No Java peer exists behind a stand-in object.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Boolean : Object
    {
        private Boolean(bool value)
        {
            Value = value;
        }

        internal bool Value { get; }

        public static Boolean ValueOf(bool b) => new Boolean(b);
    }

    public static class Math
    {
        public static float Abs(float f) => System.Math.Abs(f);
    }

    public class Thread : Object
    {
        internal Thread(long id)
        {
            Id = id;
        }

        /// <summary>
        /// The managed thread id of the thread.
        /// </summary>
        public long Id { get; }

        public static Thread CurrentThread() => new Thread(Environment.CurrentManagedThreadId);
    }
}
