using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Fenrario.Trinity.Common.Configuration
{
    /// <summary>
    /// Reads and writes T as XML; encrypted files hold the XML protected by DPAPI for the local
    /// machine. A missing file reads as a new T.
    /// </summary>
    internal static class ConfigFileXml<T> where T : new()
    {
        internal static T Read(FileInfo file, bool decrypt = false)
        {
            if (!file.Exists)
            {
                return new T();
            }

            var bytes = File.ReadAllBytes(file.FullName);
            if (decrypt)
            {
                bytes = ProtectedData.Unprotect(bytes, null, DataProtectionScope.LocalMachine);
            }

            using (var stream = new MemoryStream(bytes))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        internal static void Write(T config, FileInfo file, bool encrypt)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, config);
                var bytes = stream.ToArray();
                if (encrypt)
                {
                    bytes = ProtectedData.Protect(bytes, null, DataProtectionScope.LocalMachine);
                }

                File.WriteAllBytes(file.FullName, bytes);
            }
        }
    }
}
