// Stand-in for System.Diagnostics.PerformanceCounter (the Windows performance-counter reader from
// the System.Diagnostics.PerformanceCounter package). This is a stand-in, not the real class:
// Windows performance counters do not exist on Linux, so it reads the same figures of the
// running process from System.Diagnostics.Process instead.
namespace System.Diagnostics
{
    public class PerformanceCounter
    {
        private const string VirtualBytes = "Virtual Bytes";
        private const string WorkingSet = "Working Set";

        private readonly bool readsVirtualBytes;
        private readonly Process process;

        /// <summary>
        /// Supports the "Process" category with the "Virtual Bytes" and "Working Set" counters.
        /// The instance name is not used to look a process up: the figures are always those of
        /// the current process. Any other category or counter throws InvalidOperationException,
        /// as an unknown counter does.
        /// </summary>
        public PerformanceCounter(string categoryName, string counterName, string instanceName)
        {
            if (categoryName == null)
            {
                throw new ArgumentNullException(nameof(categoryName));
            }
            if (counterName == null)
            {
                throw new ArgumentNullException(nameof(counterName));
            }
            if (!string.Equals(categoryName, "Process", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Category '" + categoryName + "' is not known to this stand-in.");
            }

            if (string.Equals(counterName, VirtualBytes, StringComparison.OrdinalIgnoreCase))
            {
                readsVirtualBytes = true;
            }
            else if (!string.Equals(counterName, WorkingSet, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Counter '" + counterName + "' in category '" + categoryName + "' is not known to this stand-in.");
            }

            process = Process.GetCurrentProcess();
        }

        /// <summary>
        /// Returns the counter's current value in bytes, re-reading the process each call.
        /// </summary>
        public float NextValue()
        {
            process.Refresh();
            if (readsVirtualBytes)
            {
                return process.VirtualMemorySize64;
            }
            return process.WorkingSet64;
        }
    }
}
