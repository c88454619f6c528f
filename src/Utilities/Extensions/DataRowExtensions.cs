/*
 * Reads typed values from a DataRow column by parsing the cell's string form with the matching
 * Parse method; parse failures and missing columns propagate to the caller. TryGetValue instead
 * casts the stored object directly and reports failure through its return value.
 */
using System;
using System.Data;

namespace Fenrario.Trinity.Common.Utilities.Extensions
{
    public static class DataRowExtensions
    {
        public static string AsStringValue(this DataRow dataRow, string columnName)
        {
            try
            {
                return dataRow[columnName].ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static int AsIntValue(this DataRow dataRow, string columnName)
        {
            // int.MinValue is returned when the cell's string form is empty, which includes
            // DBNull, whose ToString is empty.
            var result = int.MinValue;

            if (!string.IsNullOrEmpty(dataRow[columnName].ToString()))
            {
                try
                {
                    result = int.Parse(dataRow[columnName].ToString());
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return result;
        }

        public static bool AsBoolValue(this DataRow dataRow, string columnName)
        {
            try
            {
                return bool.Parse(dataRow[columnName].ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static DateTime AsDateTimeValue(this DataRow dataRow, string columnName)
        {
            try
            {
                return DateTime.Parse(dataRow[columnName].ToString());
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Returns false with default(T) when the row, its table or the column is missing, or when
        /// the cast throws InvalidCastException. An unboxing cast needs the exact stored type, so
        /// an int cell read as long returns false.
        /// </summary>
        public static bool TryGetValue<T>(this DataRow dataRow, string columnName, out T dataRowValue)
        {
            dataRowValue = default(T);
            var returnValue = false;
            try
            {
                if (dataRow != null
                && dataRow.Table != null
                && dataRow.Table.Columns.Contains(columnName))
                {
                    dataRowValue = (T)dataRow[columnName];
                    returnValue = true;
                }
            }
            catch (InvalidCastException)
            {
            }
            return returnValue;
        }

    }
}
