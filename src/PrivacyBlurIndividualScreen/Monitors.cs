/*
 * Builds a list of the system's monitors. GetScreens resets the shared static list, has the native
 * enumeration call the callback once per monitor, and returns the list the callback filled. Each
 * call replaces the previous list.
 */
using System.Collections.Generic;

namespace PrivacyBlurIndividualScreen
{
    internal static class Monitors
    {
        private static List<Screen> Screens;

        internal static List<Screen>GetScreens()
        {
            Screens = new List<Screen>();
            var callback = new NativeMethods.DisplayDevicesMethods.EnumMonitorsDelegate(MonitorEnumProc);
            // A zero device context and clip rectangle ask for every monitor.
            NativeMethods.DisplayDevicesMethods.EnumDisplayMonitors(System.IntPtr.Zero, System.IntPtr.Zero, callback, System.IntPtr.Zero);
            return Screens;
        }
        private static bool MonitorEnumProc(System.IntPtr hMonitor, System.IntPtr hdcMonitor, NativeMethods.DisplayDevicesMethods.RECT rect, System.IntPtr dwData)
        {
            var mi = new NativeMethods.DisplayDevicesMethods.MONITORINFO();
            // Monitors whose info query fails are skipped. Bit 0x01 of dwFlags marks the primary
            // monitor. A monitor left of the primary, at Left -1920 and Right 0, gives TopX -1920
            // and width 1920.
            if (NativeMethods.DisplayDevicesMethods.GetMonitorInfo(hMonitor, mi))
                Screens.Add(new Screen((mi.dwFlags & 0x01) == 1, mi.rcMonitor.Left, mi.rcMonitor.Top, System.Math.Abs(mi.rcMonitor.Right - mi.rcMonitor.Left), System.Math.Abs(mi.rcMonitor.Bottom - mi.rcMonitor.Top), mi.szDeviceName));
            // Returning true keeps the enumeration going.
            return true;
        }
        internal sealed class Screen
        {
            internal Screen(bool primary, int x, int y, int w, int h, string name)
            {
                IsPrimary = primary;
                TopX = x;
                TopY = y;
                Width = w;
                Height = h;
                Name = name;
            }
            internal bool IsPrimary { get; private set; }
            internal int TopX { get; private set; }
            internal int TopY { get; private set; }
            internal int Width { get; private set; }
            internal int Height { get; private set; }
            internal string Name { get; private set; }
        }
    }
}
