using System;
using JetBrains.Annotations;

namespace Evravan.Forms.Utils
{
    /// <summary>
    /// Collects disposables so they are released together when this instance is disposed. A null
    /// argument is allowed.
    /// </summary>
    public interface IDisposer : IDisposable
    {
        /// <summary>
        /// Hand over an IDisposeable object which will be disposed when the current IAdvDisposer Instance will be disposed.
        /// Use this to build up an inline tree of IAdvDisposer to register all occuring IDisposeables to it (e.g. subscriptions) and dispose them at once.
        /// </summary>
        /// <param name="disposable">The IDisposable which be disposed when this instance will be disposed.</param>
        void DisposeMeToo([CanBeNull] IDisposable disposable);
    }
}
