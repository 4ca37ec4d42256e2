using System;
using System.Diagnostics;

namespace RalneVia
{
    public static class MemoryUtil
    {
        public static string GetMemoryInfoString()
        {
            try
            {
                // Any failure, such as a missing performance counter, is reported as a fixed
                // message instead of being thrown.
                return string.Format("OS Available:{0}MB, Process Use:{1}MB", GetOSAvailableMemorySize(), GetProcessPrivateMemorySize());
            }
            catch
            {
                return "GetMemoryInfoString Exception";
            }
        }

        private static long GetOSAvailableMemorySize()
        {
            using (PerformanceCounter memory = new PerformanceCounter()
            {
                CategoryName = "Memory",
                CounterName = "Available MBytes"
            })
            {
                // The first NextValue on a new counter for this raw counter type returns the current
                // value; the counter is created on every call and disposed after it.
                return (long)memory.NextValue();
            }
        }

        public static long GetProcessPrivateMemorySize()
        {
            using (Process proc = Process.GetCurrentProcess())
            {
                // Refresh is needed so PrivateMemorySize64 reflects current usage rather than a cached
                // snapshot.
                proc.Refresh();

                // Bytes are integer divided down to whole megabytes, so 1.9 MB reports 1.
                return proc.PrivateMemorySize64 / 1024 / 1024;
            }
        }
    }
}
