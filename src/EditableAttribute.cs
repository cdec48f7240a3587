using System;

namespace BraleLor
{
	/// <summary>
	/// Summary description for EditableAttribute.
	/// </summary>
	public class EditableAttribute : Attribute
	{
		/// <summary>
		/// A marker with no data; Translate uses it to tag its X, Y and Z properties.
		/// </summary>
		public EditableAttribute()
		{
			
		}
	}
}
