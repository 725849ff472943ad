using System.IO;

namespace Renvaren.IO.Zip
{
	/// <summary>
	/// The exception thrown when the data of a zip archive or stream is damaged.
	/// </summary>
	public class ArchiveCorruptedException : IOException
	{
		/// <summary>
		/// Initializes a new instance of the ArchiveCorruptedException class.
		/// </summary>
		/// <param name="message">The error message.</param>
		public ArchiveCorruptedException(string message) : base(message)
		{
		}
	}
}
