using System;

namespace C1.Win.ElteRo
{
	public partial struct HitTestInfo
	{
		/// <summary>
		/// Tests a point in client pixels against the owner's rulers, sections and fields. With
		/// nothing hit, the section and the field are -1.
		/// </summary>
		internal HitTestInfo(ElteRo owner, int x, int y)
		{
			this = new HitTestInfo();
			_owner = owner;
			_sec = _fld = -1;
			TestPoint(x, y);
		}
	}
}
