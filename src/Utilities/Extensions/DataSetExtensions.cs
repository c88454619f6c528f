/*
 * Serializes a DataSet to XML bytes with the schema written inline, the form that
 * ByteArrayExtensions.ToDataSet reads back with ReadSchema.
 */
using System.Data;
using System.IO;

namespace Fenrario.Trinity.Common.Utilities.Extensions
{
    public static class DataSetExtensions
    {
        public static byte[] ToByteArray(this DataSet dataSet)
        {
            using (var stream = new MemoryStream())
            {
                dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
                return stream.ToArray();
            }
        }
    }
}
