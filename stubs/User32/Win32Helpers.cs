// Stand-in for the Windows user32 window calls (Win32Helpers): this machine has one window, the
// engine stand-in's, at the screen's top left with the size Screen.width x Screen.height.
using System;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public static class Win32Helpers
{
    public struct POINT
    {
        public int x;
        public int y;
    }

    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

    static readonly IntPtr MainWindow = (IntPtr)1;
    const string ClassName = "UnityWndClass";

    public static bool ClientToScreen(IntPtr hWnd, ref POINT point) => hWnd == MainWindow;

    public static bool GetClientRect(IntPtr hWnd, ref RECT rect)
    {
        if (hWnd != MainWindow) return false;
        rect = new RECT { left = 0, top = 0, right = Screen.width, bottom = Screen.height };
        return true;
    }

    public static bool EnumWindows(EnumWindowsProc callback, IntPtr lParam)
    {
        callback(MainWindow, lParam);
        return true;
    }

    /// <summary>
    /// In this stub the callback is never called, as if the main window had no children. User32
    /// calls it once for each child window.
    /// </summary>
    public static bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc callback, IntPtr lParam) => true;

    public static int GetWindowThreadProcessId(IntPtr hWnd, out int processId)
    {
        processId = hWnd == MainWindow ? Process.GetCurrentProcess().Id : 0;
        return hWnd == MainWindow ? 1 : 0;
    }

    /// <summary>
    /// In this stub the result is always no window, whatever the command. User32 can return an
    /// owner, child or sibling window.
    /// </summary>
    public static IntPtr GetWindow(IntPtr hWnd, int command) => IntPtr.Zero;

    public static bool IsWindowVisible(IntPtr hWnd) => hWnd == MainWindow;

    public static int GetClassName(IntPtr hWnd, StringBuilder name, int maxCount)
    {
        if (hWnd != MainWindow) return 0;
        name.Clear().Append(ClassName.Length < maxCount ? ClassName : ClassName.Substring(0, maxCount - 1));
        return name.Length;
    }

    public static int GetWindowTextLength(IntPtr hWnd) => hWnd == MainWindow ? Application.productName.Length : 0;

    public static int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount)
    {
        if (hWnd != MainWindow) return 0;
        string title = Application.productName;
        text.Clear().Append(title.Length < maxCount ? title : title.Substring(0, Math.Max(0, maxCount - 1)));
        return text.Length;
    }
}
