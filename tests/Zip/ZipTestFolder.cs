using System;
using System.IO;
using System.Text;
using Renvaren.IO.Zip;
using Xunit;

namespace Renvaren.Tests.Zip
{
    /// <summary>A scratch folder for one test (with its own temp folder for the archives), and checks on archive bytes.</summary>
    public sealed class ZipTestFolder : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "ziptest-" + Guid.NewGuid().ToString("N"));

        public ZipTestFolder()
        {
            Directory.CreateDirectory(Path.Combine(Root, "tmp"));
        }

        /// <summary>Full path of a file or folder in the scratch folder ('/' separated).</summary>
        public string this[string name] { get { return Path.Combine(Root, name); } }

        /// <summary>The archive's temp folder, with the trailing separator the archive expects.</summary>
        public string Temp { get { return this["tmp"] + "/"; } }

        public ZipArchive Create(string name)
        {
            ZipArchive zip = ZipArchive.Create(this[name], true);
            zip.Temp = Temp;
            return zip;
        }

        public ZipArchive Open(string name)
        {
            ZipArchive zip = ZipArchive.Open(this[name]);
            zip.Temp = Temp;
            return zip;
        }

        /// <summary>Writes a file (creating its folder) and returns its bytes.</summary>
        public byte[] Write(string name, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(this[name]));
            File.WriteAllBytes(this[name], data);
            return data;
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }

        public static byte[] Text(int size)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; sb.Length < size; i++)
            {
                sb.Append("line ").Append(i % 97).Append(": the quick brown fox jumps over the lazy dog\n");
            }
            return Encoding.ASCII.GetBytes(sb.ToString(0, size));
        }

        public static byte[] Random(int size, int seed)
        {
            byte[] data = new byte[size];
            new Random(seed).NextBytes(data);
            return data;
        }

        public static void WriteEntry(ZipArchive zip, string name, byte[] data, string password, int level)
        {
            using (ZipStream zs = zip.OpenFile(name, ZipFileMode.AddReplace, password, level))
            {
                zs.Write(data, 0, data.Length);
            }
        }

        public static byte[] ReadEntry(ZipArchive zip, string name, string password)
        {
            using (ZipStream zs = zip.OpenFile(name, ZipFileMode.Extract, password))
            {
                return ReadAll(zs);
            }
        }

        public static byte[] ReadAll(Stream s)
        {
            MemoryStream ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        /// <summary>CRC-32 (the zip one) of data.</summary>
        public static int Crc(byte[] data)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                {
                    c = (c >> 1) ^ (0xEDB88320 & (uint)-(int)(c & 1));
                }
            }
            return (int)~c;
        }

        /// <summary>
        /// Walks the local records from the start of the archive: header, name, extra field, data and,
        /// with flag bit 3, a 16-byte data descriptor; the central directory must start right after
        /// the last one. Returns the number of entries walked.
        /// </summary>
        public static int CheckLayout(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            int p = 0;
            int n = 0;
            while (U32(b, p) == 0x04034b50)
            {
                int flags = U16(b, p + 6);
                uint crc = U32(b, p + 14);
                p += 30 + U16(b, p + 26) + U16(b, p + 28) + (int)U32(b, p + 18);
                if ((flags & 8) != 0)
                {
                    Assert.Equal(0x08074b50u, U32(b, p));
                    Assert.Equal(crc, U32(b, p + 4));
                    p += 16;
                }
                n++;
            }
            Assert.Equal(0x02014b50u, U32(b, p));
            return n;
        }

        static int U16(byte[] b, int p)
        {
            return b[p] | b[p + 1] << 8;
        }

        static uint U32(byte[] b, int p)
        {
            return (uint)(U16(b, p) | U16(b, p + 2) << 16);
        }
    }
}
