/*
 * Tests DataUtil lookups on its generated data, the byte and gzip round trip of a DataSet, and
 * typed reads of DataRow values.
 */
using System;
using System.Data;
using Fenrario.Trinity.Common.Utilities;
using Fenrario.Trinity.Common.Utilities.Extensions;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class DataTests
    {
        [Fact]
        public void DataUtilFindsTablesRowsAndCellsNullSafe()
        {
            // The default set holds one table, TestDataTable, with four columns and three rows.
            // Each cell reads TestDataCell_column_row, so row 0, column 2 is TestDataCell_2_0.
            var dataSet = DataUtil.CreateTestDataSet();
            var table = DataUtil.GetFirstDataTableFromDataSet(dataSet);

            Assert.Same(table, DataUtil.GetDataTableFromDataSet(dataSet, 0));
            // An index past the last table gives null rather than throwing.
            Assert.Null(DataUtil.GetDataTableFromDataSet(dataSet, 1));
            Assert.Equal("TestDataCell_2_0", DataUtil.GetFirstDataRowFromDataSet(dataSet)[2]);
            Assert.Same(table.Rows[0], DataUtil.GetFirstDataRowFromDataTable(table));
            Assert.Equal(3, table.Rows.Count);
            var nl = Environment.NewLine;
            // Every column name is followed by a newline, the last one included.
            Assert.Equal($"TestDataColumn_0{nl}TestDataColumn_1{nl}TestDataColumn_2{nl}TestDataColumn_3{nl}", DataUtil.GetTableColumnsAsString(table));
            Assert.Equal("Status_NONTRANSLATED", DataUtil.GetNonTranslatedTableColumn("Status"));

            // A null set, a set without tables and a table without rows each give null instead of
            // throwing.
            Assert.Null(DataUtil.GetFirstDataTableFromDataSet(null));
            Assert.Null(DataUtil.GetFirstDataRowFromDataSet(new DataSet()));
            Assert.Null(DataUtil.GetFirstDataRowFromDataTable(new DataTable()));
        }

        [Fact]
        public void GetStringFromColumnGivesNullForDBNull()
        {
            var row = DataUtil.GetFirstDataRowFromDataSet(DataUtil.CreateTestDataSet(1, 1));

            Assert.Equal("TestDataCell_0_0", DataUtil.GetStringFromColumn(row, "TestDataColumn_0"));
            row[0] = DBNull.Value;
            // DBNull reads back as null, not as an empty string.
            Assert.Null(DataUtil.GetStringFromColumn(row, "TestDataColumn_0"));
        }

        [Fact]
        public void DataSetSurvivesXmlBytesAndGzip()
        {
            var bytes = DataUtil.CreateTestDataSet().ToByteArray();

            // The set goes to XML bytes, through gzip and back, and becomes a DataSet again. The
            // last row's last cell must survive the trip.
            var dataSet = bytes.Compress().Decompress().ToDataSet();

            Assert.Equal("TestDataCell_3_2", dataSet.Tables["TestDataTable"].Rows[2]["TestDataColumn_3"]);
            Assert.NotEqual(bytes, bytes.Compress());
        }

        [Fact]
        public void DataRowValuesAreReadAsTheirTypes()
        {
            var table = new DataTable();
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("Text");
            table.Columns.Add("When", typeof(DateTime));
            var when = new DateTime(2026, 12, 14, 10, 30, 0);
            var row = table.Rows.Add(42, "True", when);
            var empty = table.Rows.Add(DBNull.Value, "", when);

            Assert.Equal("42", row.AsStringValue("Count"));
            Assert.Equal(42, row.AsIntValue("Count"));
            // A DBNull integer reads as int.MinValue, so a stored int.MinValue looks the same.
            Assert.Equal(int.MinValue, empty.AsIntValue("Count"));
            // The text "True" in a string column is parsed as true.
            Assert.True(row.AsBoolValue("Text"));
            Assert.Equal(when, row.AsDateTimeValue("When"));

            Assert.True(row.TryGetValue("Count", out int count));
            Assert.Equal(42, count);
            Assert.False(row.TryGetValue("Missing", out int _));
            // Reading an int column as a string fails and leaves the out value null, so
            // TryGetValue does not convert between types.
            Assert.False(row.TryGetValue("Count", out string text));
            Assert.Null(text);
        }
    }
}
