using System.IO;

namespace Renvaren.IO.Zip
{
	/// <summary>
	/// The exception thrown when an encrypted entry is opened with a wrong password.
	/// </summary>
	public class InvalidPasswordException : IOException
	{
		/// <summary>
		/// Initializes a new instance of the InvalidPasswordException class.
		/// </summary>
		/// <param name="entryName">Name of the encrypted entry.</param>
		public InvalidPasswordException(string entryName) : base("Invalid password: " + entryName)
		{
		}
	}
}
