using System;
using System.Collections.Generic;
using System.Configuration;
using Chilkat;
using Fenrario.Trinity.Common.Utilities.IO.Interfaces;

namespace Fenrario.Trinity.Common.Utilities.IO
{
    /// <summary>
    /// Connection settings live on the Ftp2 object, and the properties pass straight through to it.
    /// Only LocalFolder is stored here.
    /// </summary>
    public class ChilkatFTPHandler : ConfigurationSection, IFTPHandler
    {
        private readonly Ftp2 ftp;

        #region Interface
        public string Hostname
        {
            get => ftp.Hostname;
            set => ftp.Hostname = value;
        }

        public string Username
        {
            get => ftp.Username;
            set => ftp.Username = value;
        }

        public string Password
        {
            get => ftp.Password;
            set => ftp.Password = value;
        }

        public string LocalFolder { get; set; }

        public int ConnectTimeout
        {
            get => ftp.ConnectTimeout;
            set => ftp.ConnectTimeout = value;
        }

        public int IdleTimeoutMs
        {
            get => ftp.IdleTimeoutMs;
            set => ftp.IdleTimeoutMs = value;
        }

        public int ReadTimeout
        {
            get => ftp.ReadTimeout;
            set => ftp.ReadTimeout = value;
        }

        public ChilkatFTPHandler()
        {
            ftp = new Ftp2();
            // Unlocking must succeed before any other Ftp2 use. If it fails, the constructor
            // throws a bare Exception.
            var lockSuccess = ftp.UnlockComponent("CHILKAT_UNLOCK_CODE_PLACEHOLDER");

            if (lockSuccess)
            {
                ftp.Hostname = Hostname;
                ftp.Username = Username;
                ftp.Password = Password;
                ftp.ConnectTimeout = ConnectTimeout;
                ftp.IdleTimeoutMs = IdleTimeoutMs;
                ftp.ReadTimeout = ReadTimeout;
                // Active mode is forced, so the server opens the data connection back to this
                // machine. A firewall or NAT between them can block listings and downloads.
                ftp.Passive = false;
            }
            else
            {
                throw new Exception();
            }
        }

        public void CD(string directory)
        {
            ThrowLastFtpErrorIfFalse(ftp.ChangeRemoteDir(directory));
        }

        /// <summary>
        /// Returns the names of all files (no directories or symbolic links)
        /// in the current remote directory.
        /// </summary>
        /// <returns>Returns a list of strings with the names of the files.
        /// </returns>
        public List<string> Dir()
        {
            var list = new List<string>();
            // ListPattern is shared state. Each Dir overload overwrites it and leaves it set for
            // later calls.
            ftp.ListPattern = "*.*";
            try
            {
                // Reading NumFilesAndDirs fetches the listing. A negative value means failure,
                // with details in LastErrorText.
                var nFiles = ftp.NumFilesAndDirs;
                if (nFiles < 0)
                    throw new ApplicationException(ftp.LastErrorText);

                if (nFiles > 0)
                {
                    for (var i = 0; i < nFiles; i++)
                    {
                        // Indexes refer to the listing just fetched. Directories and symbolic
                        // links are skipped.
                        if (!ftp.GetIsDirectory(i) && !ftp.GetIsSymbolicLink(i))
                        {
                            var filename = ftp.GetFilename(i);
                            if (!String.IsNullOrEmpty(filename))
                            {
                                list.Add(filename);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
            return list;
        }
        
        public List<FtpFileInformation> Dir(string listPattern)
        {
            var list = new List<FtpFileInformation>();
            ftp.ListPattern = listPattern;
            var nFiles = ftp.NumFilesAndDirs;
            if (nFiles < 0)
                throw new ApplicationException(ftp.LastErrorText);

            if (nFiles > 0)
            {
                for (var i = 0; i < nFiles; i++)
                {
                    if (!ftp.GetIsDirectory(i) && !ftp.GetIsSymbolicLink(i))
                    {
                        var info = new FtpFileInformation();
                        info.Name = ftp.GetFilename(i);

                        // Only null names are skipped here. Dir() also drops empty names.
                        if (info.Name != null)
                        {
                            info.Length = ftp.GetSize(i);
                            info.CreatedTimeStamp = ftp.GetCreateTime(i);
                            info.LastModifiedTimeStamp = ftp.GetLastModifiedTime(i);
                            list.Add(info);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Download a specific file from an FTP site. The last navigated 
        /// FTP folder will be used to download the file.
        /// </summary>
        /// <param name="remoteFilename">Specify the name of the file to be downloaded</param>
        /// <param name="resumeDownload">Specify whether the download should resume from 
        /// the end of the file in the event that the transfer was interrupted before it 
        /// finished in a prior operation or explicitly set to true</param>
        public void Get(string remoteFilename, bool resumeDownload = false)
        {
            // LocalFolder must be set first. A null folder makes CreateDirectory throw
            // ArgumentNullException.
            Get(remoteFilename, LocalFolder, resumeDownload);
        }

        /// <summary>
        /// Download a specific file from an FTP site. The last navigated 
        /// FTP folder will be used to download the file.
        /// </summary>
        /// <param name="remoteFilename">Specify the name of the file to be downloaded.</param>
        /// <param name="localFolder">Specify the local file system folder where file will be downloaded.</param>
        /// <param name="resumeDownload">Specify whether the download should resume from 
        /// the end of the file in the event that the transfer was interrupted before it 
        /// finished in a prior operation or explicitly set to true.</param>
        public void Get(string remoteFilename, string localFolder, bool resumeDownload = false)
        {
            FileUtil.CreateDirectoryIfNotExists(localFolder);
            // RestartNext is reset in finally so the flag never carries over to a later transfer,
            // even when GetFile throws.
            ftp.RestartNext = resumeDownload;
            try
            {
                // The local file keeps the remote file's name inside localFolder.
                var localFilename = System.IO.Path.Combine(localFolder, remoteFilename);
                ThrowLastFtpErrorIfFalse(ftp.GetFile(remoteFilename, localFilename));
            }
            finally
            {
                ftp.RestartNext = false;
            }
        }

        /// <summary>
        /// This turns Chilkat's false results into FtpException carrying LastErrorText.
        /// </summary>
        private void ThrowLastFtpErrorIfFalse(bool ftpOperationResult)
        {
            if (!ftpOperationResult)
            {
                throw new FtpException(ftp.LastErrorText);
            }
        }

        public void Open(string hostname, string username, string password)
        {
            // The new settings stay on the Ftp2 object, so a later parameterless Open reuses them.
            Hostname = hostname;
            Username = username;
            Password = password;
            Open();
        }

        public void Close()
        {
            ThrowLastFtpErrorIfFalse(ftp.Disconnect());
        }

        public void Open()
        {
            ThrowLastFtpErrorIfFalse(ftp.Connect());
        }
        #endregion
    }
}
