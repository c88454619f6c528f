/*
 * Builds and parses binding paths of the form Cells[name].Value, so "Price" maps to
 * "Cells[Price].Value" and back.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	/// <summary/>
	public class BindingUtil
	{
		/// <summary/>
		public static string GetCellValuePropertyPathFromColumnName(string columnName)
		{
			return "Cells[" + columnName + "].Value";
		}

		/// <summary/>
		public static string GetColumnNameFromCellValuePropertyPath(string path)
		{
			if (path.StartsWith("Cells["))
			{
				// Keeps only the text before the first ']', so a column name that contains ']'
				// comes back cut short.
				return path.Replace("Cells[", "").Split(']')[0];
			}
			else
			{
				return path;
			}
		}
	}
}
