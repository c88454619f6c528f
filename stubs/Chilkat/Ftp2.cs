// Stand-in for Chilkat's Ftp2 class: only the members ChilkatFTPHandler uses. Chilkat's licence
// check stays in force: UnlockComponent accepts no code, and, as with a component that was never
// unlocked, every operation fails. No FTP transfer is done here.
using System;

namespace Chilkat
{
    public class Ftp2
    {
        private const string NOT_UNLOCKED = "The component is not unlocked.";

        public string Hostname { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int ConnectTimeout { get; set; }
        public int IdleTimeoutMs { get; set; }
        public int ReadTimeout { get; set; }
        public bool Passive { get; set; }
        public bool RestartNext { get; set; }
        public string ListPattern { get; set; }

        public string LastErrorText { get; private set; } = string.Empty;

        public int NumFilesAndDirs => Fail(-1);

        public bool UnlockComponent(string unlockCode) => Fail(false);

        public bool Connect() => Fail(false);

        public bool Disconnect() => Fail(false);

        public bool ChangeRemoteDir(string remoteDir) => Fail(false);

        public bool GetFile(string remoteFilename, string localFilename) => Fail(false);

        public bool GetIsDirectory(int index) => Fail(false);

        public bool GetIsSymbolicLink(int index) => Fail(false);

        public string GetFilename(int index) => Fail<string>(null);

        public int GetSize(int index) => Fail(-1);

        public DateTime GetCreateTime(int index) => Fail(DateTime.MinValue);

        public DateTime GetLastModifiedTime(int index) => Fail(DateTime.MinValue);

        private T Fail<T>(T failure)
        {
            LastErrorText = NOT_UNLOCKED;
            return failure;
        }
    }
}
