/*
 * Checks that ZipStream reads and writes plain raw deflate data, interchangeable with the
 * framework's DeflateStream. One direction writes with ZipStream at several levels and buffer
 * sizes, then inflates with DeflateStream and reads back with ZipStream. The other direction reads
 * DeflateStream output through ZipStream. A fixed zlib byte sequence also checks ZipStream's CRC
 * and Position after a read.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Renvaren.IO.Zip;
using Xunit;

namespace Renvaren.Tests.Zip
{
    /// <summary>ZipStream as a plain raw-deflate stream, against the framework's DeflateStream both ways.</summary>
    public class ZipStreamTests
    {
        /// <summary>Text, random bytes and zeros in turn: several blocks and more than the 32K window.</summary>
        static byte[] Data(int size)
        {
            // Seeding with the size gives the same data on every run for each size.
            Random rnd = new Random(size);
            string[] words = { "deflate", "window", "stream", "zip", "entry", "block", " ", ".\r\n" };
            MemoryStream ms = new MemoryStream();
            while (ms.Length < size)
            {
                StringBuilder sb = new StringBuilder();
                while (sb.Length < 20000)
                    sb.Append(words[rnd.Next(words.Length)]);
                byte[] text = Encoding.ASCII.GetBytes(sb.ToString());
                byte[] random = new byte[7000];
                rnd.NextBytes(random);
                ms.Write(text, 0, text.Length);
                ms.Write(random, 0, random.Length);
                ms.Write(new byte[15000], 0, 15000);
            }
            // Each round adds at least 20000 text bytes, 7000 random and 15000 zero bytes;
            // trimming cuts the result to exactly size. Size 160 keeps only text, and size 0 skips
            // the loop and returns an empty array.
            ms.SetLength(size);
            return ms.ToArray();
        }

        static byte[] ReadAll(Stream s, int count = int.MaxValue)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buf = new byte[4099];
            int n;
            // The Min keeps the last read from going past count. Reading a stream that has been
            // flushed but not closed must stop at the flushed bytes, since no end marker follows
            // them yet.
            while (ms.Length < count && (n = s.Read(buf, 0, (int)Math.Min(buf.Length, count - ms.Length))) > 0)
                ms.Write(buf, 0, n);
            return ms.ToArray();
        }

        static byte[] Inflate(byte[] packed, int count = int.MaxValue)
        {
            using (DeflateStream ds = new DeflateStream(new MemoryStream(packed), CompressionMode.Decompress))
                return ReadAll(ds, count);
        }

        [Theory]
        [InlineData(0, 65536, 200000)]  // stored blocks
        [InlineData(1, 65536, 200000)]  // fast, no lazy matching
        [InlineData(6, 1000, 200000)]   // lazy matching; the output buffer fills inside blocks
        [InlineData(9, 65536, 200000)]  // longest hash chains
        [InlineData(6, 65536, 160)]     // a short stream: blocks with the static trees
        [InlineData(6, 65536, 0)]       // nothing written
        public void ZipStreamOutputInflatesWithDeflateStreamAndReadsBack(int level, int bufferSize, int size)
        {
            byte[] data = Data(size);
            int half = size / 2;
            MemoryStream packed = new MemoryStream();
            ZipStream zs = new ZipStream(packed, "data", ZipStreamMode.Write, level, "", -1, true, bufferSize);
            // Chunks of 7001 bytes: for half = 100000 there are 14 full chunks and a last one of
            // 1986 bytes.
            for (int i = 0; i < half; i += 7001)
                zs.Write(data, i, Math.Min(7001, half - i));

            // A sync flush puts out everything written so far: it inflates before the stream is closed.
            zs.Flush();
            // The partial inflate check is skipped for stored output and for empty input.
            if (level != 0 && size != 0)
                Assert.Equal(data.Take(half).ToArray(), Inflate(packed.ToArray(), half));

            zs.Write(data, half, size - half);
            zs.Close();
            byte[] bytes = packed.ToArray();

            Assert.Equal(data, Inflate(bytes));
            Assert.Equal(data, ReadAll(new ZipStream(new MemoryStream(bytes), "data", ZipStreamMode.Read)));
            // Stored blocks add headers, so the output is larger than the input. At other levels,
            // inputs above 1000 bytes must at least halve.
            if (level == 0)
                Assert.True(bytes.Length > size);
            else if (size > 1000)
                Assert.True(bytes.Length < size / 2, "compressed to " + bytes.Length);
        }

        [Fact]
        public void ZlibRawStreamEndingAtTheEndOfItsInputReadsToItsEnd()
        {
            // zlib's raw deflate (level 6, window bits -15) of "hello hello hello": its last code ends in the last byte.
            byte[] packed = { 0xCB, 0x48, 0xCD, 0xC9, 0xC9, 0x57, 0xC8, 0x40, 0x90, 0x00 };
            ZipStream zs = new ZipStream(new MemoryStream(packed), "data", ZipStreamMode.Read);
            Assert.Equal("hello hello hello", Encoding.ASCII.GetString(ReadAll(zs)));
            // The CRC covers the 17 uncompressed bytes, and Position counts uncompressed bytes
            // read, not packed ones.
            Assert.Equal(unchecked((int)0xE5F98880), zs.Crc);
            Assert.Equal(17, zs.Position);
        }

        [Theory]
        [InlineData(CompressionLevel.NoCompression)]
        [InlineData(CompressionLevel.Fastest)]
        [InlineData(CompressionLevel.Optimal)]
        public void DeflateStreamOutputReadsBackThroughZipStream(CompressionLevel level)
        {
            byte[] data = Data(200000);
            MemoryStream packed = new MemoryStream();
            using (DeflateStream ds = new DeflateStream(packed, level, true))
            {
                ds.Write(data, 0, 90000);
                // The mid-stream flush puts a sync point at 90000 bytes that ZipStream must read
                // across.
                ds.Flush();
                ds.Write(data, 90000, data.Length - 90000);
            }
            packed.Position = 0;

            ZipStream zs = new ZipStream(packed, "data", ZipStreamMode.Read);
            Assert.Equal(data, ReadAll(zs));
            // Once the end is reached, any further read returns 0.
            Assert.Equal(0, zs.Read(new byte[10], 0, 10));
        }
    }
}
