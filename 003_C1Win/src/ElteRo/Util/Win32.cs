using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace C1.Win.ElteRo.Util
{
	/// <summary>
	/// The Windows rectangle and theme part/state values that XpTheme hands to UxTheme, and the
	/// 3-D borders drawn without a theme.
	/// </summary>
	internal class Win32
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			internal int left, top, right, bottom;

			internal RECT(Rectangle rc)
			{
				left = rc.Left;
				top = rc.Top;
				right = rc.Right;
				bottom = rc.Bottom;
			}
		}

		internal enum CBXS { NORMAL = 1 }
		internal enum BP { PUSHBUTTON = 1 }
		internal enum PBS { NORMAL = 1 }
		internal enum L_HEADER { ITEM = 1 }
		internal enum L_HIS { NORMAL = 1 }

		internal static void DrawBorder3D(Graphics g, Rectangle rc, Border3DStyle style)
		{
			ControlPaint.DrawBorder3D(g, rc, style);
		}
	}
}
