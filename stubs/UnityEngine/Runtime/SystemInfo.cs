// Stand-in for the Unity engine: UnityEngine.SystemInfo and BatteryStatus. Values come from the machine the
// stand-in runs on where .NET can tell; there is no graphics device.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum BatteryStatus
    {
        Unknown = 0
    }

    public static class SystemInfo
    {
        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string deviceModel
        {
            // Host name, where Unity gives the hardware model.
            get { return Environment.MachineName; }
        }

        public static int systemMemorySize
        {
            // Memory the .NET GC may use, in MB; a container or heap limit can set it below the
            // installed RAM Unity reports.
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static BatteryStatus batteryStatus
        {
            get { return BatteryStatus.Unknown; }
        }

        /// <summary>-1: no battery level known.</summary>
        public static float batteryLevel
        {
            get { return -1f; }
        }

        public static string processorType
        {
            get
            {
                // Off Linux this is the architecture name, such as X64, not a CPU name as in
                // Unity.
                return CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>MHz; 0 when unknown.</summary>
        public static int processorFrequency
        {
            get
            {
                string mhz = CpuInfo("cpu MHz");
                double value;
                if (mhz != null && double.TryParse(mhz, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                {
                    return (int)value;
                }
                return 0;
            }
        }

        public static string graphicsDeviceVendor
        {
            get { return "None"; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0 [1.0]"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        private static string CpuInfo(string key)
        {
            try
            {
                if (!File.Exists("/proc/cpuinfo"))
                {
                    return null;
                }
                foreach (string line in File.ReadLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == key)
                    {
                        return line.Substring(colon + 1).Trim();
                    }
                }
            }
            catch (IOException)
            {
            }
            return null;
        }
    }
}
