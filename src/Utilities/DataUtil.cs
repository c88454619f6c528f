/*
 * Provides null-tolerant accessors that return the first table, an indexed table or the first row
 * of a DataSet, or null when any level is missing. Also lists column names and builds small
 * string-filled test data sets.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System.Data;
	using System.Text;

	/// <summary/>
	public class DataUtil
	{

		#region Constants

		private const int DEFAULT_COLUMN_COUNT = 4;
		private const int DEFAULT_ROW_COUNT = 3;

		#endregion

		#region Methods

		/// <summary/>
		public static DataTable GetFirstDataTableFromDataSet(DataSet dataSet)
		{
			DataTable dataTable = null;
			if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0] != null)
			{
				dataTable = dataSet.Tables[0];
			}
			return dataTable;
		}

		/// <summary/>
		public static DataTable GetDataTableFromDataSet(DataSet dataSet, int tableIndex)
		{
			DataTable dataTable = null;
			// A negative tableIndex still passes the Count check, and the Tables indexer then
			// throws instead of this returning null.
			if (dataSet != null && dataSet.Tables.Count > tableIndex && dataSet.Tables[tableIndex] != null)
			{
				dataTable = dataSet.Tables[tableIndex];
			}
			return dataTable;
		}

		/// <summary/>
		public static DataRow GetFirstDataRowFromDataSet(DataSet dataSet)
		{
			DataRow dataRow = null;
			if (dataSet != null && dataSet.Tables.Count > 0 &&
				dataSet.Tables[0] != null && dataSet.Tables[0].Rows.Count > 0 && dataSet.Tables[0].Rows[0] != null)
			{
				dataRow = dataSet.Tables[0].Rows[0];
			}
			return dataRow;
		}

		/// <summary/>
		public static DataRow GetFirstDataRowFromDataTable(DataTable dataTable)
		{
			DataRow dataRow = null;
			if (dataTable != null && dataTable.Rows.Count > 0 && dataTable.Rows[0] != null)
			{
				dataRow = dataTable.Rows[0];
			}
			return dataRow;
		}

		/// <summary/>
		public static string GetTableColumnsAsString(DataTable dataTable)
		{
			StringBuilder builder = new StringBuilder();
			// Unlike the getters above, this does not guard against null. Each name is followed by
			// a line break, and a table with no columns yields an empty string.
			foreach (DataColumn column in dataTable.Columns)
			{
				builder.AppendLine(column.ColumnName);
			}

			return builder.ToString();
		}

		/// <summary/>
		public static DataSet CreateTestDataSet()
		{
			// With no arguments this builds 4 columns and 3 rows.
			return CreateTestDataSet(DEFAULT_COLUMN_COUNT, DEFAULT_ROW_COUNT);
		}

		/// <summary/>
		public static DataSet CreateTestDataSet(int columns, int rows)
		{
			DataSet dataSet = new DataSet("TestDataSet");
			DataTable dataTable = new DataTable("TestDataTable");
			dataSet.Tables.Add(dataTable);

			for (int i = 0; i < columns; i++)
			{
				// No DataType is set, so each column takes the DataColumn default of string.
				DataColumn dataCol = new DataColumn { ColumnName = "TestDataColumn_" + i };
				dataTable.Columns.Add(dataCol);
			}

			for (int i = 0; i < rows; i++)
			{
				DataRow dataRow = dataTable.NewRow();
				for (int j = 0; j < columns; j++)
				{
					// The column index comes before the row index, so column 2 of row 1 holds
					// "TestDataCell_2_1".
					dataRow[j] = "TestDataCell_" + j + "_" + i; // Spreadsheet coordinates
				}

				dataTable.Rows.Add(dataRow);
			}

			return dataSet;
		}

		/// <summary/>
		public static string GetStringFromColumn(DataRow dataRow, string columnName)
		{
			string returnString = null;

			// DBNull maps to null. A column name the row does not have throws from the row
			// indexer.
			if (dataRow[columnName] != System.DBNull.Value)
			{
				returnString = dataRow[columnName].ToString();
			}

			return returnString;
		}

		/// <summary/>
		public static string GetNonTranslatedTableColumn(string translatedColumnName)
		{
			// For example, "Name" becomes "Name_NONTRANSLATED".
			return translatedColumnName + "_NONTRANSLATED";
		}

		#endregion
	}
}
