/*
 * Builds zip archives from a folder's top-level files or from one file, and extracts an archive
 * into a folder, through SharpZipLib streams. The packing methods copy each file through a
 * 4096-byte buffer and hand any exception to ErrorReporter with a message fetched through
 * StringDecryptor, without rethrowing. Extraction lets exceptions propagate and passes every
 * directory and file path through ResolveEntryPath before writing to disk.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

internal sealed class ZipArchiver
{
    public ZipArchiver()
    {
    }

    /// <summary>
    /// Packs only the files directly inside SourceDir and skips subfolders. Entries are named by
    /// file name alone, so the archive is flat. CompressionLevel goes straight to SetLevel: 0
    /// stores, 9 packs tightest.
    /// </summary>
    public static void CompressDirectory(string SourceDir, string CompressedFilepath, int CompressionLevel)
    {
        try
        {
            string[] Files = Directory.GetFiles(SourceDir);

            using (ZipOutputStream ZipSourceFile = new ZipOutputStream(File.Create(CompressedFilepath)))
            {
                ZipSourceFile.SetLevel(CompressionLevel);
                byte[] InBuffer = new byte[4096];

                foreach (string Filename in Files)
                {
                    ZipEntry Entry = new ZipEntry(Path.GetFileName(Filename));

                    // Entries get the current time, not the source file's time.
                    Entry.DateTime = DateTime.Now;

                    ZipSourceFile.PutNextEntry(Entry);

                    using (FileStream SourceStream = File.OpenRead(Filename))
                    {
                        int Read;

                        // The final zero-length read is written too, which adds nothing to the
                        // entry.
                        do
                        {
                            Read = SourceStream.Read(InBuffer, 0, InBuffer.Length);
                            ZipSourceFile.Write(InBuffer, 0, Read);
                        } while (Read > 0);
                    }
                }

                ZipSourceFile.Finish();
                ZipSourceFile.Close();
            }
        }
        catch (Exception ex)
        {
            ErrorReporter.ShowThrowAssertion(ex, StringDecryptor.DecryptString(-1158418027));
        }
    }

    /// <summary>
    /// Produces an archive with one entry named by the file's name alone; CompressionLevel works as
    /// in CompressDirectory.
    /// </summary>
    public static void CompressFile(string Filename, string CompressedFilepath, int CompressionLevel)
    {
        try
        {
            using (ZipOutputStream ZipSourceFile = new ZipOutputStream(File.Create(CompressedFilepath)))
            {
                ZipSourceFile.SetLevel(CompressionLevel);
                byte[] InBuffer = new byte[4096];


                ZipEntry Entry = new ZipEntry(Path.GetFileName(Filename));

                Entry.DateTime = DateTime.Now;

                ZipSourceFile.PutNextEntry(Entry);

                using (FileStream SourceStream = File.OpenRead(Filename))
                {
                    int Read;

                    do
                    {
                        Read = SourceStream.Read(InBuffer, 0, InBuffer.Length);
                        ZipSourceFile.Write(InBuffer, 0, Read);
                    } while (Read > 0);
                }

                ZipSourceFile.Finish();
                ZipSourceFile.Close();
            }
        }
        catch (Exception ex)
        {
            ErrorReporter.ShowThrowAssertion(ex, StringDecryptor.DecryptString(-1158418045));
        }
    }

    /// <summary>
    /// Turns an entry path into a full path and throws IOException when it resolves outside the
    /// base, as "../x" does. OutputDir is joined by plain concatenation, so it needs its trailing
    /// separator: "out/" with "a/b.txt" gives out/a/b.txt under the current directory. An empty
    /// OutputDir means the current directory.
    /// </summary>
    private static string ResolveEntryPath(string OutputDir, string EntryPath)
    {
        string BaseDir = Path.GetFullPath(string.IsNullOrEmpty(OutputDir) ? "." : OutputDir);
        // With the separator added, a sibling such as /data2 cannot pass the prefix test against
        // base /data.
        if (string.IsNullOrEmpty(OutputDir) && !BaseDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
        {
            BaseDir += Path.DirectorySeparatorChar;
        }
        string Target = Path.GetFullPath(OutputDir + EntryPath);
        // The prefix test ignores case.
        if (!Target.StartsWith(BaseDir, StringComparison.OrdinalIgnoreCase))
        {
            throw new IOException("Archive entry is outside the output directory: " + EntryPath);
        }
        return Target;
    }

    /// <summary>
    /// Prints each entry name, creates its directories and writes its data, overwriting existing
    /// files; errors are not caught here.
    /// </summary>
    public static void ExtractArchive(string FilePath, string OutputDir)
    {
        string OutputFile;

        using (ZipInputStream ZipInputStream = new ZipInputStream(File.OpenRead(FilePath)))
        {
            ZipEntry Entry;
            while ((Entry = ZipInputStream.GetNextEntry()) != null)
            {
                Console.WriteLine(Entry.Name);

                string DirectoryName = Path.GetDirectoryName(Entry.Name);
                string FileName = Path.GetFileName(Entry.Name);

                // For entry "a/b.txt" this creates folder a before the file is written.
                if (DirectoryName.Length > 0)
                {
                    Directory.CreateDirectory(ResolveEntryPath(OutputDir, DirectoryName));
                }

                // Names ending in a separator are directory entries with an empty file name, so no
                // file is written.
                if (FileName != String.Empty)
                {
                    OutputFile = ResolveEntryPath(OutputDir, Entry.Name);

                    using (FileStream Stream = File.Create(OutputFile))
                    {
                        int Size = 2048;
                        byte[] Data = new byte[2048];

                        // Reads the current entry's data until Read returns 0 at its end.
                        while (true)
                        {
                            Size = ZipInputStream.Read(Data, 0, Data.Length);

                            if (Size > 0)
                            {
                                Stream.Write(Data, 0, Size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
