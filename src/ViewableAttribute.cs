using System;

namespace BraleLor
{
	/// <summary>
	/// Summary description for ViewableAttribute.
	/// </summary>
	public class ViewableAttribute : Attribute
	{
		/// <summary>
		/// A marker with no data; its presence on a member is all it conveys.
		/// </summary>
		public ViewableAttribute()
		{
			
		}
	}
}
