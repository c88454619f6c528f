/*
 * Carries one archive entry's name, directory flag and content; the content is typed as object,
 * and the zip handler stores decoded text in it.
 */
namespace Fenrario.Trinity.Common.Utilities.IO.Interfaces
{
    public class ZipContent
    {
        public string FileName { get; set; }
        public bool IsDirectory { get; set; }
        public object FileContent { get; set; }
        
        public ZipContent(string fileName, bool isDirectory, object fileContent)
        {
            FileName = fileName;
            IsDirectory = isDirectory;
            FileContent = fileContent;
        }
    }
}
