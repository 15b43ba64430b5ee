/*
 * Maps a point given as a fraction of the whole monitor resolution to a fraction of this
 * application's window client area, using Win32 calls. The window handle is found by enumerating
 * top-level windows for the first visible, unowned one in the current process, and is then cached
 * in _hwnd.
 */
using System;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public static class ViewBoundsProvider
{
	private static IntPtr Hwnd
	{ 
		// A zero handle triggers a lookup. If no window is found, the handle stays zero and the
		// lookup runs again on the next access.
		get => _hwnd == IntPtr.Zero ? _hwnd = GetGameViewWindowHandle() : _hwnd;
        set => _hwnd = value;
	}

	/// <summary>
	/// Returns the current main window position
	/// </summary>
	private static Vector2 GetWindowPosition()
	{
		var point = new Win32Helpers.POINT();
		// Converting the client point (0,0) gives the client area's top-left corner in screen
		// pixels.
		Win32Helpers.ClientToScreen(Hwnd, ref point);
		return new Vector2(point.x, point.y);
	}
	/// <summary>
	/// Returns the position of the bottom-right corner
	/// </summary>
	private static Vector2 GetWindowBottomRight()
	{
		Win32Helpers.RECT rect = new Win32Helpers.RECT();
		Win32Helpers.GetClientRect(Hwnd, ref rect);
		var point = new Win32Helpers.POINT { x = rect.right, y = rect.bottom };
		Win32Helpers.ClientToScreen(Hwnd, ref point);
		
		return new Vector2(point.x, point.y);
	}

    private static float GetToolbarHeight()
    {
        return 0;
    }

	public static Vector2 ConvertedPoint(Vector2 normalizedPoint)
	{
		Vector2 pos = GetWindowPosition();
		Vector2 br = GetWindowBottomRight();
		pos.y += GetToolbarHeight();
		var x = Screen.currentResolution.width;
		var y = Screen.currentResolution.height;
		float gw = br.x - pos.x;
		float gh = br.y - pos.y;
		// Example: the monitor is 1920x1080 and the client area runs from (100,50) to (1060,590),
		// so it is 960x540. An input of (0.5,0.5) becomes (960-100)/960 ≈ 0.896 and (540-50)/540 ≈
		// 0.907. Results fall outside 0..1 when the point lies outside the window.
		float xNew = (normalizedPoint.x * x - pos.x) / gw;
		float yNew = (normalizedPoint.y * y - pos.y) / gh;
		var output = new Vector2()
		{
			x = xNew,
			y = yNew,
		};

		return output;
	}

    static IntPtr _hwnd = IntPtr.Zero;

    private static IntPtr GetGameViewWindowHandle()
    {

        int processId = Process.GetCurrentProcess().Id;
        var window = new IntPtr();
        Win32Helpers.EnumWindows((wnd, param) =>
        {
            int pid;
            Win32Helpers.GetWindowThreadProcessId(wnd, out pid);

            // Returning true continues the enumeration, and returning false stops it at the first
            // match.
            if (pid != processId || !IsMainWindow(wnd)) {
                return true;
            }

            window = wnd;
            return false;
        }, IntPtr.Zero);

        if (window.Equals(IntPtr.Zero))
            UnityEngine.Debug.LogError("Could not find any window with process id " + processId);

        return window;
    }

    private static bool IsMainWindow(IntPtr hwnd)
    {
        // 4 is GW_OWNER, so this accepts only visible windows that have no owner.
        return Win32Helpers.GetWindow(hwnd, 4) == IntPtr.Zero
               && Win32Helpers.IsWindowVisible(hwnd);
    }

    private static IntPtr GetEditorWindowHandle() {
        int processId = Process.GetCurrentProcess().Id;
        IntPtr gameViewHandle = IntPtr.Zero;

        // Searches this process's visible Unity container windows for a visible child whose title
        // is the editor's game view. It logs an error if none matches.
        Win32Helpers.EnumWindows((hWnd, lParam) => {
            if (!Win32Helpers.IsWindowVisible(hWnd))
                return true;

            int pid;
            Win32Helpers.GetWindowThreadProcessId(hWnd, out pid);

            if (pid == processId) {
                StringBuilder className = new StringBuilder(256);
                Win32Helpers.GetClassName(hWnd, className, 256);

                if (className.ToString() == "UnityContainerWndClass")
				{
					Win32Helpers.EnumChildWindows(hWnd, (childHwnd, childParam) => {
						if (!Win32Helpers.IsWindowVisible(childHwnd))
							return true;

						int lenText = Win32Helpers.GetWindowTextLength(childHwnd);
						if (lenText == 0)//at least 1 character is needed to search for a window, should be the title of the window
							return true;

						StringBuilder sbText = new StringBuilder(lenText);
						// The count leaves room for the terminating null, so the full title of
						// lenText characters is read.
						Win32Helpers.GetWindowText(childHwnd, sbText, lenText + 1); 

						if (sbText.ToString() == "UnityEditor.GameView") {
							gameViewHandle = childHwnd;
							return false;
						}

						return true;
					}, IntPtr.Zero);
				}
            }
            return true;
        }, IntPtr.Zero);

        if (gameViewHandle.Equals(IntPtr.Zero))
            UnityEngine.Debug.LogError("Could not find game view!");

        return gameViewHandle;
    }

}
