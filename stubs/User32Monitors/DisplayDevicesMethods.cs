// Stand-in for the user32 monitor calls (EnumDisplayMonitors, GetMonitorInfo) behind Monitors.cs:
// the monitors are the engine stand-in's displays, side by side from x 0 to the right, each
// systemWidth by systemHeight with its top at 0; the first is the primary.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PrivacyBlurIndividualScreen
{
    public static class NativeMethods
    {
        public static class DisplayDevicesMethods
        {
            public const int MONITORINFOF_PRIMARY = 0x1;

            public struct RECT
            {
                public int Left, Top, Right, Bottom;
            }

            public class MONITORINFO
            {
                public RECT rcMonitor;
                public int dwFlags;
                public string szDeviceName;
            }

            public delegate bool EnumMonitorsDelegate(IntPtr hMonitor, IntPtr hdcMonitor, RECT rect, IntPtr dwData);

            // A clip rectangle limits the enumeration to the monitors it meets and passes each the
            // part inside it. Handles are the display's index plus one.
            public static bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, EnumMonitorsDelegate lpfnEnum, IntPtr dwData)
            {
                for (int i = 0; i < Display.displays.Length; i++)
                {
                    RECT r = Bounds(i);
                    if (lprcClip != IntPtr.Zero)
                    {
                        RECT clip = Marshal.PtrToStructure<RECT>(lprcClip);
                        r = new RECT { Left = Math.Max(r.Left, clip.Left), Top = Math.Max(r.Top, clip.Top), Right = Math.Min(r.Right, clip.Right), Bottom = Math.Min(r.Bottom, clip.Bottom) };
                        if (r.Right <= r.Left || r.Bottom <= r.Top) continue;
                    }
                    if (!lpfnEnum(new IntPtr(i + 1), hdc, r, dwData)) break;
                }
                return true;
            }

            public static bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi)
            {
                long index = hMonitor.ToInt64() - 1;
                if (lpmi == null || index < 0 || index >= Display.displays.Length) return false;
                lpmi.rcMonitor = Bounds((int)index);
                lpmi.dwFlags = index == 0 ? MONITORINFOF_PRIMARY : 0;
                lpmi.szDeviceName = @"\\.\DISPLAY" + (index + 1);
                return true;
            }

            static RECT Bounds(int index)
            {
                int left = 0;
                for (int i = 0; i < index; i++) left += Display.displays[i].systemWidth;
                Display d = Display.displays[index];
                return new RECT { Left = left, Top = 0, Right = left + d.systemWidth, Bottom = d.systemHeight };
            }
        }
    }
}
