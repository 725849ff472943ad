/*
 * Round-trips files through the archive class and checks listing, attributes, CRCs, extraction,
 * edits, passwords, progress and corruption. ZipTestFolder provides a scratch folder with paths by
 * indexer, file writes that return the bytes written (these are the expected contents), repeatable
 * Text and seeded Random data, CRC and read helpers, and Create and Open for archives inside the
 * folder. Under the alias Sic, the framework's own compression classes read and write archives for
 * the interop tests, which check that forward slash names map to the archive's backslash paths.
 * Each archive is closed before its file is reopened or inspected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Renvaren.IO.Zip;
using Xunit;
using Sic = System.IO.Compression;

namespace Renvaren.Tests.Zip
{
    /// <summary>What the archive does: add, list, entry info, extract, edit, password, progress, errors.</summary>
    public class ZipArchiveTests
    {
        /// <summary>
        /// Ordinal ordering makes the comparisons independent of culture and of the order in which
        /// the archive lists its entries.
        /// </summary>
        static string[] Sorted(IEnumerable<string> names)
        {
            return names.OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void FolderTreeAndStoredFileRoundTrip()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
                {
                    { @"tree\text.txt", f.Write("src/text.txt", ZipTestFolder.Text(40000)) },
                    { @"tree\random.bin", f.Write("src/random.bin", ZipTestFolder.Random(70000, 1)) },
                    { @"tree\zeros.bin", f.Write("src/zeros.bin", new byte[100000]) },
                    { @"tree\empty.txt", f.Write("src/empty.txt", new byte[0]) },
                    { @"tree\sub\nested.txt", f.Write("src/sub/nested.txt", ZipTestFolder.Text(300)) },
                    { "plain.txt", f.Write("plain.txt", ZipTestFolder.Text(5000)) },
                };
                // The src folder goes under "tree" at level 6, and plain.txt goes at the root at
                // level 0, which stores it.
                ZipArchive zip = f.Create("a.zip");
                zip.Add(f["src"], "tree", false, 6, null);
                zip.Add(f["plain.txt"], "", false, 0, null);
                zip.Close();

                zip = f.Open("a.zip");
                // Archive paths use backslashes, and GetFileSystemEntries lists the folders and
                // files of one level together.
                Assert.Equal(new[] { "plain.txt", "tree" }, Sorted(zip.GetFileSystemEntries("")));
                Assert.Equal(new[] { @"tree\sub" }, zip.GetDirectories("tree"));
                Assert.Equal(new[] { @"tree\empty.txt", @"tree\random.bin", @"tree\text.txt", @"tree\zeros.bin" }, Sorted(zip.GetFiles("tree")));
                Assert.Equal(new[] { @"tree\sub\nested.txt" }, zip.GetFiles(@"tree\sub", "*.txt"));
                Assert.True(zip.GetAttributes(@"tree\sub").Attributes.HasFlag(FileAttributes.Directory));
                ZipFileAttributes stored = zip.GetAttributes("plain.txt");
                // A stored entry is flagged Archive only, and its compressed size equals its size.
                Assert.Equal(FileAttributes.Archive, stored.Attributes);
                Assert.Equal(stored.Size, stored.CompressedSize);
                ZipFileAttributes zeros = zip.GetAttributes(@"tree\zeros.bin");
                // 100000 zero bytes compress to less than 1000, and the entry is flagged
                // Compressed.
                Assert.Equal(FileAttributes.Compressed, zeros.Attributes);
                Assert.Equal(100000u, zeros.Size);
                Assert.True(zeros.CompressedSize < 1000);
                // The entry's time must be the recent write of the source file, within 5 minutes
                // of now.
                Assert.True(Math.Abs((zip.GetModificationTime("plain.txt") - DateTime.Now).TotalMinutes) < 5);
                foreach (KeyValuePair<string, byte[]> file in files)
                {
                    // Every entry, the empty one included, must carry the CRC computed from its
                    // bytes.
                    Assert.Equal(ZipTestFolder.Crc(file.Value), zip.GetCrc(file.Key));
                }
                // An empty source name extracts the whole archive, folders included.
                zip.Extract("", f["out"], null);
                zip.Close();
                foreach (KeyValuePair<string, byte[]> file in files)
                {
                    // Backslashes become '/' to find each extracted file on disk.
                    Assert.Equal(file.Value, File.ReadAllBytes(f["out/" + file.Key.Replace('\\', '/')]));
                }
            }
        }

        [Fact]
        public void ArchiveWrittenHereOpensWithTheFramework()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                byte[] text = f.Write("a.txt", ZipTestFolder.Text(30000));
                byte[] random = f.Write("b.bin", ZipTestFolder.Random(3000, 2));
                ZipArchive zip = f.Create("a.zip");
                // Level 9 deflates and level 0 stores; the framework must read both.
                zip.Add(f["a.txt"], "", false, 9, null);
                zip.Add(f["b.bin"], "", false, 0, null);
                zip.Close();

                using (Sic.ZipArchive sa = Sic.ZipFile.OpenRead(f["a.zip"]))
                {
                    Assert.Equal(new[] { "a.txt", "b.bin" }, Sorted(sa.Entries.Select(e => e.FullName)));
                    Assert.Equal(text, ZipTestFolder.ReadAll(sa.GetEntry("a.txt").Open()));
                    Assert.Equal(random, ZipTestFolder.ReadAll(sa.GetEntry("b.bin").Open()));
                }
            }
        }

        [Fact]
        public void ArchiveWrittenByTheFrameworkOpensHere()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                byte[] text = ZipTestFolder.Text(50000);
                byte[] random = ZipTestFolder.Random(20000, 3);
                using (Sic.ZipArchive sa = Sic.ZipFile.Open(f["a.zip"], Sic.ZipArchiveMode.Create))
                {
                    using (Stream s = sa.CreateEntry("x.txt", Sic.CompressionLevel.Optimal).Open())
                    {
                        s.Write(text, 0, text.Length);
                    }
                    // The framework writes the name with '/', and the archive must list it as
                    // sub\y.bin.
                    using (Stream s = sa.CreateEntry("sub/y.bin", Sic.CompressionLevel.NoCompression).Open())
                    {
                        s.Write(random, 0, random.Length);
                    }
                }

                ZipArchive zip = f.Open("a.zip");
                Assert.Equal(new[] { @"sub\y.bin" }, zip.GetFiles("sub"));
                Assert.Equal(ZipTestFolder.Crc(text), zip.GetCrc("x.txt"));
                zip.Extract("", f["out"], null);
                zip.Close();
                Assert.Equal(text, File.ReadAllBytes(f["out/x.txt"]));
                Assert.Equal(random, File.ReadAllBytes(f["out/sub/y.bin"]));
            }
        }

        [Fact]
        public void EditsFromCodeShowAfterReopen()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                ZipArchive zip = f.Create("a.zip");
                // The levels passed are -1, 6 and 0, so the edits below act on entries written in
                // each of these ways.
                ZipTestFolder.WriteEntry(zip, "a.txt", ZipTestFolder.Text(100), "", -1);
                ZipTestFolder.WriteEntry(zip, "b.txt", ZipTestFolder.Text(200), "", 6);
                ZipTestFolder.WriteEntry(zip, "c.txt", ZipTestFolder.Text(300), "", 0);
                zip.Close();

                zip = f.Open("a.zip");
                byte[] d = ZipTestFolder.Random(5000, 4);
                byte[] c = ZipTestFolder.Random(700, 5);
                zip.Move("a.txt", "renamed.txt");
                zip.Delete("b.txt");
                // Replace overwrites c.txt and Add creates d.txt; a second Add with the same name
                // must throw IOException.
                using (ZipStream zs = zip.OpenFile("c.txt", ZipFileMode.Replace))
                {
                    zs.Write(c, 0, c.Length);
                }
                using (ZipStream zs = zip.OpenFile("d.txt", ZipFileMode.Add))
                {
                    zs.Write(d, 0, d.Length);
                }
                Assert.Throws<IOException>(() => zip.OpenFile("d.txt", ZipFileMode.Add));
                zip.Comment = "edited";
                zip.Close();

                // The layout check must return 3, the same count as the entries listed after the
                // archive is reopened.
                Assert.Equal(3, ZipTestFolder.CheckLayout(f["a.zip"]));
                zip = f.Open("a.zip");
                Assert.Equal(new[] { "c.txt", "d.txt", "renamed.txt" }, Sorted(zip.GetFileSystemEntries("")));
                Assert.Equal("edited", zip.Comment);
                // The moved entry keeps its text, while c.txt and d.txt hold the new random bytes.
                Assert.Equal(ZipTestFolder.Text(100), ZipTestFolder.ReadEntry(zip, "renamed.txt", ""));
                Assert.Equal(c, ZipTestFolder.ReadEntry(zip, "c.txt", ""));
                Assert.Equal(d, ZipTestFolder.ReadEntry(zip, "d.txt", ""));
                zip.Close();
            }
        }

        [Fact]
        public void AutoUpdateWritesOnStreamCloseAndCloseFinishesOpenStreams()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                MemoryStream ms = new MemoryStream();
                // With AutoUpdate set, changes are written into ms as each stream closes. That is
                // why the ToArray snapshot, taken before Close, already holds a.txt.
                ZipArchive zip = new ZipArchive(ms);
                zip.Temp = f.Temp;
                zip.AutoUpdate = true;
                ZipTestFolder.WriteEntry(zip, "a.txt", ZipTestFolder.Text(1000), "", 6);
                using (Sic.ZipArchive sa = new Sic.ZipArchive(new MemoryStream(ms.ToArray())))
                {
                    Assert.Equal(ZipTestFolder.Text(1000), ZipTestFolder.ReadAll(sa.GetEntry("a.txt").Open()));
                }
                // This stream is never closed, so zip.Close has to finish it and write b.txt.
                ZipStream open = zip.OpenFile("b.txt", ZipFileMode.Add);
                open.Write(new byte[] { 1, 2, 3 }, 0, 3);
                zip.Close();
                using (Sic.ZipArchive sa = new Sic.ZipArchive(new MemoryStream(ms.ToArray())))
                {
                    Assert.Equal(new byte[] { 1, 2, 3 }, ZipTestFolder.ReadAll(sa.GetEntry("b.txt").Open()));
                }
            }
        }

        [Fact]
        public void WithAutoUpdateTwoWriteStreamsOpenAtOnceAreBothWritten()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                ZipArchive zip = f.Create("a.zip");
                zip.AutoUpdate = true;
                ZipTestFolder.WriteEntry(zip, "a.txt", ZipTestFolder.Text(1000), "", 6);
                // Both Add streams are open at once and written in turn. Each one is written when
                // it closes, and a.txt must stay intact.
                ZipStream one = zip.OpenFile("one.txt", ZipFileMode.Add);
                ZipStream two = zip.OpenFile("two.txt", ZipFileMode.Add);
                one.Write(ZipTestFolder.Text(300), 0, 300);
                two.Write(ZipTestFolder.Text(500), 0, 500);
                one.Close();
                two.Close();
                zip.Close();

                Assert.Equal(3, ZipTestFolder.CheckLayout(f["a.zip"]));
                zip = f.Open("a.zip");
                Assert.Equal(ZipTestFolder.Text(1000), ZipTestFolder.ReadEntry(zip, "a.txt", ""));
                Assert.Equal(ZipTestFolder.Text(300), ZipTestFolder.ReadEntry(zip, "one.txt", ""));
                Assert.Equal(ZipTestFolder.Text(500), ZipTestFolder.ReadEntry(zip, "two.txt", ""));
                zip.Close();
            }
        }

        [Fact]
        public void PasswordProtectedEntryNeedsItsPassword()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                byte[] secret = f.Write("secret.txt", ZipTestFolder.Text(20000));
                f.Write("stored.txt", ZipTestFolder.Text(300));
                ZipArchive zip = f.Create("a.zip");
                // The secret entry is deflated and stored.txt is stored, both with the same
                // password.
                zip.Add(f["secret.txt"], "", "pass word", false, 6, null);
                zip.Add(f["stored.txt"], "", "pass word", false, 0, null);
                zip.Close();

                zip = f.Open("a.zip");
                // A password-protected deflated entry reports both Encrypted and Compressed.
                Assert.Equal(FileAttributes.Encrypted | FileAttributes.Compressed, zip.GetAttributes("secret.txt").Attributes);
                Assert.Equal(secret, ZipTestFolder.ReadEntry(zip, "secret.txt", "pass word"));
                // A wrong password fails the check byte; 1 in 256 passes it, and then the CRC check.
                int refused = 0;
                foreach (string wrong in new[] { "pass", "word", "Pass word" })
                {
                    // Each wrong password must throw one of the two exception types; a wrong
                    // password that passes the check byte fails as corrupt.
                    IOException e = Assert.ThrowsAny<IOException>(() => zip.Extract("stored.txt", f["bad"], wrong, null));
                    Assert.True(e is InvalidPasswordException || e is ArchiveCorruptedException);
                    refused += e is InvalidPasswordException ? 1 : 0;
                }
                // At least one of the three must be caught as a wrong password.
                Assert.True(refused > 0);
                string asked = null;
                // Extracting without a password raises PasswordRequired with the entry's name, and
                // the handler supplies the password.
                zip.PasswordRequired += delegate(object sender, PasswordEventArgs args)
                {
                    asked = args.Name;
                    args.Password = "pass word";
                };
                zip.Extract("secret.txt", f["out"], null);
                zip.Close();
                Assert.Equal("secret.txt", asked);
                Assert.Equal(secret, File.ReadAllBytes(f["out/secret.txt"]));
            }
        }

        [Fact]
        public void ProgressReaches100ForEachFile()
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                f.Write("src/big.bin", ZipTestFolder.Random(50000, 6));
                f.Write("src/small.txt", ZipTestFolder.Text(10));
                Dictionary<string, List<int>> added = new Dictionary<string, List<int>>();
                Dictionary<string, List<int>> extracted = new Dictionary<string, List<int>>();
                ZipArchive zip = f.Create("a.zip");
                // The callback receives the archive, the entry name and a percentage, and Record
                // collects the percentages per name.
                zip.Add(f["src"], "d", false, (archive, name, percent) => Record(added, zip, archive, name, percent));
                zip.Close();
                zip = f.Open("a.zip");
                // The lambda captures the variable zip, which Open has reassigned, so Record
                // compares against the archive that is extracting.
                zip.Extract("d", f["out"], (archive, name, percent) => Record(extracted, zip, archive, name, percent));
                zip.Close();

                foreach (Dictionary<string, List<int>> seen in new[] { added, extracted })
                {
                    // Adding and extracting must both report each file under "d\", compared after
                    // the leading backslash is removed.
                    Assert.Equal(new[] { @"d\big.bin", @"d\small.txt" }, Sorted(seen.Keys));
                    // The 50000-byte file must report more than once, and the last report for
                    // every file must be 100.
                    Assert.True(seen[@"d\big.bin"].Count > 1);
                    Assert.All(seen.Values, p => Assert.Equal(100, p.Last()));
                }
            }
        }

        static void Record(Dictionary<string, List<int>> seen, ZipArchive zip, ZipArchive archive, string name, int percent)
        {
            Assert.Same(zip, archive);
            // Names may arrive with a leading backslash; removing it makes the add and extract
            // keys match.
            name = name.TrimStart('\\');
            if (!seen.ContainsKey(name))
            {
                seen[name] = new List<int>();
            }
            seen[name].Add(percent);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(6)]
        public void FlippedDataByteIsReportedCorrupt(int level)
        {
            using (ZipTestFolder f = new ZipTestFolder())
            {
                f.Write("a.txt", ZipTestFolder.Text(5000));
                ZipArchive zip = f.Create("a.zip");
                // Level 0 stores the entry and level 6 deflates it; a flipped bit must be caught
                // in both.
                zip.Add(f["a.txt"], "", false, level, null);
                zip.Close();

                byte[] bytes = File.ReadAllBytes(f["a.zip"]);
                // Offset 18 of the first local file header holds the entry's compressed size, read
                // little-endian.
                uint compSize = BitConverter.ToUInt32(bytes, 18);
                // The local header is 30 fixed bytes plus the 5 bytes of "a.txt", so when there is
                // no extra field the data starts at 35. Flipping bit 0x10 halfway through the data
                // changes one byte: for a stored size of 5000 that byte is at 2535.
                bytes[30 + 5 + compSize / 2] ^= 0x10;
                File.WriteAllBytes(f["a.zip"], bytes);

                zip = f.Open("a.zip");
                // The damaged entry must fail with ArchiveCorruptedException and must not be
                // extracted as though it were intact.
                Assert.Throws<ArchiveCorruptedException>(() => zip.Extract("a.txt", f["out"], null));
                zip.Close();
            }
        }
    }
}
