using System;
using System.Threading.Tasks;
using Prism.Services;

namespace Evravan.Forms.Utils
{
    public static class DeviceServiceExtensions
    {
        /// <summary>
        /// Runs func on the main thread and lets the caller await its result; an exception thrown by func
        /// is passed on to the returned task rather than lost on the UI thread.
        /// </summary>
        public static Task<T> BeginInvokeOnMainThreadAsync<T>(this IDeviceService deviceService, Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            deviceService.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    tcs.SetResult(func());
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
