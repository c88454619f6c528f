// Stand-in for Chilkat's Zip class: only the members ChilkatZipHandler uses. Chilkat's licence
// check stays in force: UnlockComponent accepts no code, and, as with a component that was never
// unlocked, every operation fails. No archive is read or written here.
namespace Chilkat
{
    public class Zip
    {
        public string DecryptPassword { get; set; }
        public int Encryption { get; set; }
        public int EncryptKeyLength { get; set; }
        public string EncryptPassword { get; set; }

        public int NumEntries => -1;

        public bool UnlockComponent(string unlockCode) => false;

        public bool OpenZip(string zipPath) => false;

        public bool OpenFromMemory(byte[] zipData) => false;

        public byte[] WriteToMemory() => null;

        public ZipEntry GetEntryByIndex(int index) => null;

        public bool VerifyPassword() => false;

        public bool NewZip(string zipPath) => false;

        public bool AppendFiles(string filePattern, bool recurse) => false;

        public bool WriteZip() => false;

        public void CloseZip()
        {
        }
    }
}
