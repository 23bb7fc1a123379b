using System;
using Android.Text;

namespace MileLia.Droid.ViewController
{
	/// <summary>
	/// Rejects a second separator and limits digits after the first '.' or ','. Returning null
	/// keeps the input, and returning "" discards it.
	/// </summary>
	public class DecimalDigitsInputFilter : Java.Lang.Object, Android.Text.IInputFilter
	{
		readonly int DecimalDigits;

		public DecimalDigitsInputFilter(int decimalDigits)
		{
			DecimalDigits = decimalDigits;
		}

		#region IInputFilter implementation
		public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			// Find decimal point if any
			int dotPos = -1;
			int len = dest.Length();
			for (int i = 0; i < len; i++)
			{
				char c = dest.CharAt(i);
				if (c == '.' || c == ',')
				{
					dotPos = i;
					break;
				}
			}
			// if a decimal point is found
			if (dotPos >= 0)
			{
				// Filter out if new input is decimal point
				if (source.Equals(new Java.Lang.String(".")) || source.Equals(new Java.Lang.String(",")))
					return new Java.Lang.String("");
				
				// Disallow input past decimal digit limits
				if (dend <= dotPos)
					return null;
				// Counts characters after the separator. With DecimalDigits 2, "1.2" (dotPos 1,
				// len 3) still accepts a digit, but "1.23" (len 4) rejects one.
				if (len - dotPos > DecimalDigits)
					return new Java.Lang.String("");
			}
			return null;
		}
		#endregion
	}
}
