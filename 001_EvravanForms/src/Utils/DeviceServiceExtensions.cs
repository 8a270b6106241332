using System;
using System.Threading.Tasks;
using Prism.Services;

namespace Evravan.Forms.Utils
{
    public static class DeviceServiceExtensions
    {
        /// <summary>
        /// Runs a on the main thread and lets the caller await its result; an exception thrown by a
        /// is passed on to the returned task rather than lost on the UI thread.
        /// </summary>
        public static Task<T> BeginInvokeOnMainThreadAsync<T>(this IDeviceService deviceService, Func<T> a)
        {
            var tcs = new TaskCompletionSource<T>();
            deviceService.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    T result = a();
                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }
    }
}
