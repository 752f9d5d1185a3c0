/*
 * Frees memory for the process on demand: it forces a full garbage collection, waits for
 * finalizers and then asks Windows to trim the process working set.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace FendaLia.Clases
{
    public class MemoryManager
    {
        public static void FlushMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Passing -1 for both sizes tells Windows to remove as many pages as it can from the
            // working set.
            SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr)(-1), (IntPtr)(-1));
        }
        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
        private static extern int SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);
    }
}
