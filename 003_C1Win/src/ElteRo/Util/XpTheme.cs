/*
 * Draws combo buttons, push buttons and header items with the Windows visual-style API when
 * controls are themed. Otherwise it falls back to ControlPaint, or to a brush fill plus a 3D
 * border. The constructor checks, once per process, whether UxTheme.dll loads, and keeps the
 * answer in a static field. It then tests whether a temporary ComboBox gets a window theme. Theme
 * handles for each class are opened on first draw against the owner control's handle and reused
 * until Close releases them; Dispose just calls Close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

namespace C1.Win.ElteRo.Util
{
    /// <summary>
    /// Provides rendering of Xp themed buttons and headers in applications 
    /// that don't have access to the .NET 2.0 Application.EnableVisualStyles API.
    /// </summary>
    internal class XpTheme: IDisposable
    {
        #region interop

        /// <summary>
        /// Unknown means the library has not yet been probed.
        /// </summary>
        enum UxThemeDllState
        {
            Unknown = 0,
            Present,
            Absent
        }
        /// <summary>
        /// Shared by all instances, so the LoadLibrary probe runs only while this is still Unknown.
        /// </summary>
        private static UxThemeDllState _uxThemeDllState = UxThemeDllState.Unknown;

        [DllImport("Kernel32.dll")]	
		private static extern IntPtr LoadLibrary(string pszFileName);
        
        [DllImport("Kernel32.dll")]	
		private static extern bool FreeLibrary(IntPtr hLibrary);

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern bool IsThemeActive();

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr CloseThemeData(IntPtr hTheme);

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr DrawThemeBackground(IntPtr hTheme, IntPtr hdc,
            int part, int state, ref Win32.RECT pRect, ref Win32.RECT pClipRect);

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr DrawThemeParentBackground(IntPtr hwnd, IntPtr hdc, 
            ref Win32.RECT pRect);

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern bool IsThemeBackgroundPartiallyTransparent
            (IntPtr hTheme, int part, int state);

        [DllImport("UxTheme.dll", CharSet=CharSet.Unicode)]
        private static extern IntPtr GetWindowTheme(IntPtr hWnd);

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="XpTheme"/> class.
		/// </summary>
		/// <param name="control">Parent control to be drawn on.</param>
        internal XpTheme(Control control)
        {
            _ctl = control;
            _enabled = false;
			switch (_uxThemeDllState)
			{
				// Leaves _enabled false, so every draw method takes its fallback path.
				case UxThemeDllState.Absent:
					return;
				case UxThemeDllState.Unknown:
           			// Set to Absent before trying, so a failed load leaves it Absent and later
           			// instances return without retrying.
           			_uxThemeDllState = UxThemeDllState.Absent;
        
           			IntPtr hLib = LoadLibrary("UxTheme.dll");
           			if (hLib == IntPtr.Zero) return;
				   
           			// uxtheme available...
           			_uxThemeDllState = UxThemeDllState.Present;
           			// The library is loaded only to test that it exists; P/Invoke loads it again
           			// on its own when an imported function is first called.
           			FreeLibrary(hLib);
				   break;
			}

			// check whether theming is applied to controls
			try
			{
				// GetWindowTheme returns nonzero only when a theme is attached to the window. A
				// zero result or any exception leaves theming off.
				using (ComboBox box = new ComboBox())
				{
					IntPtr ht = GetWindowTheme(box.Handle);
					_enabled = (ht != IntPtr.Zero);
				}
			}
			catch
			{
			}
        }

		#region IDisposable Members

		void IDisposable.Dispose()
		{
			this.Close();
		}
        #endregion

        /// <summary>
        /// Each handle is closed only if open and then zeroed, so Close can run repeatedly and the
        /// next draw reopens the handle.
        /// </summary>
        internal void Close()
        {
            if (_hButton != IntPtr.Zero )
            {
                CloseThemeData(_hButton);
                _hButton = IntPtr.Zero;
            }
            if (_hComboBox != IntPtr.Zero)
            {
                CloseThemeData(_hComboBox);
                _hComboBox = IntPtr.Zero;
            }
            if (_hHeader != IntPtr.Zero)
            {
                CloseThemeData(_hHeader);
                _hHeader = IntPtr.Zero;
            }
        }

        internal void DrawComboButton(Graphics g, Rectangle rc, ButtonState state)
        {
            if (_enabled)
            {
                if (_hComboBox == IntPtr.Zero)
                    _hComboBox = OpenThemeData(_ctl.Handle, "COMBOBOX");
                if (_hComboBox != IntPtr.Zero)
                {
                    // The ButtonState argument is used only by the ControlPaint fallback below.
                    DrawItem(g, _hComboBox, 1, 
                        (int)Win32.CBXS.NORMAL, rc);
                    return;
                }
            }
            ControlPaint.DrawComboButton(g, rc, state);
        }

        internal void DrawButton(Graphics g, Rectangle rc, ButtonState state)
        {
            if (_enabled)
            {
                if (_hButton == IntPtr.Zero)
                    _hButton = OpenThemeData(_ctl.Handle, "BUTTON");
                if (_hButton != IntPtr.Zero)
                {
                    DrawItem(g, _hButton, (int)Win32.BP.PUSHBUTTON,
                        (int)Win32.PBS.NORMAL, rc);
                    return;
                }
            }
            ControlPaint.DrawButton(g, rc, state);
        }

        internal void DrawHeader(Graphics g, Rectangle rc, Brush br, 
            Border3DStyle bs, bool selected)
        {
            if (_enabled)
            {
                if (_hHeader == IntPtr.Zero)
                    _hHeader = OpenThemeData(_ctl.Handle, "HEADER");
                if (_hHeader != IntPtr.Zero)
                {
                    // Selected headers use state 2, others the normal state. A ControlDark line is
                    // then drawn along the top edge over the themed item.
                    DrawItem(	g, 
                        _hHeader, 
                        (int)Win32.L_HEADER.ITEM, 
                        selected ? 2 : (int)Win32.L_HIS.NORMAL, 
                        rc);
                    g.DrawLine(SystemPens.ControlDark, rc.X, rc.Y, rc.Right, rc.Y);
                    return;
                }
            }
            if (br != null)
                g.FillRectangle(br, rc);
            // Passing Adjust means no border is drawn, only the optional brush fill.
            if (bs != Border3DStyle.Adjust)
                Win32.DrawBorder3D(g, rc, bs);
 
        }

        void DrawItem(Graphics g, IntPtr hTheme, int part, int state, Rectangle rc)
        {
            // The owner control's whole client area is the clip.
            DrawItem(g, hTheme, part, state, rc, _ctl.ClientRectangle);
        }

        void DrawItem(Graphics g, IntPtr hTheme, int part, int state, Rectangle rc, 
            Rectangle clip)
        {
            Win32.RECT rcDraw = new Win32.RECT(rc);
            Win32.RECT rcClip = new Win32.RECT(clip);
            // GetHdc locks the Graphics until ReleaseHdc, so no GDI+ drawing on g may happen in
            // between.
            IntPtr hdc = g.GetHdc();

            // For partly transparent parts, the parent's background is painted first so it shows
            // through.
            if (IsThemeBackgroundPartiallyTransparent(hTheme, part, state))
                DrawThemeParentBackground(_ctl.Handle, hdc, ref rcDraw);

            IntPtr hr = DrawThemeBackground(
                hTheme, hdc, part, state, ref rcDraw, ref rcClip);

            g.ReleaseHdc(hdc);
            // A nonzero HRESULT means the draw failed. All handles are then closed, so the next
            // draw reopens them.
            if (hr != IntPtr.Zero)
                Close();
        }

        /// <summary>
        /// Its handle opens theme data, and its client rectangle is the default clip.
        /// </summary>
        private Control  _ctl;
        private IntPtr   _hButton;
        private IntPtr   _hComboBox;
        private IntPtr   _hHeader;
        /// <summary>
        /// True only when the library loaded and a theme is attached to controls; set once in the
        /// constructor.
        /// </summary>
        private bool     _enabled;
    }
}
