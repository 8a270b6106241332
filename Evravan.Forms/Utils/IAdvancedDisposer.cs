using System;
using JetBrains.Annotations;

namespace Evravan.Forms.Utils
{
    /// <summary>
    /// Keeps one disposable per key. Adding a new one under a key disposes the previous one, so
    /// resubscribing never leaves two subscriptions alive.
    /// </summary>
    public interface IAdvancedDisposer : IDisposer // To Unit Test IDisposer & to mark the differences between this two case
    {
        /// <summary>
        /// For safe subscription:
        /// The result will be saved and the former will be disposed. Use IDisposer.Create() in the Dispose() pattern. 
        /// </summary>
        /// <param name="disposable">The disposable object / result.</param>
        /// <param name="key">The key, made from 'nameof(MemberOfClass)'.</param>
        void KeepOnlyOne([CanBeNull] IDisposable disposable, object key);

        /// <summary>
        /// Disposes only the entries stored under the given keys.
        /// </summary>
        void Dispose(params object[] keys);
    }
}
