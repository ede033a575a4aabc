/*
 * Each test gets its own random temp folder, created in the constructor and deleted with all
 * contents in Dispose. Archives are read and written with SharpZipLib directly, so the checks do
 * not go through ZipArchiver itself.
 */
using System;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class ZipArchiverTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public ZipArchiverTests()
    {
        Directory.CreateDirectory(root);
    }

    public void Dispose()
    {
        Directory.Delete(root, true);
    }

    private static string[] EntryNames(string archive)
    {
        using (var zip = new ZipFile(archive))
        {
            // Sorting makes the comparison independent of entry order in the archive.
            return zip.Cast<ZipEntry>().Select(entry => entry.Name).OrderBy(name => name).ToArray();
        }
    }

    private static void WriteArchive(string archive, string entryName, string text)
    {
        // Disposing the stream finishes the archive and closes the file, so it is complete before
        // the test reads it.
        using (var zip = new ZipOutputStream(File.Create(archive)))
        {
            zip.PutNextEntry(new ZipEntry(entryName));
            byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
            zip.Write(data, 0, data.Length);
        }
    }

    [Fact]
    public void CompressDirectoryPacksOnlyItsOwnFilesAndCompressFileOne()
    {
        string source = Path.Combine(root, "source");
        Directory.CreateDirectory(Path.Combine(source, "sub"));
        File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
        File.WriteAllText(Path.Combine(source, "b.txt"), "beta");
        File.WriteAllText(Path.Combine(source, "sub", "c.txt"), "gamma");

        string folderArchive = Path.Combine(root, "folder.zip");
        ZipArchiver.CompressDirectory(source, folderArchive, 9);
        // sub/c.txt is missing, so subfolders are not packed, and entry names carry no folder
        // prefix.
        Assert.Equal(new[] { "a.txt", "b.txt" }, EntryNames(folderArchive));

        string fileArchive = Path.Combine(root, "file.zip");
        ZipArchiver.CompressFile(Path.Combine(source, "b.txt"), fileArchive, 0);
        // A single file is stored under its bare file name.
        Assert.Equal(new[] { "b.txt" }, EntryNames(fileArchive));
    }

    [Fact]
    public void ExtractArchiveMakesFoldersOverwritesAndRefusesEscapes()
    {
        string output = Path.Combine(root, "out") + Path.DirectorySeparatorChar;
        string nested = Path.Combine(output, "x", "y", "z.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(nested));
        // An existing file holding old must be replaced by the extracted content.
        File.WriteAllText(nested, "old");
        string archive = Path.Combine(root, "nested.zip");
        // The slash-separated entry name must create folders x and y under the output folder.
        WriteArchive(archive, "x/y/z.txt", "new");
        ZipArchiver.ExtractArchive(archive, output);
        Assert.Equal("new", File.ReadAllText(nested));

        string escape = Path.Combine(root, "escape.zip");
        WriteArchive(escape, "../evil.txt", "bad");
        Assert.Throws<IOException>(() => ZipArchiver.ExtractArchive(escape, output));
        // ../evil.txt would land in root, one level above the output folder. Extraction must throw
        // IOException and leave no such file.
        Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
    }
}
