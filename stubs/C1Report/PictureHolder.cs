// Stand-in for the report component's picture wrapper (C1.Win.C1Report.Util.PictureHolder): an image or none.
using System.Drawing;

namespace C1.Win.C1Report.Util
{
	public class PictureHolder
	{
		public Image Image { get; set; }
		public bool IsEmpty { get { return Image == null; } }
	}
}
