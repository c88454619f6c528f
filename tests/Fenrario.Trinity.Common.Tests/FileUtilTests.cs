/*
 * Tests FileUtil name cleaning, file reads, byte comparison, text splitting, directory creation
 * and opening a file in a new process. xUnit builds a new instance for each test, so every test
 * gets its own temporary folder. Dispose deletes that folder with its contents.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Fenrario.Trinity.Common.Utilities.IO;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class FileUtilTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteFile(string name, string content)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// The tests pass StartIndex -1 to compare whole files.
        /// </summary>
        private static FileUtil.FileToCompare At(string fileName, long startIndex = -1)
        {
            return new FileUtil.FileToCompare { FileName = fileName, StartIndex = startIndex };
        }

        [Fact]
        public void InvalidCharactersAreReplaced()
        {
            // '/' is not allowed in a file name and '\0' is not allowed in a path, so each one
            // becomes "_".
            Assert.Equal("a_b", FileUtil.ReplaceInvalidFileNameChars("a/b", "_"));
            Assert.Equal("a_b", FileUtil.ReplaceInvalidPathChars("a\0b", "_"));
        }

        [Fact]
        public void FilesAreReadAsBytesOrStream()
        {
            var file = new FileInfo(WriteFile("data.bin", "abc"));

            Assert.Equal(new byte[] { 97, 98, 99 }, FileUtil.ReadBinaryFileFromFileSystemAsByteArray(file));
            Assert.Equal(3, FileUtil.ReadBinaryFileFromFileSystemAsMemoryStream(file).Length);
            // A missing file gives null rather than throwing.
            Assert.Null(FileUtil.ReadBinaryFileFromFileSystemAsByteArray(new FileInfo(Path.Combine(folder, "missing"))));
        }

        [Fact]
        public void FileCompareComparesWholeFilesToTheLastByte()
        {
            var abc = WriteFile("abc", "abc");

            Assert.True(FileUtil.FileCompare(At(abc), At(WriteFile("abc2", "abc"))));
            Assert.False(FileUtil.FileCompare(At(abc), At(WriteFile("abd", "abd"))));
            // A file that matches the start of a longer file still counts as different.
            Assert.False(FileUtil.FileCompare(At(abc), At(WriteFile("abcd", "abcd"))));
            // Without StartIndex the field keeps 0 instead of -1, and abc against the longer abcd
            // is still expected to differ.
            Assert.False(FileUtil.FileCompare(new FileUtil.FileToCompare { FileName = abc }, new FileUtil.FileToCompare { FileName = Path.Combine(folder, "abcd") }));
        }

        [Fact]
        public void FileCompareReadsAFileThatAnotherReaderHoldsOpen()
        {
            var abc = WriteFile("abc", "abc");

            // Another handle holds the file open for reading, so FileCompare must open it for
            // reading only.
            using (new FileStream(abc, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.True(FileUtil.FileCompare(At(abc), At(WriteFile("abc2", "abc"))));
            }
        }

        [Fact]
        public void FileCompareComparesABlockFromStartIndexes()
        {
            var first = WriteFile("first", "xabcx");
            var second = WriteFile("second", "yyabcz");

            // From index 1, "xabcx" gives "abc", and from index 2, "yyabcz" gives "abc", so 3
            // bytes match. A length of 4 compares "abcx" with "abcz", and a length of 5 runs past
            // the end of the first file and throws.
            Assert.True(FileUtil.FileCompare(At(first, 1), At(second, 2), 3));
            Assert.False(FileUtil.FileCompare(At(first, 1), At(second, 2), 4));
            Assert.Throws<ArgumentOutOfRangeException>(() => FileUtil.FileCompare(At(first, 1), At(second, 2), 5));
        }

        [Fact]
        public void SplitTextFileSplitsAtThePositionAndRefusesBadDestinations()
        {
            var input = WriteFile("input.txt", "abcdef");
            var part1 = Path.Combine(folder, "part1.txt");
            var part2 = Path.Combine(folder, "part2.txt");

            // The same path for both parts is refused, and so is a split position beyond the
            // input's 6 characters.
            Assert.Throws<ArgumentException>(() => FileUtil.SplitTextFile(input, part1, part1, 2));
            Assert.Throws<ArgumentOutOfRangeException>(() => FileUtil.SplitTextFile(input, part1, part2, 7));
            using (new FileStream(input, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                FileUtil.SplitTextFile(input, part1, part2, 2);
            }

            // The characters before position 2 go to the first part and the rest go to the second.
            Assert.Equal("ab", File.ReadAllText(part1));
            Assert.Equal("cdef", File.ReadAllText(part2));
            // part1 now exists, so a destination that already exists is refused.
            Assert.Throws<ArgumentException>(() => FileUtil.SplitTextFile(input, part1, Path.Combine(folder, "part3.txt"), 2));
        }

        [Fact]
        public void CreateDirectoryIfNotExistsCreatesOnce()
        {
            var path = Path.Combine(folder, "sub", "dir");

            FileUtil.CreateDirectoryIfNotExists(path);
            FileUtil.CreateDirectoryIfNotExists(path);

            Assert.True(Directory.Exists(path));
        }

        [Fact]
        public void OpenFileInNewProcessStartsTheFile()
        {
            var mark = Path.Combine(folder, "mark");
            // The shell script creates the mark file and is made executable so that the new
            // process can run it. This step needs /bin/sh and chmod.
            var script = WriteFile("mark.sh", "#!/bin/sh\ntouch '" + mark + "'\n");
            Process.Start("chmod", "+x " + script).WaitForExit();

            FileUtil.OpenFileInNewProcess(script);

            // The process runs on its own, so the test waits up to about 5 s for the mark to
            // appear.
            for (var i = 0; i < 50 && !File.Exists(mark); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(mark));
        }
    }
}
