// Stand-in for Chilkat's ZipEntry class: only the members ChilkatZipHandler uses. The stand-in
// Zip never hands one out, since it is never unlocked.
namespace Chilkat
{
    public class ZipEntry
    {
        public string FileName { get; set; }
        public bool IsDirectory { get; set; }

        public string UnzipToString(int lineEndingBehavior, string srcCharset) => null;
    }
}
