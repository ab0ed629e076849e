// Stand-in for NAudio.Wave.WaveOut from NAudio.WinMM (the Windows winmm wave-out player). This is
// a stand-in, not the real class: the real one is Windows-only and absent from NAudio's net6.0
// assets. Only the device count is provided, asked of winmm when it exists; where there is no
// winmm (as on Linux) there are no wave-out devices and the count is 0.
using System;
using System.Runtime.InteropServices;

namespace NAudio.Wave
{
    public class WaveOut
    {
        [DllImport("winmm.dll")]
        private static extern int waveOutGetNumDevs();

        /// <summary>
        /// Number of winmm wave-out devices; 0 when winmm is not available. With 0, callers that
        /// clamp to DeviceCount - 1 get -1, which WaveOutEvent takes as the default device.
        /// </summary>
        public static int DeviceCount
        {
            get
            {
                try
                {
                    return waveOutGetNumDevs();
                }
                catch (DllNotFoundException)
                {
                    return 0;
                }
                catch (EntryPointNotFoundException)
                {
                    return 0;
                }
            }
        }
    }
}
