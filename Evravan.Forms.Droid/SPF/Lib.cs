/*
 * Declares P/Invoke entry points into the native libspf.so, all using the Cdecl calling
 * convention. Callers allocate every byte array. Arrays marked [In, Out], the length and data
 * pairs, are written back by the native functions. Arrays marked only [In] are passed inward and
 * are not copied back.
 */
using System;
using System.Runtime.InteropServices;
namespace SPF
{
    public static class Lib
    {
        /// <summary>
        /// Shared library name that every DllImport in ProtocolHelper binds to.
        /// </summary>
        public const string Path = "libspf.so";
    }

    public static class ProtocolHelper
    {
        [DllImport(Lib.Path, CallingConvention = CallingConvention.Cdecl)]
        public static extern void WR_RD_Table(UInt16 index, byte RDfunk, [In, Out] byte[] length, [In, Out] byte[] data);

        /// <summary>
        /// Takes received bytes and their length and fills the caller's length and data buffers.
        /// </summary>
        [DllImport(Lib.Path, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ReadTelegram([In] byte[] dataLength, [In] byte[] readData, [In, Out] byte[] length, [In, Out] byte[] data);

        [DllImport(Lib.Path, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CreateRDTableTelegram(UInt16 index, [In, Out] byte[] length, [In, Out] byte[] data);

        [DllImport(Lib.Path, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CreateWRTableTelegram(UInt16 index, [In] byte[] dataLength, [In] byte[] writeData, [In, Out] byte[] length, [In, Out] byte[] data);
    }
}
