// Stand-in for ExcelDataReader.DataSet's AsDataSet extension (namespace ExcelDataReader): not the vendor's code; builds a DataSet, a table a sheet, from the reader.
using System.Data;
using System.Runtime.CompilerServices;
using System.Text;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        // ExcelDataReader asks for code page 1252, which Unity's runtime has and .NET has only once its provider is registered.
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterCodePages() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

        public static DataSet AsDataSet(this IExcelDataReader reader)
        {
            var set = new DataSet();
            reader.Reset();
            do
            {
                var table = new DataTable(reader.Name);
                while (reader.Read())
                {
                    for (int c = table.Columns.Count; c < reader.FieldCount; c++)
                    {
                        table.Columns.Add("Column" + c, typeof(object));
                    }
                    var row = table.NewRow();
                    for (int c = 0; c < reader.FieldCount; c++)
                    {
                        row[c] = reader.GetValue(c) ?? System.DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
                set.Tables.Add(table);
            }
            while (reader.NextResult());
            return set;
        }
    }
}
