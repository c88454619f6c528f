/*
 * Reads zip archives into a list of text entries and creates zip archives from files on disk,
 * using a Chilkat Zip object held in one instance field. The component must unlock in the
 * constructor; otherwise isReady stays false, OpenInMemory returns an empty list and CreateZip
 * returns false without touching any file. OpenInMemory checks an optional decryption password and
 * copies the archive to memory. It then decodes each entry as UTF-8 text, and it throws
 * InvalidZipPasswordException for a wrong password.
 */
using System;
using System.Collections.Generic;
using Chilkat;
using Fenrario.Trinity.Common.Utilities.IO.Interfaces;

namespace Fenrario.Trinity.Common.Utilities.IO
{
    /// <summary>
    /// Thrown by OpenInMemory when a non-empty password fails verification.
    /// </summary>
    public class InvalidZipPasswordException : ApplicationException
    {
        public InvalidZipPasswordException(string message)
            : base(message)
        {
        }
    }

    public class ChilkatZipHandler : IZipHandler
    {
        private readonly Zip zip;
        /// <summary>
        /// Set only when UnlockComponent succeeds; both public methods check it and do nothing
        /// otherwise.
        /// </summary>
        private readonly bool isReady;
        
        public ChilkatZipHandler()
        {
            zip = new Zip();
            var success = zip.UnlockComponent("CHILKAT_UNLOCK_CODE_PLACEHOLDER");
            if (success)
                isReady = true;

        }

        /// <summary>
        /// Opens a physical zip file and creates a memory content
        /// </summary>
        /// <param name="fileName">The file name to open.</param>
        /// <param name="password">The password used to open the zip file. If the zip file is not password protected, the user does not need to specify a password.</param>
        /// <returns>List containing the zip content.</returns>
        public List<ZipContent> OpenInMemory(string fileName, string password = "")
        {
            var list = new List<ZipContent>();
            if (isReady)
            {
                // A file that cannot be opened yields an empty list rather than an exception.
                if (zip.OpenZip(fileName))
                {
                    try
                    {
                        // The password check runs inside the try, so the archive is closed even
                        // when it throws.
                        SetAndValidateDecryptionPassword(password);

                        // The opened archive is serialized to bytes and reopened from them, so the
                        // entries are read from memory.
                        var zipBinary = zip.WriteToMemory();  // Write to memory.
                        if (zip.OpenFromMemory(zipBinary))
                        {
                            var numEntries = zip.NumEntries;
                            for (var i = 0; i < numEntries; i++)
                            {
                                var ze = zip.GetEntryByIndex(i);

                                if (ze != null)
                                {
                                    var content = string.Empty;
                                    try
                                    {
                                        content = ze.UnzipToString(0, "utf-8");
                                    }
                                    catch (Exception)
                                    {
                                        // entries that cannot be read as text are skipped
                                    }
                                    
                                    // An entry that decodes to an empty string is left out as
                                    // well, so empty files do not appear in the list.
                                    if (!string.IsNullOrEmpty(content))
                                    {
                                        list.Add(new ZipContent(ze.FileName, ze.IsDirectory, content));
                                    }
                                    
                                }
                            }
                        }
                    }
                    finally
                    {
                        zip.CloseZip();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// A null or empty password leaves DecryptPassword unchanged and skips verification.
        /// </summary>
        private void SetAndValidateDecryptionPassword(string password)
        {
            if (!string.IsNullOrEmpty(password))
            {
                zip.DecryptPassword = password;
                if (!zip.VerifyPassword())
                {
                    throw new InvalidZipPasswordException("Invalid Zip Password");
                }
            }
        }

        /// <summary>
        /// target is passed to AppendFiles with recursion enabled; the result is true only if
        /// NewZip, AppendFiles and WriteZip all succeed.
        /// </summary>
        public bool CreateZip(string fileName, string password, string target)
        {
            var isSuccessful = false;
            
            if (isReady && zip.NewZip(fileName))
            {
                if (!string.IsNullOrEmpty(password))
                {
                    // With a password, Encryption 4 and a 256-bit key length are set together with
                    // the password.
                    zip.Encryption = 4;
                    zip.EncryptKeyLength = 256;
                    zip.EncryptPassword = password;
                }

                if (zip.AppendFiles(target, true))
                {
                    if (zip.WriteZip())
                        isSuccessful = true;
                }
            }
            return isSuccessful;
        }
    }
}
