/*
 * Holds one remote file's name, size, creation time and modification time, as returned by an FTP
 * directory listing.
 */
using System;

namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public class FtpFileInformation
    {
        public string Name { get; set; }
        public int Length { get; set; }
        public DateTime CreatedTimeStamp { get; set; }
        public DateTime LastModifiedTimeStamp { get; set; }
    }
}
