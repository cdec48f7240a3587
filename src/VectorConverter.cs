using System;
using System.ComponentModel;

namespace BraleLor
{
	/// <summary>
	/// Let us modify Vectors in the property grid quickly by entering a
	/// 3-way expression like {1.7, -1.0, 3.3}
	/// </summary>
	class VectorConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Custom vector editor handler
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type t) 
		{
			if (t == typeof(string))
				return true;

			return base.CanConvertFrom (context, t);
		}

		/// <summary>
		/// convert from a string input in the form of "{ 1.0, 2.0, 3.0 }"
		/// into a single Vector3f object.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{ 
			if (value is string) 
			{ 
				try 
				{ 
					string v = (string) value;

					// trim off any spaces or bracket-type characters from the ends
					v = v.Trim(new char[] { '[', ']', '{', '}', '(', ')', ' ' });

					// allowed seperator chars
					char[] sep = new char[] { ',', ' ', ':', ';', 'f', 'F' };

					int x = v.IndexOfAny(sep);
					if (x != -1)
					{
						// get the portion of the string before x
						string first = v.Substring(0, x);
																   
						// trim off any seperators from the ends
						first = first.Trim(sep);

						// convert the string to a float
						float xf = Convert.ToSingle(first);

						// skip over consecutive seperators such as ", "
						int start = x + 1;
						while (start < v.Length && Array.IndexOf(sep, v[start]) != -1)
							start++;

						// look for the next sep
						int y = v.IndexOfAny(sep, start);
						
						if (y != -1) 
						{
							// Starts at x+1 rather than start, so the separators skipped above are
							// trimmed off here. For "1.7, -1.0, 3.3": x=3, y=9, second is " -1.0",
							// which becomes "-1.0".
							string second = v.Substring(x+1, y-x-1);
							second = second.Trim(sep);

							// Convert.ToSingle uses the current thread culture, not the culture
							// argument.
							float yf = Convert.ToSingle(second);

							// the remainder should be the z portion
							string third = v.Substring(y);
							// Everything after y goes to z, so extra numbers such as "1 2 3 4"
							// leave "3 4", which fails to convert.
							third = third.Trim(sep);

							float zf = Convert.ToSingle(third);

							// return the vector
							return new Vector3f(xf, yf, zf);
						}
					}
				}
				catch
				{ 
					// Any parse failure inside the try is reported as this single
					// ArgumentException.
					throw new ArgumentException("Cannot convert '" + (string) value +
						"' to type Vector3f.\nThere should be three numbers seperated by commas or spaces.");
				} 
			} 
			// Input with fewer than two separators also reaches this base call.
			return base.ConvertFrom(context, culture, value); 
		}
	}
}
