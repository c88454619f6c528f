/*
 * Converts byte arrays to and from other forms: it parses XML bytes into a DataSet, and it
 * gzip-compresses or decompresses raw bytes entirely in memory. Decompress reverses Compress, so
 * Decompress(Compress(x)) gives back x. ToDataSet reads the form that
 * DataSetExtensions.ToByteArray writes, with the schema inline.
 */
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Xml;

namespace Fenrario.Trinity.Common.Utilities.Extensions
{
    public static class ByteArrayExtensions
    {
        public static DataSet ToDataSet(this byte[] buffer)
        {
            // DTD processing is prohibited and no resolver is set, so the parser fetches no
            // external entities; a buffer that contains a DTD makes reading throw.
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            using (var ms = new MemoryStream(buffer))
            using (var reader = XmlReader.Create(ms, settings))
            {
                var dataSet = new DataSet();
                // ReadSchema takes the table structure from the schema embedded in the buffer,
                // which WriteSchema produces.
                dataSet.ReadXml(reader, XmlReadMode.ReadSchema);
                return dataSet;
            }
        }

        public static byte[] Compress(this byte[] raw)
        {
            using (var memory = new MemoryStream())
            {
                // leaveOpen is true so the gzip stream can be disposed, which writes its trailing
                // bytes, while memory stays open for ToArray below.
                using (var gzip = new GZipStream(memory,
                    CompressionMode.Compress, true))
                {
                    gzip.Write(raw, 0, raw.Length);
                }
                return memory.ToArray();
            }
        }

        public static byte[] Decompress(this byte[] compressed)
        {
            using (var gzip = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                const int size = 4096;
                var buffer = new byte[size];
                using (var memory = new MemoryStream())
                {
                    int count;
                    do
                    {
                        // Read returns 0 only at end of stream, which ends the loop; a short count
                        // in the middle is still written out.
                        count = gzip.Read(buffer, 0, size);
                        if (count > 0)
                        {
                            memory.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);
                    return memory.ToArray();
                }
            }
        }
    }
}
