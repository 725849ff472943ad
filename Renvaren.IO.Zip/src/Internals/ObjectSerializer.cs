#region using ...

using System.IO;


#endregion

namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Base of the zip records: a byte buffer of the record's fixed size, read and written as a
    /// whole, with little-endian field access through a cursor.
    /// </summary>
    internal class ObjectSerializer
    {
        private byte[] m_buffer;
        private int m_position;

        internal ObjectSerializer(int size)
        {
            m_buffer = new byte[size];
        }

        /// <summary>
        /// Reads size bytes from stream into the buffer and resets the cursor.
        /// </summary>
        /// <param name="s">stream</param>
        /// <param name="size">number of bytes to read</param>
        /// <returns>number of bytes read, less than size only at the end of the stream</returns>
        internal int Read(Stream s, int size)
        {
            int count = 0;
            int read;
            while (count < size && (read = s.Read(m_buffer, count, size - count)) > 0)
            {
                count += read;
            }
            m_position = 0;
            return count;
        }

        internal uint ReadUInt()
        {
            uint value = (uint)(m_buffer[m_position] | m_buffer[m_position + 1] << 8 | m_buffer[m_position + 2] << 16 | m_buffer[m_position + 3] << 24);
            m_position += 4;
            return value;
        }

        internal ushort ReadUShort()
        {
            ushort value = (ushort)(m_buffer[m_position] | m_buffer[m_position + 1] << 8);
            m_position += 2;
            return value;
        }

        /// <summary>
        /// Clears the buffer and resets the cursor before the fields are written.
        /// </summary>
        internal void WriteBegin()
        {
            System.Array.Clear(m_buffer, 0, m_buffer.Length);
            m_position = 0;
        }

        internal void WriteUInt(uint value)
        {
            WriteUShort((ushort)value);
            WriteUShort((ushort)(value >> 16));
        }

        internal void WriteUShort(ushort value)
        {
            m_buffer[m_position++] = (byte)value;
            m_buffer[m_position++] = (byte)(value >> 8);
        }

        /// <summary>
        /// Writes the first size bytes of the buffer to stream.
        /// </summary>
        /// <param name="s">stream</param>
        /// <param name="size">number of bytes to write</param>
        internal void Write(Stream s, int size)
        {
            s.Write(m_buffer, 0, size);
        }
    }
} // namespace Renvaren.IO.Zip.Internals
