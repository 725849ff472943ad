using System;
using System.IO;

namespace Renvaren.IO.Zip
{
	/// <summary>
	/// Attributes of a zip entry, as returned by ZipArchive.GetAttributes.
	/// </summary>
	public class ZipFileAttributes
	{
		FileAttributes m_attributes;
		uint m_compressedSize;
		int m_crc;
		DateTime m_modificationDate;
		uint m_size;

		/// <summary>
		/// Gets the file attributes (Directory, Encrypted, Archive for stored, Compressed for deflated).
		/// </summary>
		public FileAttributes Attributes { get { return m_attributes; } }

		/// <summary>
		/// Gets the compressed size.
		/// </summary>
		public uint CompressedSize { get { return m_compressedSize; } }

		/// <summary>
		/// Gets the CRC-32 of the uncompressed data.
		/// </summary>
		public int Crc { get { return m_crc; } }

		/// <summary>
		/// Gets the modification time.
		/// </summary>
		public DateTime ModificationDate { get { return m_modificationDate; } }

		/// <summary>
		/// Gets the uncompressed size.
		/// </summary>
		public uint Size { get { return m_size; } }

		internal void SetAttributes(FileAttributes attributes) { m_attributes = attributes; }
		internal void SetCompressedSize(uint size) { m_compressedSize = size; }
		internal void SetCrc(int crc) { m_crc = crc; }
		internal void SetModificationDate(DateTime date) { m_modificationDate = date; }
		internal void SetSize(uint size) { m_size = size; }
	}
}
