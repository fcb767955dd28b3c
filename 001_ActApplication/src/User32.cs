using System;
using System.Runtime.InteropServices;

namespace Act.Shared.Win32
{
    /// <summary>A message as GetMessage returns it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MSG
    {
        public IntPtr hwnd;
        public int message;
        public IntPtr wParam;
        public IntPtr lParam;
        public int time;
        public int ptX;
        public int ptY;
    }

    /// <summary>What BeginPaint fills in and EndPaint takes back.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PAINTSTRUCT
    {
        public IntPtr hdc;
        public bool fErase;
        public int left;
        public int top;
        public int right;
        public int bottom;
        public bool fRestore;
        public bool fIncUpdate;
        // rgbReserved: 32 bytes.
        private long reserved0, reserved1, reserved2, reserved3;
    }

    /// <summary>The user32.dll calls the application makes.</summary>
    public sealed class User32
    {
        private User32()
        {
        }

        [DllImport("user32")]
        public static extern bool SystemParametersInfo(uint action, uint param, long value, uint winIni);

        [DllImport("user32")]
        public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        [DllImport("user32")]
        public static extern bool ShowWindow(IntPtr hWnd, int cmdShow);

        [DllImport("user32")]
        public static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("user32")]
        public static extern bool GetMessage(ref MSG msg, IntPtr hWnd, int filterMin, int filterMax);

        [DllImport("user32")]
        public static extern bool TranslateMessage(ref MSG msg);

        [DllImport("user32")]
        public static extern IntPtr DispatchMessage(ref MSG msg);

        [DllImport("user32")]
        public static extern IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT paint);

        [DllImport("user32")]
        public static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT paint);
    }
}
