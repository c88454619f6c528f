/*
 * Reads a password-protected zip into memory, and creates one from a file name, password and
 * target.
 */
using System.Collections.Generic;

namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public interface IZipHandler
    {
        List<ZipContent> OpenInMemory(string fileName, string password);

        bool CreateZip(string fileName, string password, string target);
    }
}
