/*
 * Static file helpers: they replace characters the platform forbids in names, launch a file with a
 * new process, read whole files into memory, compare two files byte by byte from chosen offsets,
 * and split a file at a byte position into two new files. FileCompare and SplitTextFile open their
 * own streams and release them before returning. SplitTextFile writes its two parts through
 * WriteFileStreamToFile and relies on the shared input stream's position advancing between the two
 * calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Fenrario.Trinity.Common.Utilities.Extensions;


namespace Fenrario.Trinity.Common.Utilities.IO
{
    public class FileUtil
    {
        /// <summary>
        /// Names a file and the byte offset where comparison starts. Only when both offsets are
        /// negative does FileCompare compare from offset 0 with a length check; the default 0
        /// counts as an explicit offset.
        /// </summary>
        public struct FileToCompare
        {
            public string FileName;
            public long StartIndex;
        }

        public static string ReplaceInvalidFileNameChars(string fileName, string replacement)
        {
            // Escaping the invalid characters lets them sit inside one regex character class, so
            // each occurrence is replaced on its own; for example, on Windows "a:b?.txt" with "_"
            // becomes "a_b_.txt".
            var invalid = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            var stringPattern = string.Format("[{0}]", invalid);
            return Regex.Replace(fileName, stringPattern, replacement);
        }

        public static string ReplaceInvalidPathChars(string path, string replacement)
        {
            // Same approach with the invalid path character set, which does not include separators
            // such as backslash, so those are kept.
            var invalid = Regex.Escape(new string(Path.GetInvalidPathChars()));
            var stringPattern = string.Format("[{0}]", invalid);
            return Regex.Replace(path, stringPattern, replacement);
        }

        public static void OpenFileInNewProcess(string fileName)
        {
            var openWithEditor = new Process
                                     {
                                         StartInfo = { FileName = fileName }
                                     };
            // The process is started and not waited for, so the call returns at once.
            openWithEditor.Start();
        }
        
        public static MemoryStream ReadBinaryFileFromFileSystemAsMemoryStream(FileInfo localFile)
        {
            // A null result from the byte-array reader makes the MemoryStream constructor throw
            // ArgumentNullException.
            return new MemoryStream(ReadBinaryFileFromFileSystemAsByteArray(localFile));
        }

        public static byte[] ReadBinaryFileFromFileSystemAsByteArray(FileInfo localFile)
        {
            // Returns null, not an empty array, when the FileInfo is null or its file does not
            // exist; Exists reflects the FileInfo's cached state.
            if (localFile != null && localFile.Exists)
            {
                var fullname = localFile.FullName;

                try
                {
                    return File.ReadAllBytes(fullname);
                }
                catch (IOException)
                {
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the two files from their StartIndex offsets; a negative blockSize compares up
        /// to the longer file's length.
        /// </summary>
        public static bool FileCompare(FileToCompare file1, FileToCompare file2, long blockSize = -1)
        {
            // Identical name strings return true without opening the files, even when the offsets
            // differ.
            if (file1.FileName == file2.FileName)
            {
                return true;
            }

            using (FileStream file1Stream = new FileStream(file1.FileName, FileMode.Open, FileAccess.Read), file2Stream = new FileStream(file2.FileName, FileMode.Open, FileAccess.Read))
            {
                // An explicit block must fit in both files from their offsets; for example, a
                // 100-byte file with StartIndex 40 allows at most 60 bytes.
                if (blockSize > -1)
                {
                    if (blockSize > file1Stream.Length - file1.StartIndex)
                    {
                        throw new ArgumentOutOfRangeException("Comparison of " + blockSize + " bytes from specified startindex in file '" + file1.FileName + "' is not possible, because it would exceed the end of the file.");
                    }

                    if (blockSize > file2Stream.Length - file2.StartIndex)
                    {
                        throw new ArgumentOutOfRangeException("Comparison of " + blockSize + " bytes from specified startindex in file '" + file2.FileName + "' is not possible, because it would exceed the end of the file.");
                    }
                }
                else
                {
                    // Every negative blockSize lands here and becomes the longer length, so
                    // reading stops at end of file instead.
                    blockSize = blockSize < 0 ? Math.Max(file1Stream.Length, file2Stream.Length) : blockSize;
                }

                // If either offset is non-negative, the lengths need not match and only the
                // offsets are range-checked. If both are negative, files of different length are
                // reported unequal at once.
                if (file1.StartIndex > -1 || file2.StartIndex > -1)
                {
                    if (file1.StartIndex > file1Stream.Length || file2.StartIndex > file2Stream.Length)
                    {
                        throw new IndexOutOfRangeException("Specified StartIndex is invalid. StartIndex must be less than file size.");
                    }
                }
                else if (file1Stream.Length != file2Stream.Length)
                {
                    file1Stream.Close();
                    file2Stream.Close();
                    return false;
                }

                // endIndex is measured in file1's positions; for example, StartIndex 10 and
                // blockSize 5 stop after byte 14 has been read.
                var endIndex = Math.Max(file1.StartIndex, 0) + blockSize;
                file1Stream.Position = Math.Max(file1.StartIndex, 0);
                file2Stream.Position = Math.Max(file2.StartIndex, 0);
                int byte1;
                int byte2;
                bool filesEqual;
                do
                {
                    byte1 = file1Stream.ReadByte();
                    byte2 = file2Stream.ReadByte();
                    // ReadByte returns -1 at end of file, so if one file ends first, -1 differs
                    // from the other byte and the result is false; if both end together, the loop
                    // ends as equal.
                    filesEqual = byte1 == byte2;
                }
                while (filesEqual && file1Stream.Position < endIndex && byte1 != -1 && byte2 != -1);
                file1Stream.Close();
                file2Stream.Close();
                return filesEqual;
            }
        }

        /// <summary>
        /// Splits an input file into two individual output files.
        /// The splitting is based on an exact position in the specified source file.
        /// </summary>
        /// <param name="inputFile">Source file to be split into two output files.</param>
        /// <param name="destFile1">First output file. This file will receive all data starting at position 0 in the input file to the specified position.</param>
        /// <param name="destFile2">Second output file. This file will receive all data starting at the specified position in the input file to the end of the input file.</param>
        /// <param name="position">Exact position where the input file will be divided between.</param>
        public static void SplitTextFile(string inputFile, string destFile1, string destFile2, int position)
        {
            // The destinations must differ and must not exist yet; these checks run before the
            // input is opened, so nothing is written when they fail.
            if (destFile1 == destFile2)
            {
                throw new ArgumentException("Splitting the file into the same destination file is not possible. Two different destination file names must be specified.");
            }

            if (File.Exists(destFile1))
            {
                throw new ArgumentException("A destination file of the name '" + destFile1 + "' already exists.");
            }

            if (File.Exists(destFile2))
            {
                throw new ArgumentException("A destination file of the name '" + destFile2 + "' already exists.");
            }

            using (FileStream inputFileStream = new FileStream(inputFile, FileMode.Open, FileAccess.Read))
            {
                var inputLength = inputFileStream.Length;
                // position may equal the input length, which produces an empty second file.
                if (position < 0 || position > inputLength)
                {
                    throw new ArgumentOutOfRangeException(string.Format("The specified position is outside the boundaries of the input file '{0}' (0-{1}).", inputFile, inputLength));
                }

                var readFileLength = position;
                byte[] bytes;

                // The first call reads position bytes from offset 0 and leaves the stream there;
                // the second call reads the rest.
                var bytesRead = WriteFileStreamToFile(destFile1, inputFileStream, readFileLength, out bytes);

                // The rest is sized from the bytes actually read; for example, a 1000-byte input
                // split at 300 writes 300 bytes and then 700.
                readFileLength = (int)(inputLength - bytesRead);

                bytesRead = WriteFileStreamToFile(destFile2, inputFileStream, readFileLength, out bytes);

                inputFileStream.Close();
            }
        }

        /// <summary>
        /// Makes one Read call for up to bufferSize bytes and writes what it got to a new file,
        /// failing if destFile exists; it returns the count read, which can be less than requested.
        /// </summary>
        private static int WriteFileStreamToFile(string destFile, FileStream fileStreamReader, int bufferSize,
                                                 out byte[] bytes)
        {
            bytes = new byte[bufferSize];

            int readFileLength;
            using (var destFileStream = new FileStream(destFile, FileMode.CreateNew))
            {
                readFileLength = fileStreamReader.Read(bytes, 0, bufferSize);
                destFileStream.Write(bytes, 0, readFileLength);
                destFileStream.Close();
            }
            return readFileLength;
        }
        
        public static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(path);
            }
        }


    }
}
