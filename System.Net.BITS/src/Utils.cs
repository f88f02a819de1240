using System;
using System.Runtime.InteropServices;

namespace System.Net.BITS
{
    /// <summary>
    /// Utility functions.
    /// </summary>
    internal static  class Utils
    {
        /// <summary>Convert a FILETIME to a <see cref="DateTime"/> structure.</summary>
        internal static DateTime ToDateTime(_FILETIME fileTime)
        {
            return DateTime.FromFileTime((((long)fileTime.dwHighDateTime) << 32) + fileTime.dwLowDateTime);
        }

        /// <summary>
        /// Delegate used by Release function.
        /// </summary>
        internal delegate void DoAction();

        /// <summary>Release a reference counted object.</summary>
        internal static void Release<T>(ref T obj, DoAction action) where T : class
        {
            try
            {
                action();
            }
            finally
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                }

                obj = null;
            }
        }

        /// <summary>
        /// Free memory allocated by CoTaskMemAlloc.
        /// </summary>
        internal static void TaskFree(ref IntPtr data, DoAction action)
        {
            try
            {
                action();
            }
            finally
            {
                Marshal.FreeCoTaskMem(data);
                data = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Convert an array of unmanaged structures to managed objects.
        /// </summary>
        internal static void Walk<T, U>(
            ref IntPtr data, int size, Factory<T, U> factory, out U[] managedArray)
        {
            try
            {
                IntPtr current = data;
                managedArray = new U[size];

                for (int index = 0; index < size; index++)
                {
                    managedArray[index] =
                        factory((T)Marshal.PtrToStructure(current, typeof(T)));
                    current = (IntPtr)((ulong)current + (ulong)Marshal.SizeOf(typeof(T)));
                }
            }
            finally
            {
                Marshal.FreeCoTaskMem(data);
                data = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Delegate used by the Walk function.
        /// </summary>
        /// <typeparam name="T">Input type.</typeparam>
        /// <typeparam name="U">Output type.</typeparam>
        internal delegate U Factory<T, U>(T source);
    }
}
