/*
 * FTP client contract: open a connection, change directory, list entries, download files into a
 * local folder, then close.
 */
using System.Collections.Generic;

namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public interface IFTPHandler
    {

        string Hostname { get; set; }

	    string LocalFolder { get; set; }

	    void CD(string directory);

	    List<string> Dir();

        /// <summary>
        /// The pattern overload returns file details rather than plain names.
        /// </summary>
        List<FtpFileInformation> Dir(string listPattern);

	    void Get(string file, bool resumeDownload = false);

        void Get(string file, string localFolder, bool resumeDownload = false);

        void Open();

        void Open(string hostname, string username, string password);

        void Close();
    }
}
