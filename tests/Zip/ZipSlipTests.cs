/*
 * Tests ZipArchive against archives it writes itself and against archives written and read by
 * System.IO.Compression (aliased Sic). Most tests share one pattern: build an archive in a
 * ZipTestFolder, close it, reopen it and check entry names, contents or raw byte layout. The raw
 * layout checks use ZipTestFolder.CheckLayout. Each archive's temp folder is the scratch "tmp"
 * folder, which is why some tests can count the temp files there. One test swaps the static
 * ZipArchive.Encoding and restores it in a finally block, so later tests see the previous value.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Renvaren.IO.Zip;
using Xunit;
using Sic = System.IO.Compression;

namespace Renvaren.Tests.Zip
{
    /// <summary>What rewrites, renames, deletes and moves keep; passwords, the temp folder (also when two archives share it) and how names are written; data that is no archive.</summary>
    public class ZipSlipTests
    {
        static string[] Sorted(string[] names)
        {
            // Ordinal order keeps the expected arrays independent of culture; for example
            // "plain.txt" sorts before "über" because 'p' is less than 'ü' (U+00FC).
            return names.OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Builds an archive with the framework's writer only, so reading it tests ZipArchive
        /// against records this library did not write. Each named entry gets 100 stored text bytes.
        /// </summary>
        static void FrameworkArchive(string path, params string[] names)
        {
            using (Sic.ZipArchive sa = Sic.ZipFile.Open(path, Sic.ZipArchiveMode.Create))
            {
                foreach (string name in names)
                {
                    Sic.ZipArchiveEntry e = sa.CreateEntry(name, Sic.CompressionLevel.NoCompression);
                    // The seconds value is even, so it fits the zip format's two-second time
                    // resolution exactly and must come back unchanged.
                    e.LastWriteTime = new DateTime(2010, 3, 15, 14, 30, 44);
                    using (Stream s = e.Open())
                    {
                        s.Write(ZipTestFolder.Text(100), 0, 100);
                    }
                }
            }
        }

        [Fact]
        public void RewrittenEntryKeepsSecondsAndOpenedArchiveHasNoRootEntry()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                FrameworkArchive(f["a.zip"], "a.txt", "d/b.txt");
                ZipArchive zip = f.Open("a.zip");
                // The framework archive has no "d/" entry, yet the listing holds "d", implied by
                // "d/b.txt". Names come back with backslashes, and no empty root name appears.
                Assert.Equal(new[] { "a.txt", "d", @"d\b.txt" }, Sorted(zip.GetAllEntries()));
                // Changing the comment gives Close something to write, so the time read back after
                // reopening has gone through a rewrite by ZipArchive.
                zip.Comment = "rewrite the central directory";
                zip.Close();

                zip = f.Open("a.zip");
                Assert.Equal(new DateTime(2010, 3, 15, 14, 30, 44), zip.GetModificationTime("a.txt"));
                zip.Close();
            }
        }

        /// <summary>
        /// "b.txt" is 5 characters: one case renames it to a 30-character name and the other to a
        /// 3-character one. Its local header grows or shrinks, and every record after it must
        /// shift.
        /// </summary>
        [Theory]
        [InlineData("b-renamed-to-a-longer-name.txt")]
        [InlineData("b.t")]
        public void RenameAfterDeleteKeepsTheEntries(string name)
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                ZipArchive zip = f.Create("a.zip");
                // The deleted first entry is 200 random bytes, stored, so both later entries have
                // to move down by its whole record.
                ZipTestFolder.WriteEntry(zip, "a.txt", ZipTestFolder.Random(200, 1), "", 0);
                ZipTestFolder.WriteEntry(zip, "b.txt", ZipTestFolder.Text(300), "", 6);
                ZipTestFolder.WriteEntry(zip, "c.txt", ZipTestFolder.Text(400), "", 6);
                zip.Close();

                zip = f.Open("a.zip");
                zip.Delete("a.txt");
                zip.Move("b.txt", name);
                zip.Close();

                // Exactly two local records must lie back to back from offset 0, with the central
                // directory right after them.
                Assert.Equal(2, ZipTestFolder.CheckLayout(f["a.zip"]));
                zip = f.Open("a.zip");
                Assert.Equal(ZipTestFolder.Text(300), ZipTestFolder.ReadEntry(zip, name, ""));
                Assert.Equal(ZipTestFolder.Text(400), ZipTestFolder.ReadEntry(zip, "c.txt", ""));
                zip.Close();
            }
        }

        [Fact]
        public void NullPasswordMeansNone()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                f.Write("a.txt", ZipTestFolder.Text(1000));
                ZipArchive zip = f.Create("a.zip");
                // The cast chooses the Add overload that takes a string password; null here must
                // mean no encryption.
                zip.Add(f["a.txt"], "", (string)null, false, null);
                ZipTestFolder.WriteEntry(zip, "b.txt", ZipTestFolder.Text(50), null, 6);
                zip.Close();

                zip = f.Open("a.zip");
                // Equality with Compressed alone means no Encrypted flag was set on the entry.
                Assert.Equal(FileAttributes.Compressed, zip.GetAttributes("a.txt").Attributes);
                Assert.Equal(ZipTestFolder.Text(50), ZipTestFolder.ReadEntry(zip, "b.txt", null));
                zip.Extract("a.txt", f["out"], null, null);
                zip.Close();
                Assert.Equal(ZipTestFolder.Text(1000), File.ReadAllBytes(f["out/a.txt"]));
            }
        }

        [Fact]
        public void PasswordIsUsedOnlyForEncryptedEntries()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                ZipArchive zip = f.Create("a.zip");
                ZipTestFolder.WriteEntry(zip, "plain.txt", ZipTestFolder.Text(100), "", 6);
                ZipTestFolder.WriteEntry(zip, "secret.txt", ZipTestFolder.Text(200), "pw", 6);
                zip.Close();

                zip = f.Open("a.zip");
                // An empty name extracts every entry. The one password is given for all of them,
                // and the plain entry must still come out unchanged.
                zip.Extract("", f["out"], "pw", null);
                zip.Close();
                Assert.Equal(ZipTestFolder.Text(100), File.ReadAllBytes(f["out/plain.txt"]));
                Assert.Equal(ZipTestFolder.Text(200), File.ReadAllBytes(f["out/secret.txt"]));
            }
        }

        [Fact]
        public void TempFolderWithoutTrailingSeparatorHoldsTheTempFiles()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                // Unlike ZipTestFolder.Temp, this path has no trailing separator, yet the temp
                // files must still land inside "tmp".
                ZipArchive zip = ZipArchive.Create(f["a.zip"], true);
                zip.Temp = f["tmp"];
                ZipTestFolder.WriteEntry(zip, "a.txt", ZipTestFolder.Text(100), "", 6);
                ZipTestFolder.WriteEntry(zip, "b.txt", ZipTestFolder.Text(200), "", 6);
                // One temp file per entry written stays there while the archive is open; Close
                // must remove both.
                Assert.Equal(2, Directory.GetFiles(f["tmp"]).Length);
                zip.Close();

                Assert.Empty(Directory.GetFiles(f["tmp"]));
                zip = f.Open("a.zip");
                Assert.Equal(ZipTestFolder.Text(200), ZipTestFolder.ReadEntry(zip, "b.txt", ""));
                zip.Close();
            }
        }

        [Fact]
        public void ClosingAnArchiveKeepsTheTempFilesOfAnotherOneInTheSameFolder()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                // Both archives use the same "tmp" folder. The order of steps matters: b's temp
                // file is made after a.Update and is still needed when a closes first. So a.Close
                // must delete only its own files, which b's read-back then proves.
                ZipArchive a = f.Create("a.zip");
                ZipArchive b = f.Create("b.zip");
                ZipTestFolder.WriteEntry(a, "a1.txt", ZipTestFolder.Text(100), "", 6);
                a.Update();
                ZipTestFolder.WriteEntry(b, "b.txt", ZipTestFolder.Text(200), "", 6);
                ZipTestFolder.WriteEntry(a, "a2.txt", ZipTestFolder.Text(300), "", 6);
                a.Close();
                b.Close();

                Assert.Empty(Directory.GetFiles(f["tmp"]));
                b = f.Open("b.zip");
                Assert.Equal(ZipTestFolder.Text(200), ZipTestFolder.ReadEntry(b, "b.txt", ""));
                b.Close();
            }
        }

        [Fact]
        public void OpeningDataThatIsNoArchiveLeavesItAsItIs()
        {
            // The stream holds 100 bytes of plain text, so the constructor finds no archive
            // records and must throw without truncating or writing to the stream.
            byte[] data = ZipTestFolder.Text(100);
            MemoryStream ms = new MemoryStream();
            ms.Write(data, 0, data.Length);
            Assert.Throws<IOException>(() => new ZipArchive(ms));
            Assert.Equal(data, ms.ToArray());
        }

        [Fact]
        public void DeleteKeepsTheDataDescriptorsOfTheEntriesMoved()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                ZipArchive zip = f.Create("a.zip");
                ZipTestFolder.WriteEntry(zip, "a.txt", ZipTestFolder.Text(100), "", 6);
                // The two encrypted entries use levels 6 and 0. Where a local header has flag bit
                // 3 set, CheckLayout requires a 16-byte descriptor whose CRC matches that header's
                // CRC field.
                ZipTestFolder.WriteEntry(zip, "e.txt", ZipTestFolder.Text(200), "pw", 6);
                ZipTestFolder.WriteEntry(zip, "f.txt", ZipTestFolder.Text(300), "pw", 0);
                zip.Close();
                Assert.Equal(3, ZipTestFolder.CheckLayout(f["a.zip"]));

                zip = f.Open("a.zip");
                // Deleting the first entry moves both encrypted records. Their descriptors must
                // move with them, or CheckLayout would not find the central directory right after
                // the last record.
                zip.Delete("a.txt");
                zip.Close();

                Assert.Equal(2, ZipTestFolder.CheckLayout(f["a.zip"]));
                zip = f.Open("a.zip");
                Assert.Equal(ZipTestFolder.Text(300), ZipTestFolder.ReadEntry(zip, "f.txt", "pw"));
                zip.Close();
            }
        }

        [Fact]
        public void MoveDirectoryMovesExactlyItAndItsContents()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                ZipArchive zip = f.Create("a.zip");
                zip.CreateDirectory("a");
                // "x" is never created itself; it appears in the listing because "x\a" implies it.
                zip.CreateDirectory(@"x\a");
                zip.CreateDirectory("y");
                foreach (string name in new[] { @"a\f.txt", "ab.txt", @"x\a\f.txt", @"x\g.txt" })
                {
                    ZipTestFolder.WriteEntry(zip, name, ZipTestFolder.Text(10), "", 6);
                }
                // Matching is by whole path component: "ab.txt" shares the prefix "a" but must not
                // move. Moving "x\a" must not touch the top-level "a", which is already gone by
                // then.
                zip.Move("a", "b");
                zip.Move(@"x\a", @"y\a");
                string[] expected = { "ab.txt", "b", @"b\f.txt", "x", @"x\g.txt", "y", @"y\a", @"y\a\f.txt" };
                Assert.Equal(expected, Sorted(zip.GetAllEntries()));
                zip.Close();

                zip = f.Open("a.zip");
                Assert.Equal(expected, Sorted(zip.GetAllEntries()));
                // GetFiles returns only the files directly under "y\a", here its single moved
                // file.
                Assert.Equal(new[] { @"y\a\f.txt" }, zip.GetFiles(@"y\a"));
                zip.Close();
            }
        }

        [Fact]
        public void NamesAreWrittenWithSlashesAndDirectoriesEndInOne()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                byte[] data = f.Write("f.txt", ZipTestFolder.Text(500));
                ZipArchive zip = f.Create("a.zip");
                // Adding into "d\e" creates entries for both parent directories. The framework
                // must read them as "d/" and "d/e/", with forward slashes and a trailing slash.
                zip.Add(f["f.txt"], @"d\e", false, null);
                zip.Add(f["f.txt"], "", false, null);
                zip.Close();

                using (Sic.ZipArchive sa = Sic.ZipFile.OpenRead(f["a.zip"]))
                {
                    Assert.Equal(new[] { "d/", "d/e/", "d/e/f.txt", "f.txt" }, Sorted(sa.Entries.Select(e => e.FullName).ToArray()));
                }
                // Extraction by the framework confirms that the written names map to real paths
                // and the stored data is intact.
                Sic.ZipFile.ExtractToDirectory(f["a.zip"], f["out"]);
                Assert.Equal(data, File.ReadAllBytes(f["out/d/e/f.txt"]));
                Assert.Equal(data, File.ReadAllBytes(f["out/f.txt"]));
                zip = f.Open("a.zip");
                // GetDirectories lists only the direct subdirectory "d\e" of "d".
                Assert.Equal(new[] { @"d\e" }, zip.GetDirectories("d"));
                zip.Close();
            }
        }

        [Fact]
        public void Utf8NamesAndCommentKeepTheirByteLengths()
        {
            // Encoding is static and shared by every archive, so the old value is kept and
            // restored in finally.
            Encoding encoding = ZipArchive.Encoding;
            try
            {
                ZipArchive.Encoding = Encoding.UTF8;
                using (ZipTestFolder f = new ZipTestFolder())
                {
                    ZipArchive zip = f.Create("a.zip");
                    // In UTF-8 "über" is 4 characters but 5 bytes, and the comment "Grüße" is 5
                    // characters but 7 bytes. Name and comment lengths must be written as byte
                    // counts, or the records after them would be misread.
                    zip.CreateDirectory("über");
                    ZipTestFolder.WriteEntry(zip, @"über\ñandú.txt", ZipTestFolder.Text(100), "", 6);
                    ZipTestFolder.WriteEntry(zip, "plain.txt", ZipTestFolder.Text(200), "", 6);
                    zip.Comment = "Grüße";
                    zip.Close();

                    zip = f.Open("a.zip");
                    Assert.Equal(new[] { "plain.txt", "über", @"über\ñandú.txt" }, Sorted(zip.GetAllEntries()));
                    Assert.Equal("Grüße", zip.Comment);
                    Assert.Equal(ZipTestFolder.Text(100), ZipTestFolder.ReadEntry(zip, @"über\ñandú.txt", ""));
                    Assert.Equal(ZipTestFolder.Text(200), ZipTestFolder.ReadEntry(zip, "plain.txt", ""));
                    zip.Close();
                }
            }
            finally
            {
                ZipArchive.Encoding = encoding;
            }
        }
    }
}
