using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MileLia.Droid.Utilities
{
	/// <summary>
	/// One CSV record; LineText holds the last text written for it.
	/// </summary>
	public class CsvRow : List<string>
	{
		public string LineText { get; set; }
	}

	/// <summary>
	/// Writes rows as comma-separated lines using the StreamWriter's encoding and newline.
	/// </summary>
	public class CsvFileWriter : StreamWriter
	{
		public CsvFileWriter(Stream stream) : base(stream) { }

		public CsvFileWriter(string filename) : base(filename) { }


		/// <summary>
		/// A null value in the row throws on IndexOfAny; an empty row writes an empty line.
		/// </summary>
		public void WriteRow(CsvRow row)
		{
			StringBuilder builder = new StringBuilder();
			bool firstColumn = true;
			foreach (string value in row)
			{
				// Add separator if this isn't the first value
				if (!firstColumn)
					builder.Append(',');
				// Implement special handling for values that contain comma or quote
				// Enclose in quotes and double up any double quotes
				if (value.IndexOfAny(new char[] { '"', ',' }) != -1)
					builder.AppendFormat("\"{0}\"", value.Replace("\"", "\"\""));
				else
					builder.Append(value);
				// Only values holding a comma or quote are quoted, e.g. a"b becomes "a""b"; values
				// with line breaks are written as they are.
				firstColumn = false;
			}

			// Set data in Row
			row.LineText = builder.ToString();

			// Append row to output file
			WriteLine(row.LineText);
		}
	}
}
