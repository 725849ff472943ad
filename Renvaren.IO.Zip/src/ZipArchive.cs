using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renvaren.IO.Zip
{
	/// <summary>
	/// Represents a password required event callback.
	/// </summary>
	public delegate void PasswordRequiredHandler( object sender, PasswordEventArgs args );

	/// <summary>
	/// PasswordEventArgs is used in password required event to inform the Renvaren.IO.Zip.ZipArchive object about requested password.
	/// </summary>
	public class PasswordEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the PasswordEventArgs class.
		/// </summary>
		/// <param name="name">Name of zip entry.</param>
		public PasswordEventArgs( string name ) : base() 
		{
			Name = name;
		}

		/// <summary>
		/// Gets name of zip entry.
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		string m_name; 

		/// <summary>
		/// Gets or sets password.
		/// </summary>
		public string Password
		{
			get { return m_password; }
			set { m_password = value; }
		}
		string m_password; 
	}						

	/// <summary>
	/// Represents a progress notification callback.
	/// </summary>
	public delegate void ProgressDelegate(ZipArchive archive, string entryName, int completed);

	/// <summary>
	/// Exposes methods for add, get or extract files into the zip archive.
	/// </summary>
	public class ZipArchive
	{
		private const PlatformID SYMBIAN_OS = (PlatformID)192;
		private string m_Name = null;
		private string m_Comment = "";
		private static Encoding m_Encoding = Encoding.ASCII;
		private string m_Temp = Path.GetTempPath();
		private ZipArchiveMode m_Mode = ZipArchiveMode.Open;
		private Stream m_parentStream = null;
		private ArrayList m_zipEntries = null;
		private ArrayList m_tempFiles = new ArrayList();
		private bool m_bDirty = false;
		private byte[] BLOCK = new byte[BLOCK_SIZE];
		private static int BLOCK_SIZE = 16384;
		private bool m_autoUpdate = false;
		private bool m_caseSensitive = false;

		/// <summary>
		/// Occurs when encrypted file is open and require a password.
		/// </summary>
		public event PasswordRequiredHandler PasswordRequired;

		/// <summary>
		/// Occurs before begins with updating the zip archive.
		/// </summary>
		public event EventHandler Updating;

		/// <summary>
		/// Occurs when update of zip archive is finished.
		/// </summary>
		public event EventHandler Updated;

		/// <summary>
		/// Initializes a new instance of the ZipArchive class based on specified file path, mode and share.
		/// </summary>
		/// <param name="path">The path for the archive file.</param>
		/// <param name="mode">An enumeration value that specifies how to open or create the archive.</param>
		/// <param name="share">An enumeration value that specifies the type of access other threads have to the file.</param>
		public ZipArchive(string path, ZipArchiveMode mode, FileShare share)
		{
			m_Name = path;
			m_Mode = mode;

			FileMode fileMode = (mode == ZipArchiveMode.Open ? FileMode.Open : (mode == ZipArchiveMode.OpenOrCreate ? FileMode.OpenOrCreate : (mode == ZipArchiveMode.Create ? FileMode.Create : FileMode.CreateNew))); 
			Stream stream = new FileStream(path, fileMode, FileAccess.ReadWrite, share);
			Initialize(stream);
		}

		/// <summary>
		/// Initializes a new instance of the ZipArchive class based on specified stream.
		/// </summary>
		/// <param name="stream">The zip archive stream.</param>
		/// <remarks>The stream must be writable, seekable and contets must be valid.</remarks>
		public ZipArchive(Stream stream)
		{
			m_Name = stream.ToString();
			m_Mode = ZipArchiveMode.Open;
			Initialize(stream);
		}

		/// <summary>
		/// Initializes a new instance of the ZipArchive class based on specified stream.
		/// </summary>
		/// <param name="stream">The zip archive stream.</param>
		protected virtual void Initialize(Stream stream)
		{
			// The temp path is concatenated directly with file names, so it must end with a
			// separator.
			if (m_Temp.EndsWith(@"\") == false)
			{
				m_Temp += @"\";
			}
			Internals.EndDirectoryHeader ecdir = new Internals.EndDirectoryHeader();
			Internals.ZipArchiveError retval; 
			m_parentStream = stream;
			retval = this._ReadEndCentralDir(ecdir);
			// An empty stream is a new, empty archive, and a blank record is written. A stream
			// with data but no end record, or any other read error, aborts construction.
			if (retval == Internals.ZipArchiveError.NotFound && stream.Length == 0)
			{
				this._WriteEndCentralDir(ecdir);
			}
			else if (retval != Internals.ZipArchiveError.OK)
			{
				throw new IOException(retval.ToString());
			}
		
			m_zipEntries = new ArrayList();
			retval = this._GetZipFileList(ecdir);
			if (retval != Internals.ZipArchiveError.OK)
			{
				throw new IOException(retval.ToString());
			}	
			// Entries are ordered by local header offset. The compaction in Update processes them
			// in this order.
			m_zipEntries.Sort(new Internals.ZipFileEntryLocalHeaderComparer());
			m_Comment = ecdir.m_comment;
		}

		/// <summary>
		/// Creates a zip archive at the specified path.
		/// </summary>
		/// <param name="path">The path for the archive file.</param>
		/// <param name="overwrite">true to overwrite existing file; otherwise, false.</param>
		/// <returns>A zip archive object.</returns>
		/// <remarks>This method is equivalent to calling the ZipArchive constructor and specifying the FileMode.Create and FileAccess.ReadWrite values.
		///  If the overwite parameter is false and a zip archive that has the specified path is already exist, a IOException will be thrown.</remarks>
		public static ZipArchive Create(string path, bool overwrite) 
		{
			return new ZipArchive(path, overwrite ? ZipArchiveMode.Create : ZipArchiveMode.CreateNew, FileShare.None);
		}

		/// <summary>
		/// Opens an existing zip archive from a specified path.
		/// </summary>
		/// <param name="path">The path for the archive file.</param>        
		/// <returns>A zip archive object.</returns>
		/// <remarks>This method is equivalent to calling the ZipArchive constructor and specifying the FileMode.Open value.</remarks>
		public static ZipArchive Open(string path)
		{			
			return new ZipArchive(path, ZipArchiveMode.Open, FileShare.None);
		}

		/// <summary>
		/// Opens a ZipStream for a specified path, and mode.
		/// </summary>
		/// <param name="fileName">The path for the file. If file already exist, mode must be Extract, Replace or AddReplace.</param>
		/// <param name="mode">An enumeration value that specifies how to open or create the file.</param>
		/// <returns>Returns ZipStream for specified path.</returns>
		public ZipStream OpenFile(string fileName, ZipFileMode mode)
		{
			return this.OpenFile(fileName, mode, "", -1);
		}

		/// <summary>
		/// Opens a ZipStream for a specified path, mode and password.
		/// </summary>
		/// <param name="fileName">The path for the file. If file already exist, mode must be Extract, Replace or AddReplace.</param>
		/// <param name="mode">An enumeration value that specifies how to open or create the file.</param>
		/// <param name="password">The password for encrypted file; this can be a null reference.</param>
		/// <returns>Returns ZipStream for specified path.</returns>
		/// <remarks>If password is a null reference and file is encrypted, then the PasswordRequired event is invoked to ask for the password.</remarks>
		public ZipStream OpenFile(string fileName, ZipFileMode mode, string password)
		{
			return this.OpenFile(fileName, mode, password, -1);
		}

		/// <summary>
		/// Opens a ZipStream for a specified path, mode and compression level.
		/// </summary>
		/// <param name="fileName">The path for the file. If file already exist, mode must be Extract, Replace or AddReplace.</param>
		/// <param name="mode">An enumeration value that specifies how to open or create the file.</param>
		/// <param name="compLevel">The compression level.</param>
		/// <returns>Returns ZipStream for specified path.</returns>
		public ZipStream OpenFile(string fileName, ZipFileMode mode, int compLevel)
		{
			return this.OpenFile(fileName, mode, "", compLevel);
		}

		/// <summary>
		/// Opens a ZipStream for a specified path, mode, password and compression level.
		/// </summary>
		/// <param name="fileName">The path for the file. If file already exist, mode must be Extract, Replace or AddReplace.</param>
		/// <param name="mode">An enumeration value that specifies how to open or create the file.</param>
		/// <param name="password">The password for encrypted file; this can be a null reference.</param>
		/// <param name="compLevel">The compression level.</param>
		/// <returns>Returns ZipStream for specified path.</returns>
		public ZipStream OpenFile(string fileName, ZipFileMode mode, string password, int compLevel)
		{
			ZipStream zStream = null;
			Internals.ZipFileEntry entry = null;
			
			entry = this._GetZipFileEntry(fileName);
			bool bDir = false;
			if(entry != null)
			{
				bDir = (entry.m_flags & Internals.ZipFileFlags.ZipEntry_Directory) != 0;
				if(bDir == true)
				{
					return null;
				}
			}
			if(mode == ZipFileMode.Extract)
			{
				Internals.LocalFileHeader lfh = new Internals.LocalFileHeader();
				if(entry == null)
				{
					throw new FileNotFoundException(fileName);
				}
				// Reads the local header to learn the name and extra field lengths, which may
				// differ from the central directory's, and then positions the stream at the data.
				this.m_parentStream.Seek(entry.m_offsetToLocalHeader, SeekOrigin.Begin);
				lfh.Read(this.m_parentStream);
				this.m_parentStream.Seek(entry.m_offsetToLocalHeader + Internals.LocalFileHeader.Size + lfh.m_nameLength + lfh.m_extraLength, SeekOrigin.Begin);
				// With bit 3 set, the local header may carry zero sizes and CRC, so the values
				// from the central directory are used instead.
				if((lfh.m_flags & Internals.Const.CENTRAL_DIR_FLAG_EXTENDED) != 0)
				{
					lfh.m_compSize = entry.m_compSize;
					lfh.m_crc32 = entry.m_crc;
					lfh.m_size = entry.m_size;
				}
                bool isEncrypted = (entry.m_flags & Internals.ZipFileFlags.ZipEntry_Encrypted) != 0;
                // A handler, when one is attached, supplies the password for an encrypted entry
                // and replaces any password given by the caller.
                if(isEncrypted && this.PasswordRequired != null)
				{
					PasswordEventArgs args = new PasswordEventArgs(entry.m_fileName);
					this.PasswordRequired(this, args);
					password = args.Password;
				}
				uint crc = 0;
				// With a trailing descriptor, the high word of the DOS time takes the place of the
				// CRC when the stream is set up. Entries written here with a password use the same
				// value (see the Add branch).
				if((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Extended) == 0)
				{
					crc = lfh.m_crc32; 
				}
				else
				{
					crc = this._DatetimeToMSDosTime(entry.m_modDate) << 16;
				}
                // The password applies only to an encrypted entry.
                zStream = new ZipStream(this.m_parentStream, entry.m_fileName, ZipStreamMode.Read, isEncrypted ? password : "", (int)crc);
				// Sets the uncompressed size, which the stream uses to know where the entry ends.
				zStream.SetLength(lfh.m_size);
				if (lfh.m_compMethod == Internals.Const.Z_STORED)
				{
					zStream.UseHeader = false;
				}
			}
			else
			{
				// Writes go through path normalisation and a leading separator is removed, to
				// match the stored form of names.
				fileName = this._ParsePath(fileName, false);
				if(fileName.StartsWith(@"\"))
				{
					fileName = fileName.Remove(0, 1);
				}
				ZipFileMode newMode = mode;
				switch(mode)
				{
					case ZipFileMode.Add:
						if(entry != null)
						{
							throw new IOException("File already exist: " + fileName);
						}
						break;
					case ZipFileMode.Replace:
						if(entry == null)
						{
							throw new FileNotFoundException("File not found: " + fileName);
						}
						break;
					case ZipFileMode.AddReplace:
						if(entry == null)
						{
							newMode = ZipFileMode.Add;
						}
						else
						{
							newMode = ZipFileMode.Replace;
						}
						break;
				}
				if(newMode == ZipFileMode.Replace)
				{
					// Replace is done by marking the old entry removed and adding a new one, so
					// the old bytes are only reclaimed by Update.
					this.Delete(fileName);
					newMode = ZipFileMode.Add;			
				}
				if(newMode == ZipFileMode.Add)
				{
					entry = this._CreateZipFileEntry(fileName, false);
					entry.m_tempFile = this._GetTempFileName();
					this.m_tempFiles.Add(entry.m_tempFile);
					// A compression level of 0 means stored. Any other level, including -1,
					// deflates.
					entry.m_flags |= ((compLevel == 0) ? 0 : Internals.ZipFileFlags.ZipEntry_Deflated);
					// A non-empty password also sets the extended flag, so the CRC and sizes are
					// written after the data in a descriptor.
					entry.m_flags |= ((password == "" || password == null) ? 0 : (Internals.ZipFileFlags.ZipEntry_Encrypted | Internals.ZipFileFlags.ZipEntry_Extended));
					// Data written by the caller goes to a temporary file. It is copied into the
					// archive on the next Update.
					System.IO.FileStream tempStream = new System.IO.FileStream(entry.m_tempFile, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);					
					zStream = new ZipStream(tempStream, entry.m_fileName, ZipStreamMode.Write, compLevel, password, (int)this._DatetimeToMSDosTime(entry.m_modDate) << 16);
					if (compLevel == 0)
					{
						zStream.UseHeader = false;
					}
					
					this.m_zipEntries.Add(entry);
					// The list is kept sorted by local header position after every insertion.
					// Update and the offset arithmetic depend on this order.
					this.m_zipEntries.Sort(new Internals.ZipFileEntryLocalHeaderComparer());
				}
				else
				{
					throw new NotSupportedException("Unknown status");
				}
			}
			// Hooks the entry to its stream so that closing it records the result. While open,
			// Delete refuses the entry.
			zStream.Closed += new EventHandler(entry.OnClose);
			entry.OnOpen(zStream);
			return zStream;
		}

		/// <summary>
		/// Closes the archive.
		/// </summary>
		public void Close()
		{
			// Open streams are closed first so their entries are complete before Update writes
			// them. A copy is walked: with AutoUpdate, closing a stream updates (and sorts) the list.
			foreach (Internals.ZipFileEntry entry in (ArrayList)this.m_zipEntries.Clone())
			{
				if (entry.m_stream != null)
				{
					entry.m_stream.Close();
				}
			}
			this.Update();
			this.m_parentStream.Close();
			m_zipEntries.Clear();
			m_zipEntries = null;
			// Update deletes the temporary files it copies. This archive's others (entries removed
			// before an update) are cleared last; those of other archives in the folder are left.
			foreach (string tempFile in this.m_tempFiles)
			{
				File.Delete(tempFile);
			}
		}

		/// <summary>
		/// Gets name of entry specified by path.
		/// </summary>
		/// <param name="path">The path to entry.</param>
		/// <returns>Name of entry.</returns>
		public string GetEntryName(string path)
		{				
			if (path.EndsWith(@"\") == true)
			{
				path =path.Remove(path.Length - 1, 1);
			}
			return Path.GetFileName(path);
		}

		/// <summary>
		/// Gets name of parent for entry specified by path.
		/// </summary>
		/// <param name="path">The path to entry.</param>
		/// <returns>name of parent.</returns>
		public string GetEntryParent(string path)
		{					
			if (path == null || path == "" || path == @"\")
			{
				return null;
			}
			if (path.EndsWith(@"\") == true)
			{
				path =path.Remove(path.Length - 1, 1);
			}
			if(path != "" && path != null)
			{
				// Mono joins the parts of a nested parent with '/', even under MONO_IOMAP.
				path = Path.GetDirectoryName(path)?.Replace('/', '\\');
			}
			if (path == null || path == "" || path.EndsWith(@"\") == false)
			{
				path += @"\";
			}
			return path;
		}

		/// <summary>
		/// Gets the file(s) located in a specified path.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <returns>Array of files names.</returns>
		public string[] GetFiles(string path)
		{
			return GetFiles(path, "*");
		}

		/// <summary>
		/// Gets the file(s) located in a specified path, with specified search pattern for a file name.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <param name="searchPattern">Search pattern for a file name.</param>
		/// <returns>Array of files names.</returns>
		public string[] GetFiles(string path, string searchPattern)
		{
			return this._GetEntries(path, searchPattern, false, true);
		}

		/// <summary>
		/// Gets the directorie(s) located in a specified path.
		/// </summary>
		/// <param name="path">The path to the files.</param>
		/// <returns>Array of directories names.</returns>
		public string[] GetDirectories(string path)
		{
			return this.GetDirectories(path, "*");
		}

		/// <summary>
		/// Gets the directorie(s) located in a specified path, with specified search pattern for a directory name.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <param name="searchPattern">Search pattern for a directory name.</param>
		/// <returns>Array of directories names.</returns>
		public string[] GetDirectories(string path, string searchPattern)
		{
			return this._GetEntries(path, searchPattern, true, false);
		}

		/// <summary>
		/// Gets the file(s) and directorie(s) located in a specified path.
		/// </summary>
		/// <param name="path">The path to the files.</param>
		/// <returns>Array of file and directories names.</returns>
		public string[] GetFileSystemEntries(string path)
		{
			return this.GetFileSystemEntries(path, "*");
		}

		/// <summary>
		/// Gets the file(s) and directorie(s) located in a specified path, with specified search pattern for a file or directory name.
		/// </summary>
		/// <param name="path">The path to the file.</param>
		/// <param name="searchPattern">Search pattern for a file or directory name.</param>
		/// <returns>Array of file and directories names.</returns>
		public string[] GetFileSystemEntries(string path, string searchPattern)
		{
			return this._GetEntries(path, searchPattern, true, true);
		}

		/// <summary>
		/// Gets all zip entries.
		/// </summary>
		/// <returns>Array of all zip entries.</returns>
		public string[] GetAllEntries()
		{
			Internals.ZipFileEntry entry = null;
			ArrayList entries = new ArrayList();
			for (int i = 0; i < this.m_zipEntries.Count; i++)
			{
				entry = (Internals.ZipFileEntry)this.m_zipEntries[i];
				if (entry.IsRemoved() == false)
				{
					entries.Add(entry.GetName(true));
				}
			}
			return (string[])entries.ToArray(typeof(string));
		}

		/// <summary>
		/// Gets the root directory of the archive.
		/// </summary>
		/// <returns>Root directory of the archive.</returns>
		public string GetDirectoryRoot()
		{
			return @"\";
		}

		/// <summary>
		/// Clean the temporary directry from temporary files.
		/// </summary>
		/// <remarks>The immediate removing a temporary files is not allowed since there could be used for add a zip entries.</remarks>
		public void CleanTemp()
		{
			// Deletes every file matching the temp name pattern in this folder, including any such
			// files created by other archives that share the folder.
			string[] entries = Directory.GetFiles(this.m_Temp, "_rzl*.tmp");
			foreach (string entryName in entries)
			{
				File.Delete(entryName);
			}
		}

		/// <summary>
		/// Gets the attributes of the specified entry.
		/// </summary>
		/// <param name="fileName">Name of zip entry.</param>
		/// <returns>An object that contains the attributes of the entry.</returns>
		public ZipFileAttributes GetAttributes(string fileName)
		{
			ZipFileAttributes attributes = null;
			fileName = _ParsePath(fileName, false);
			if(fileName == @"\")
			{
				attributes = new ZipFileAttributes();
				attributes.SetAttributes(FileAttributes.Directory);
				attributes.SetCompressedSize(0);
                attributes.SetCrc(0);
                attributes.SetModificationDate(DateTime.Now);
				attributes.SetSize(0);
			}
			else
			{
				Internals.ZipFileEntry entry = this._GetZipFileEntry(fileName);
				if (entry == null)
				{
					throw new FileNotFoundException(fileName);
				}
				attributes = new ZipFileAttributes();
				FileAttributes fa = 0;
				if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Directory) != 0)
				{
					fa |= FileAttributes.Directory;
				}
				if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Encrypted) != 0)
				{
					fa |= FileAttributes.Encrypted;
				}
				if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Stored) != 0)
				{
					fa |= FileAttributes.Archive;
				}
				if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Deflated) != 0)
				{
					fa |= FileAttributes.Compressed;
				}
				attributes.SetAttributes(fa);
				attributes.SetCompressedSize(entry.m_compSize);
                attributes.SetCrc((int)entry.m_crc);
                attributes.SetModificationDate(entry.m_modDate);
				attributes.SetSize(entry.m_size);
			}
			return attributes;
		}

		/// <summary>
		/// Gets the CRC value of the specified entry.
		/// </summary>
		/// <param name="fileName">Name of zip entry.</param>
		/// <returns>Value of CRC.</returns>
		public int GetCrc(string fileName)
		{
			Internals.ZipFileEntry entry = this._GetZipFileEntry(fileName);
			if (entry == null)
			{
				throw new FileNotFoundException(fileName);
			}
            return (int)entry.m_crc;
		}

		/// <summary>
		/// Gets modification time of the specified entry.
		/// </summary>
		/// <param name="fileName">Name of zip entry.</param>
		/// <returns>Modification time of zip entry.</returns>
		public DateTime GetModificationTime(string fileName)
		{
			Internals.ZipFileEntry entry = this._GetZipFileEntry(fileName);
			if (entry == null)
			{
				throw new FileNotFoundException(fileName);
			}
			return entry.m_modDate;
		}

		/// <summary>
		/// Creates all directories and subdirectories in the specified path unless they already exist.
		/// </summary>
		/// <param name="path">The path to create.</param>
		public void CreateDirectory(string path)
		{
			path = this._ParsePath(path, false);
			if(path.StartsWith(@"\"))
			{
				path = path.Remove(0, 1);
			}
			if(path.EndsWith(@"\") == false)
			{
				path += @"\";
			}
			// Parents are created first, through recursion. Existing directories are left as they
			// are.
			string parent = this.GetEntryParent(path);
			if (parent != @"\" && parent != null)
			{
				this.CreateDirectory(parent);
			}
			if (this.Exist(path) == true)
			{
				return;
			}
			Internals.ZipFileEntry entry = this._CreateZipFileEntry(path, true);
			this.m_zipEntries.Add(entry);
			this.m_zipEntries.Sort(new Internals.ZipFileEntryLocalHeaderComparer());
			if(this.AutoUpdate == true)
			{
				this.Update();
			}
		}

		/// <summary>
		/// Determines whether the specified path refers to an existing zip entry.
		/// </summary>
		/// <param name="path">The path to be checked.</param>
		/// <returns>true if the entry exists and is not marked for deletion; otherwise, false.</returns>
		public bool Exist(string path)
		{
			// An empty path and the root always exist, even though no entry represents them.
			if (path == "" || path == @"\")
			{
				path = null;
			}
			if (path != null && this._GetZipFileEntry(path) == null)
			{
				return false;
			}
			return true;
		}

		private void _DeleteRecursive(string path)
		{
			string[] dirs = this.GetDirectories(path);
			foreach (string dir in dirs)
			{
				this._DeleteRecursive(dir);
				this.Delete(dir);
			}
			string[] files = this.GetFiles(path);
			foreach (string file in files)
			{
				this.Delete(file);
			}
		}

		/// <summary>
		/// Deletes the specified entry.
		/// </summary>
		/// <param name="path">The path for file of directory to delete.</param>
		/// <param name="recursive">To indicate whether to recursively delete a directory.</param> 
		public void Delete(string path, bool recursive)
		{
			// Auto-update is suspended so a recursive delete rewrites the archive once at the end,
			// not after each entry.
			bool autoUpdate = this.AutoUpdate;
			this.AutoUpdate = false;
			if(recursive == true)
			{
				path = this._ParsePath(path, false);
				Internals.ZipFileEntry entry = this._GetZipFileEntry(path);
				if(entry == null)
				{
					throw new DirectoryNotFoundException(path);
				}
				if(entry.IsDirectory() == true)
				{
					// Children are removed before the directory itself, so the later emptiness
					// check passes.
					this._DeleteRecursive(path);
				}				
			}
			this.Delete(path);
			this.AutoUpdate = autoUpdate;
			if(this.AutoUpdate == true)
			{
				this.Update();
			}
		}

		/// <summary>
		/// Deletes the specified entry.
		/// </summary>
		/// <param name="path">The path for file of directory to delete.</param>
		/// <remarks>A directory must be empty, if it's not, an IOException will be thrown.</remarks>
		public void Delete(string path)
		{									
			path = this._ParsePath(path, false);
			Internals.ZipFileEntry entry = this._GetZipFileEntry(path);
			if(entry == null)
			{
				throw new FileNotFoundException(path);
			}
			// Only directories with no live children can be removed without the recursive
			// overload.
			if(entry.IsDirectory() == true && this.GetFileSystemEntries(path).Length > 0)
			{
				throw new IOException("Directory is not empty.");
			}
			if(entry.IsOpened() == true)
			{
				throw new IOException("File is opened.");
			}			
			entry.Remove();
			if(this.AutoUpdate == true)
			{
				this.Update();
			}
		}

		/// <summary>
		/// Moves a file or a directory and its contents to a new location.
		/// </summary>
		/// <param name="sourceDirName">The path of the file or directory to move.</param>
		/// <param name="destDirName">The path to the new location for sourceDirName.</param>
		public void Move(string sourceDirName, string destDirName)
		{				
			string sourcePath = this._ParsePath(sourceDirName, false);
			string destPath = this._ParsePath(destDirName, false);
			if(sourcePath.EndsWith(@"\"))
			{
				sourcePath = sourcePath.Remove(sourcePath.Length - 1, 1);
			}
			if(destPath.EndsWith(@"\"))
			{
				destPath = destPath.Remove(destPath.Length - 1, 1);
			}
			if(sourcePath.StartsWith(@"\"))
			{
				sourcePath = sourcePath.Remove(0, 1);
			}
			if(destPath.StartsWith(@"\"))
			{
				destPath = destPath.Remove(0, 1);
			}
			if(sourcePath == "" || destPath == "")
			{
				throw new ArgumentException();
			}
			string dest = destPath;
			if(this.m_caseSensitive == false)
			{
				sourcePath = sourcePath.ToLower();
				destPath = destPath.ToLower();
			}
			Internals.ZipFileEntry entry = this._GetZipFileEntry(sourcePath);			
			if(entry == null)
			{
				throw new FileNotFoundException(sourcePath);
			}
			if(sourcePath == destPath)
			{
				return;
			}
			string[] sourceSplit;
			string[] destSplit;
			if(entry.IsDirectory() == true)
			{
				sourceSplit = sourcePath.Split(new char[]{'\\'});
				destSplit = destPath.Split(new char[]{'\\'});
				// A directory may not be moved deeper than its own depth.
				if(destSplit.Length > sourceSplit.Length)
				{
					throw new ArgumentException("Invalid directory: " + dest);
				}
				foreach (Internals.ZipFileEntry zEntry in this.m_zipEntries)
				{
					// Renames the directory and every entry under it, keeping the rest of each
					// name under the new prefix.
					string name = zEntry.GetName(this.m_caseSensitive);
					if (name == sourcePath || name.StartsWith(sourcePath + @"\") == true)
					{
						zEntry.Rename(dest + zEntry.GetName(true).Remove(0, sourcePath.Length));
					}
				}
			}		
			else
			{
				string parent = this.GetEntryParent(destPath);
				if(parent.StartsWith(@"\"))
				{
					parent = parent.Remove(0, 1);
				}
				if(parent.EndsWith(@"\"))
				{
					parent = parent.Remove(parent.Length - 1, 1);
				}
				// A file may only be moved into an existing directory or the root.
				if(parent != "" && this._GetZipFileEntry(parent) == null)
				{
					throw new DirectoryNotFoundException(parent);
				}
				entry.Rename(dest);
			}
			if(this.AutoUpdate == true)
			{
				this.Update();
			}
		}

		/// <summary>
		/// Enables or disables automatic updating of a zip archive. 
		/// </summary>
		public bool AutoUpdate
		{
			get { return this.m_autoUpdate; }
			set 
			{ 
				if(this.m_autoUpdate != value)
				{
					this.m_autoUpdate = value;
				}
			}
		}

		/// <summary>
		/// Updates the zip archive.
		/// </summary>
		public void Update()
		{
			foreach (Internals.ZipFileEntry entry in this.m_zipEntries)
			{
				// Ignored folder entries never trigger a rewrite. A Comment change sets m_bDirty
				// directly.
				if (entry.bDirty == true && entry.m_ignore == false)
				{
					this.m_bDirty = true;
					break;
				}
			}
			if (m_bDirty == false)
			{
				return;
			}
			if (this.Updating != null)
			{
				Updating(this, new EventArgs());
			}
			this.m_zipEntries.Sort(new Internals.ZipFileEntryLocalHeaderComparer());
			Internals.EndDirectoryHeader ecdir = new Internals.EndDirectoryHeader();
			Internals.ZipArchiveError retval = this._ReadEndCentralDir(ecdir);
			if(retval != Internals.ZipArchiveError.OK)
			{
				throw new IOException(retval.ToString());
			}
			ecdir.m_comment = this.m_Comment;
				
			// diff counts bytes freed so far by removed entries and shrunk headers (less headers
			// grown inside it), so later entries slide down by diff. offsetDiff counts bytes
			// inserted by grown headers, which shift the stored offsets of every later original
			// entry upward.
			int diff = 0;
			int offsetDiff = 0;
			// Rewrites the file in place from the start, in local header order (the list was
			// sorted above). Data only moves toward lower offsets, except where a header has to
			// grow.
			this.m_parentStream.Seek(0, SeekOrigin.Begin);					
			for(int e = 0; e < this.m_zipEntries.Count; e++)
			{
				Internals.ZipFileEntry entry = (Internals.ZipFileEntry)this.m_zipEntries[e];
				if(entry.m_ignore == false && entry.IsBeingWritten() == false)
				{
					// New entries have their data in a temporary file. Sorting places them last,
					// so they are appended after all surviving original data.
					if(entry.m_new == true)
					{
						if(entry.IsRemoved() == true)
						{
							// An entry that was added and then removed before an update never
							// touched the file. It is dropped, and e is stepped back to account
							// for the shifted list.
							this.m_zipEntries.RemoveAt(e);
							e--;
						}
						else
						{						
							this._WriteLocalHeader(entry);
							this._CopyBlock(entry);
							if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Extended) != 0)
							{
								this._WriteExtendedHeader(entry);
							}
						}
					}
					else
					{
						// Earlier header growth moved this entry's bytes up by offsetDiff, so its
						// recorded offset is corrected before reading it.
						entry.m_offsetToLocalHeader += offsetDiff;
						Internals.LocalFileHeader lfh = new Internals.LocalFileHeader();
						this.m_parentStream.Seek(entry.m_offsetToLocalHeader, SeekOrigin.Begin);
						if(lfh.Read(this.m_parentStream) != Internals.LocalFileHeader.Size)
						{
							throw new IOException(Internals.ZipArchiveError.Read.ToString());
						}
						this.m_parentStream.Seek(entry.m_offsetToLocalHeader, SeekOrigin.Begin);
						// With bit 3 a data descriptor follows the compressed data and moves with it.
						int ext = ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Extended) != 0) ? Internals.ExtendedFileHeader.Size : 0;
						if(entry.IsRemoved() == true)
						{
							// Leaves the write position where surviving data should go. The
							// removed entry's full size (header, name, extra, compressed data and
							// descriptor) is then added to the gap.
							this.m_parentStream.Seek(-diff, SeekOrigin.Current);
							diff += (int)(Internals.LocalFileHeader.Size + lfh.m_nameLength + lfh.m_extraLength + entry.m_compSize + ext);
							this.m_zipEntries.RemoveAt(e);							
							e--;
						}
						else
						{
							int from = entry.m_offsetToLocalHeader;
							int count = (int)(Internals.LocalFileHeader.Size + lfh.m_nameLength + lfh.m_extraLength + entry.m_compSize + ext);
							// The entry's new home is its current position minus the bytes freed
							// ahead of it.
							entry.m_offsetToLocalHeader -= diff;
							this.m_parentStream.Seek(entry.m_offsetToLocalHeader, SeekOrigin.Begin);							
							if(entry.bDirty == true)
							{
								int headerSize = this._GetEntryHeaderSize(entry);
								int oldHeader = Internals.LocalFileHeader.Size + lfh.m_nameLength + lfh.m_extraLength;		
					
								// A renamed entry may need a header of a different size. If the
								// freed gap cannot absorb it, the remaining file is shifted up to
								// make room. A smaller header keeps the old size and the
								// difference joins the gap.
								if(diff < headerSize)
								{									
									int pos = (int)this.m_parentStream.Position;
									if(headerSize > oldHeader)
									{										
										// Moves everything from the end of the old header to the
										// end of the stream up by the growth, so the new header
										// can be written without overwriting data.
										this._CopyBlock(from + oldHeader, from + headerSize);					
										this.m_parentStream.Seek(pos, SeekOrigin.Begin);				
										offsetDiff += headerSize - oldHeader;
									}
									else
									{
										diff += oldHeader - headerSize;
										headerSize = oldHeader;										
									}
								}
								else
								{
									// When the gap is at least as large as the new header, the old
									// header length is kept as the source skip. The new header is
									// written at the lower target, the data copy that follows closes
									// the rest, and the gap changes by the difference in header size.
									diff += oldHeader - headerSize;
									headerSize = oldHeader;						
								}								
								from +=	headerSize;
								// After a header rewrite, only the compressed data and descriptor
								// remain to be copied. The header itself has already been written
								// by _WriteLocalHeader.
								count = (int)entry.m_compSize + ext;
								this._WriteLocalHeader(entry);
							}									
							int to = (int)this.m_parentStream.Position;
							retval = this._CopyBlock(from, to, count);
							if(retval != Internals.ZipArchiveError.OK)
							{
								throw new IOException(retval.ToString());
							}
						}
					}
				}
			}
			// The central directory is written straight after the last entry's data. Ignored
			// folder entries are skipped so that only real entries are stored.
			int offsetToStart = (int)this.m_parentStream.Position;
			int n = 0;
			foreach (Internals.ZipFileEntry entry in this.m_zipEntries)
			{
				if(entry.m_ignore == false && entry.IsBeingWritten() == false)
				{
					this._WriteZipFileEntry(entry);
					n++;
				}
			}			
			int size = (int)(this.m_parentStream.Position - offsetToStart);
			// Entry counts are stored as 16-bit fields, so more than 65535 entries do not fit.
			ecdir.m_numEntries = (ushort)n;
			ecdir.m_totalNumEntries = (ushort)n;
			ecdir.m_size = size;
			ecdir.m_offsetToStart = offsetToStart;
			ecdir.m_offset = (int)this.m_parentStream.Position;	
			
			this._WriteEndCentralDir(ecdir);			
			// Truncates whatever remains of the old layout past the new end record.
			this.m_parentStream.SetLength(this.m_parentStream.Position);
			this.m_bDirty = false;
			if (this.Updated != null)
			{
				this.Updated(this, new EventArgs());
			}
		}

		private void _Extract(string sourcePath, string destPath, string password, ProgressDelegate progress)
		{
			ZipStream zStream = null;
			FileStream fileStream = null;
			try
			{
				zStream = this.OpenFile(sourcePath, ZipFileMode.Extract, password);
				string path = this._ParsePath(destPath + @"\" + this.GetEntryParent(sourcePath), true);
				Directory.CreateDirectory(path);
				string filename = this._ParsePath(destPath + @"\" + sourcePath, true);
				fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);
				// Dividing by a total of 1 keeps the percentage arithmetic safe for empty entries.
				long total = (zStream.Length > 0) ? zStream.Length : 1;
				int count;
				while (zStream.Length > 0)
				{
					count = zStream.Read(BLOCK, 0, BLOCK_SIZE);
					fileStream.Write(BLOCK, 0, count);
					if (progress != null)
					{
						progress(this, sourcePath, (int)((zStream.Position * 100) / total));
					}
					// A short read is taken as the end of the entry.
					if (count < BLOCK_SIZE)
					{
						break;
					}
				}
				int crc = zStream.Crc;
				// The CRC computed while reading must equal the stored CRC, or the extraction
				// fails after the file has been written.
				if (crc != this.GetCrc(sourcePath))
				{
					throw new ArchiveCorruptedException("Invalid CRC.");
				}
			}
			finally
			{
				if (zStream != null)
				{
					zStream.Close();
				}
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}

		}

		private void _ExtractEnumeration(string sourcePath, string destPath, string password, ProgressDelegate progress)
		{
			string[] dirs = this.GetDirectories(sourcePath);
			foreach (string dir in dirs)
			{
				string path = this._ParsePath(destPath + @"\" + dir, true);
				Directory.CreateDirectory(path);
				this._ExtractEnumeration(dir, destPath, password, progress);
			}
			string[] files = this.GetFiles(sourcePath);
			foreach (string file in files)
			{
				this._Extract(file, destPath, password, progress);
			}
		}

		/// <summary>
		/// Extracts files and directories to a specified directory. 
		/// </summary>
		/// <param name="sourcePath">The path of the entry to extract, or empty string or .\ to extract all entries.</param>
		/// <param name="destPath">The physical path of the directory in which to extract entries.</param>
		/// <param name="progress">Delegate to callback progress.</param>
		public void Extract(string sourcePath, string destPath, ProgressDelegate progress)
		{
			this.Extract(sourcePath, destPath, "", progress);
		}

		/// <summary>
		/// Extracts files and directories to a specified directory with password. 
		/// </summary>
		/// <param name="sourcePath">The path of the entry to extract, or empty string or .\ to extract all entries.</param>
		/// <param name="destPath">The physical path of the directory in which to extract entries.</param>
		/// <param name="password">The password for encrypted entry; this can be a null reference.</param>
		/// <param name="progress">Delegate to callback progress.</param>
		public void Extract(string sourcePath, string destPath, string password, ProgressDelegate progress)
		{		
			sourcePath = this._ParsePath(sourcePath, false);
			bool enumeration = false;
			if (sourcePath == @"\")
			{
				enumeration = true;
			}
			else
			{
				ZipFileAttributes fa = this.GetAttributes(sourcePath);
				enumeration = ((fa.Attributes & FileAttributes.Directory) != 0);
			}
			if (enumeration == false)
			{
				this._Extract(sourcePath, destPath, password, progress);
			}
			else
			{
				this._ExtractEnumeration(sourcePath, destPath, password, progress);
			}
			if (this.AutoUpdate == true)
			{
				this.Update();
			}
		}

		private void _Add(string sourcePath, string destPath, string password, bool replace, ProgressDelegate progress, int compLevel)
		{			
			this.CreateDirectory(destPath);
			FileStream fileStream = null;
			ZipStream zStream = null;
			try
			{				
				fileStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
				string fileName = this._ParsePath(destPath + @"\" + Path.GetFileName(sourcePath), false);
				zStream = this.OpenFile(fileName, replace ? ZipFileMode.AddReplace : ZipFileMode.Add, password, compLevel);
				// Empty source files use a divisor of 1 so the progress value stays defined.
				long total = (fileStream.Length > 0) ? fileStream.Length : 1;
				int count;
				do
				{
					count = fileStream.Read(BLOCK, 0, BLOCK_SIZE);
					zStream.Write(BLOCK, 0, count); 
					if (progress != null)
					{
						progress(this, fileName, (int)((fileStream.Position * 100) / total));
					}
				}while(count >= BLOCK_SIZE);					
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
				}
				if (zStream != null)
				{
					zStream.Close();
					// Closes the temporary file behind the entry stream so Update can open it for
					// reading.
					zStream.BaseStream.Close();
				}
			}
		}

		private void _AddEnumeration(string sourcePath, string destPath, string password, bool replace, ProgressDelegate progress, int compLevel)
		{			
			this.CreateDirectory(destPath);
			string[] dirs = Directory.GetDirectories(sourcePath);
			foreach (string dir in dirs)
			{								
				// Subfolders are mirrored under the destination by their own names.
				this._AddEnumeration(dir, destPath + @"\" + this.GetEntryName(dir), password, replace, progress, compLevel);
			}
			string[] files = Directory.GetFiles(sourcePath);
			foreach (string file in files)
			{
				this._Add(file, destPath, password, replace, progress, compLevel);
			}
		}

		/// <summary>
		/// Adds a file or directory with entries to a zip archive.
		/// </summary>
		/// <param name="sourcePath">An absolute or relative path to the file or directory to add to zip archive, or empty string or .\ to add all local entries.</param>
		/// <param name="destPath">The relative path to the directory in the archive where source will be stored.</param>
		/// <param name="replace">true to replace an existing entries.</param>
		/// <param name="progress">Delegate to callback progress.</param>
		/// <remarks>An empty string and .\ for destination path means the same as \.</remarks>
		public void Add(string sourcePath, string destPath, bool replace, ProgressDelegate progress)
		{
			this.Add(sourcePath, destPath, "", replace, progress);
		}

		/// <summary>
		/// Adds a file or directory with entries to a zip archive.
		/// </summary>
		/// <param name="sourcePath">An absolute or relative path to the file or directory to add to zip archive, or empty string or .\ to add all local entries.</param>
		/// <param name="destPath">The relative path to the directory in the archive where source will be stored.</param>
		/// <param name="replace">true to replace an existing entries.</param>
		/// <param name="compLevel">Compression level for new added file.</param>
		/// <param name="progress">Delegate to callback progress.</param>
		/// <remarks>An empty string and .\ for destination path means the same as \.</remarks>
		public void Add(string sourcePath, string destPath, bool replace, int compLevel, ProgressDelegate progress)
		{
			this.Add(sourcePath, destPath, "", replace, compLevel, progress);
		}

		/// <summary>
		/// Adds a file or directory with entries and his password to a zip archive.
		/// </summary>
		/// <param name="sourcePath">An absolute or relative path to the file or directory to add to zip archive, or empty string or .\ to add all local entries.</param>
		/// <param name="destPath">The relative path to the directory in the archive where source will be stored.</param>
		/// <param name="password">The password for encrypted entry; this can be a null reference.</param>
		/// <param name="replace">true to replace an existing entries.</param>
		/// <param name="progress">Delegate to callback progress.</param>
		/// <remarks>An empty string and .\ for destination path means the same as \.</remarks>
		public void Add(string sourcePath, string destPath, string password, bool replace, ProgressDelegate progress)
		{			
			this.Add(sourcePath, destPath, password, replace, ZipStream.DefaultCompression, progress);
		}

		/// <summary>
		/// Adds a file or directory with entries to a zip archive.
		/// </summary>
		/// <param name="sourcePath">An absolute or relative path to the file or directory to add to zip archive, or empty string or .\ to add all local entries.</param>
		/// <param name="destPath">The relative path to the directory in the archive where source will be stored.</param>
		/// <param name="password">The password for encrypted entry; this can be a null reference.</param>
		/// <param name="replace">true to replace an existing entries.</param>
		/// <param name="compLevel">Compression level for new added file.</param>
		/// <param name="progress">Delegate to callback progress.</param>
		public void Add(string sourcePath, string destPath, string password, bool replace, int compLevel, ProgressDelegate progress)
		{
			bool autoUpdate = this.AutoUpdate;
			this.AutoUpdate = false;
			destPath = this._ParsePath(destPath, false);
			// A trailing separator is removed, so Directory.Exists decides between adding one file
			// and adding a folder tree.
			if(sourcePath != @"\" && sourcePath.EndsWith(@"\"))
			{
				sourcePath = sourcePath.Remove(sourcePath.Length - 1, 1);
			}
			bool enumeration = Directory.Exists(sourcePath);
			if (enumeration == false)
			{
				this._Add(sourcePath, destPath, password, replace, progress, compLevel);
			}
			else
			{
				this._AddEnumeration(sourcePath, destPath, password, replace, progress, compLevel);
			}
			this.AutoUpdate = autoUpdate;
			if (this.AutoUpdate == true)
			{
				this.Update();
			}			
		}

		/// <summary>
		/// Gets or sets the text associated with this zip archive.
		/// </summary>
		public string Comment
		{
			get 
			{ 
				return this.m_Comment; 
			}
			set 
			{ 
				if (this.m_Comment != value) 
				{ 
					this.m_Comment = value; 
					this.m_bDirty = true; 
				} 
			}
		}
		
		/// <summary>
		/// Gets or sets a temporary directory.
		/// </summary> 
		public string Temp
		{
			get { return m_Temp; }
			// Ends with a separator, as Initialize makes the default one.
			set { m_Temp = value.EndsWith(@"\") ? value : value + @"\"; }
		}

		/// <summary>
		/// Gets the zip archive's name.
		/// </summary>
		public string Name
		{
			get { return this.m_Name; }
			set { this.m_Name = value; }
		}

		/// <summary>
		/// Gets or sets the encoding of zip archive.
		/// </summary>
		public static Encoding Encoding
		{
			get { return ZipArchive.m_Encoding; }
			set { ZipArchive.m_Encoding = value; }
		}

		/// <summary>
		/// Copies the block of bytes within the zip archive. A source and a destination can overlap.
		/// </summary>
		/// <param name="from">Position of the bytes that will be copied.</param>
		/// <param name="to">Destination position of the bytes that will be copied.</param>
		/// <param name="count">The number of bytes that will be copied.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _CopyBlock(int from, int to, int count)
		{
			// Only forward-to-lower copies are allowed. Reading ahead of writing means overlapping
			// ranges are copied correctly block by block.
			if (to > from) /* backward copy */
			{
				return Internals.ZipArchiveError.Corrupt;
			}
			if (from == to) /* no copy */
			{
				// Nothing moves, but the position is still left after the block, as later writes
				// expect.
				this.m_parentStream.Seek(to + count, SeekOrigin.Begin);
				return Internals.ZipArchiveError.OK;
			}
			do
			{
				int length = BLOCK_SIZE;
				if (count < BLOCK_SIZE)
				{
					length = count;
				}
				this.m_parentStream.Seek(from, SeekOrigin.Begin);
				this.m_parentStream.Read(BLOCK, 0, length);
				this.m_parentStream.Seek(to, SeekOrigin.Begin);
				this.m_parentStream.Write(BLOCK, 0, length);

				from += length;
				to += length;
				count -= length;
			} while (count > 0);
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Copies the block of bytes up to the end of the stream within the stream. A source and a destination can overlap.
		/// </summary>
		/// <param name="from">Position of the bytes that will be copied.</param>
		/// <param name="to">Destination position of the bytes that will be copied.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _CopyBlock(int from, int to)
		{
			// Opposite direction to the three-argument overload: data moves to higher offsets, so
			// it copies from the tail backwards to keep overlapping bytes intact.
			if (to < from) /* backward copy */
			{
				return Internals.ZipArchiveError.Corrupt;
			}
			if (from == to) /* no copy */
			{
				return Internals.ZipArchiveError.OK;
			}
			// Copies from 'from' to the end of the stream, growing the stream first so the shifted
			// tail fits. For example, with a length of 1000, from=200 and to=210, 800 bytes move
			// and the length becomes 1010.
			int count = (int)this.m_parentStream.Length - from;
			if (this.m_parentStream.Length < to + count)
			{
				this.m_parentStream.SetLength(to + count);
			}
			from += count;
			to += count;
			do
			{
				int length = BLOCK_SIZE;
				if (count < BLOCK_SIZE)
				{
					length = count;
				}
				this.m_parentStream.Seek(from - length, SeekOrigin.Begin);
				this.m_parentStream.Read(BLOCK, 0, length);
				this.m_parentStream.Seek(to - length, SeekOrigin.Begin);
				this.m_parentStream.Write(BLOCK, 0, length);

				from -= length;
				to -= length;
				count -= length;
			} while (count > 0);
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Copies the block of bytes from temporary file to zip file.
		/// </summary>
		/// <param name="entry">A zip entry.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _CopyBlock(Internals.ZipFileEntry entry)
		{
			// An entry without a temporary file has no data to append, such as a new directory.
			if (entry.m_tempFile == "" || entry.m_tempFile == null)
			{
				return Internals.ZipArchiveError.OK;
			}
			FileStream fs = null;
			try
			{
				fs = new FileStream(entry.m_tempFile, FileMode.Open, FileAccess.Read, FileShare.None);
				int length = BLOCK_SIZE;
				// A short read means the end of the temporary file. The file is deleted once its
				// bytes are in the archive.
				while (length == BLOCK_SIZE)
				{
					length = fs.Read(BLOCK, 0, BLOCK_SIZE);
					this.m_parentStream.Write(BLOCK, 0, length);
				}
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
			System.IO.File.Delete(entry.m_tempFile);
			this.m_tempFiles.Remove(entry.m_tempFile);
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Gets zip entries. 
		/// </summary>
		/// <param name="ecdir">An end of central directory.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _GetZipFileList(Internals.EndDirectoryHeader ecdir)
		{
			/* this implementation handles only non-multipart zip archives */
			if (ecdir.m_centralDirectoryStartDiskNumber != 0 || ecdir.m_diskNumber != 0)
			{
				return Internals.ZipArchiveError.NoMultiPart;
			}			
			int numEntries = ecdir.m_numEntries;
			// The central directory is taken to end right where the end record begins. Its start
			// is therefore m_offset - m_size. For example, a record at 5000 with a 460-byte
			// directory gives a start of 4540.
			int offset = ecdir.m_offset - ecdir.m_size;
			// The derived start overrides the stored offset. It may lie past the stored value (for
			// bytes prepended to the archive) but never before it, or the archive is reported
			// corrupt.
			if(offset >= ecdir.m_offsetToStart)
			{
				ecdir.m_offsetToStart = offset;
			}
			else
			{
				return Internals.ZipArchiveError.Corrupt;
			}	
			this.m_parentStream.Seek(ecdir.m_offsetToStart, SeekOrigin.Begin);		
			/* Over all zip entries */		
			for (int i = 0; i < numEntries; i++)
			{
				Internals.CentralDirectoryHeader cdir = new Internals.CentralDirectoryHeader();
				Internals.ZipFileEntry zEntry = new Internals.ZipFileEntry();
				zEntry.Update += new EventHandler(this._OnEntryUpdate);
				Internals.ZipArchiveError retval = this._ReadZipFileEntry(i, cdir, zEntry);
				if (retval != Internals.ZipArchiveError.OK)
				{
					return retval;
				}			
				this.m_zipEntries.Add(zEntry);
			}	
			// Iterates over a copy because _AddDummyFolder appends to m_zipEntries while the loop
			// runs.
			ArrayList entries = (ArrayList)this.m_zipEntries.Clone();
			for(int i = 0; i < entries.Count; i++)
			{
				Internals.ZipFileEntry entry = (Internals.ZipFileEntry)entries[i];
				// Gives every stored path a parent directory entry, so listing and navigation work
				// for archives that store only file names.
				this._AddDummyFolder(entry.m_fileName);				
			}			
			return Internals.ZipArchiveError.OK;
		}

        /// <summary>
        /// Recursively creates missing parent folders below the root. They are marked m_ignore so
        /// they are never written back to the archive and never count as changes in Update.
        /// </summary>
        private bool _AddDummyFolder(string fileName)
		{
			string parent = this.GetEntryParent(fileName);
			parent = this._ParsePath(parent, false);
			Internals.ZipFileEntry entry = this._GetZipFileEntry(parent);
		
			if(parent.EndsWith(@"\") == false)
			{
				parent += @"\";
			} 
            // Ancestors are created first, then this parent. The order of entries in the list does
            // not matter here because callers sort it later.
            if(entry == null && parent != @"\")
			{
				this._AddDummyFolder(parent);
				Internals.ZipFileEntry newEntry = this._CreateZipFileEntry(parent, true);
				newEntry.m_ignore = true;
				this.m_zipEntries.Add(newEntry);
				return true;
			}
			return true;
		}

		/// <summary>
		/// Reads zip entry information from current position in zip archive .
		/// </summary>
		/// <param name="index">An index of zip entry.</param>
		/// <param name="cdir">A central directory.</param>
		/// <param name="entry">Zip entry.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _ReadZipFileEntry(int index, Internals.CentralDirectoryHeader cdir, Internals.ZipFileEntry entry)
		{
			bool isDir;
			int offsetToCentralDir = (int)this.m_parentStream.Position;
			Internals.ZipArchiveError retval = this._ReadCentralDirEntry(cdir);
			if (retval != Internals.ZipArchiveError.OK)
			{
				return retval;
			}
			entry.m_offsetToCentralDir = offsetToCentralDir;
			entry.m_offsetToLocalHeader = cdir.m_offsetToLocalHeader;
			entry.m_modDate = this._MSDosTimeToDatetime(cdir.m_modDate);
			entry.m_size = cdir.m_size;
			entry.m_compSize = cdir.m_compSize;
			entry.m_crc = cdir.m_crc32;
			entry.m_flags = Internals.ZipFileFlags.None;
			// The directory bit (0x10) is that of the DOS attribute byte in the external attributes.
			isDir = (cdir.m_externalAttr & Internals.Const.FILE_ATTRIBUTE_DIRECTORY) == Internals.Const.FILE_ATTRIBUTE_DIRECTORY;
			if(isDir == true)
			{
				entry.m_flags |= Internals.ZipFileFlags.ZipEntry_Directory;
			}
			// General purpose flag bit 0 marks encryption. Bit 3 marks that sizes and CRC follow
			// the data in a trailing descriptor.
			if ((cdir.m_flags & Internals.Const.CENTRAL_DIR_FLAG_ENCRYPTED) != 0)
			{
				entry.m_flags |= Internals.ZipFileFlags.ZipEntry_Encrypted;
			}
			if ((cdir.m_flags & Internals.Const.CENTRAL_DIR_FLAG_EXTENDED) != 0)
			{
				entry.m_flags |= Internals.ZipFileFlags.ZipEntry_Extended;
			}
			// Only method 8 counts as deflated. Every other method is treated as stored.
			if (cdir.m_compMethod == Internals.Const.Z_DEFLATED)
			{
				entry.m_flags |= Internals.ZipFileFlags.ZipEntry_Deflated;
			}
			else
			{
				entry.m_flags |= Internals.ZipFileFlags.ZipEntry_Stored;
			}
			if (cdir.m_nameLength > 0)
			{
				byte[] filename = new byte[cdir.m_nameLength];
				if (this.m_parentStream.Read(filename, 0, cdir.m_nameLength) != cdir.m_nameLength)
				{
					filename = null;
					return Internals.ZipArchiveError.Read;
				}
				entry.m_fileName = Encoding.GetString(filename, 0, cdir.m_nameLength);						
				// Names are kept internally with backslashes and no leading separator. A directory
				// name also loses its trailing separator, which is the form _GetZipFileEntry
				// compares against.
				entry.m_fileName = entry.m_fileName.Replace(@"/", @"\");
				if (entry.m_fileName.StartsWith(@"\") == true)
				{
					entry.m_fileName = entry.m_fileName.Remove(0, 1);
				}
				if (isDir == true && entry.m_fileName.EndsWith(@"\") == true)
				{
					entry.m_fileName = entry.m_fileName.Remove(entry.m_fileName.Length - 1, 1);
				}
				entry.m_level = this._PathToLevel(entry.m_fileName);				
			}
			else
			{
				// An entry with no name gets a synthetic name built from its index, so lookups
				// still have a key.
				entry.m_fileName = String.Format("Stdin{0}", index);
				entry.m_level = 0;
			}
			int remaining = cdir.m_extraLength + cdir.m_commentLength;
			// The name, extra field and comment lengths together must fit in 65535 bytes, or the
			// entry is rejected as corrupt.
			if (remaining + cdir.m_nameLength > 65535)
			{
				return Internals.ZipArchiveError.Corrupt;
			}
			if (cdir.m_extraLength > 0)
			{
				entry.m_extraBytes = new byte[cdir.m_extraLength];
				if (this.m_parentStream.Read(entry.m_extraBytes, 0, cdir.m_extraLength) != cdir.m_extraLength)
				{
					entry.m_extraBytes = null;
					return Internals.ZipArchiveError.Read;
				}
			}
			if (cdir.m_commentLength > 0)
			{
				byte[] comment = new byte[cdir.m_commentLength];
				if (this.m_parentStream.Read(comment, 0, cdir.m_commentLength) != cdir.m_commentLength)
				{
					entry.m_comment = "";
					return Internals.ZipArchiveError.Read;
				}
				entry.m_comment = Encoding.GetString(comment, 0, cdir.m_commentLength);
			}
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Write a zip entry to zip archive on current position.
		/// </summary>
		/// <param name="entry">A zip entry.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _WriteZipFileEntry(Internals.ZipFileEntry entry)
		{
			byte[] bytes = null;
			Internals.CentralDirectoryHeader cdir = new Internals.CentralDirectoryHeader();
			cdir.m_offsetToLocalHeader = entry.m_offsetToLocalHeader;
			cdir.m_modDate = this._DatetimeToMSDosTime(entry.m_modDate);
			cdir.m_size = entry.m_size;
			cdir.m_compSize = entry.m_compSize;
			cdir.m_crc32 = entry.m_crc;			
			cdir.m_flags = 0;
			cdir.m_externalAttr = 0;
			if((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Directory) != 0)
			{
				cdir.m_externalAttr |= Internals.Const.FILE_ATTRIBUTE_DIRECTORY;
			}
			if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Encrypted) != 0)
			{
				cdir.m_flags |= Internals.Const.CENTRAL_DIR_FLAG_ENCRYPTED;
			}
			if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Extended) != 0)
			{
				cdir.m_flags |= Internals.Const.CENTRAL_DIR_FLAG_EXTENDED;
			}			
			if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Deflated) != 0)
			{
				cdir.m_compMethod = Internals.Const.Z_DEFLATED;
			}
			else
			{
				cdir.m_compMethod = Internals.Const.Z_STORED;
			}
			if (entry.m_fileName == null)
			{
				cdir.m_nameLength = 0;
			}
			else
			{
				cdir.m_nameLength = (ushort)this._GetNameBytes(entry).Length;
			}
			if (entry.m_extraBytes == null)
			{
				cdir.m_extraLength = 0;
			}
			else
			{
				cdir.m_extraLength = (ushort)entry.m_extraBytes.Length;
			}
			if (entry.m_comment == null)
			{
				cdir.m_commentLength = 0;
			}
			else
			{
				cdir.m_commentLength = (ushort)Encoding.GetByteCount(entry.m_comment);
			}
			// The central directory offset is recorded as written. The flags reset below clear the
			// new and dirty state once the entry is on disk.
			entry.m_offsetToCentralDir = (int)this.m_parentStream.Position;
			cdir.Write(this.m_parentStream);
			if (cdir.m_nameLength > 0)
			{
				bytes = this._GetNameBytes(entry);
				this.m_parentStream.Write(bytes, 0, bytes.Length);
			}
			if (cdir.m_extraLength > 0)
			{
				this.m_parentStream.Write(entry.m_extraBytes, 0, entry.m_extraBytes.Length);
			}
			if (cdir.m_commentLength > 0)
			{
				bytes = Encoding.GetBytes(entry.m_comment);
				this.m_parentStream.Write(bytes, 0, bytes.Length);
			}
			entry.m_new = false; 
			entry.m_tempFile = "";
			entry.bDirty = false;
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Creates a new zip entry with specified name.
		/// </summary>
		/// <param name="name">Name of zip entry.</param>
		/// <param name="bDir">A flag to indicate whether an entry is a directory.</param>
		/// <returns>The new zip entry.</returns>
		private Internals.ZipFileEntry _CreateZipFileEntry(string name, bool bDir)
		{
			if (name.StartsWith(@"\") == true)
			{
				name = name.Remove(0, 1);
			}
			if (name.EndsWith(@"\") == true)
			{
				name = name.Remove(name.Length - 1, 1);
			}
			Internals.ZipFileEntry entry = new Internals.ZipFileEntry();
			entry.Update += new EventHandler(this._OnEntryUpdate);
			entry.m_fileName = name;
			entry.bDirty = true;
			entry.m_new = true;
            if (bDir)
			{
				entry.m_flags |= Internals.ZipFileFlags.ZipEntry_Directory;
			}			
			return entry;
		}

		/// <summary>
		/// Gets zip entry with specified name.
		/// </summary>
		/// <param name="filename">Name of zip entry.</param>
		/// <returns>Zip entry or a null if zip entry was not found.</returns>
		private Internals.ZipFileEntry _GetZipFileEntry(string filename)
		{
			// Lookup ignores a leading or trailing separator. Unless case-sensitive, it compares
			// lower-cased names. Entries marked removed are never returned.
			if (filename.StartsWith(@"\") == true)
			{
				filename = filename.Remove(0, 1);
			}
			if (filename.EndsWith(@"\") == true)
			{
				filename = filename.Remove(filename.Length - 1, 1);
			}
			if(this.m_caseSensitive == false)
			{
				filename = filename.ToLower();
			}
			foreach (Internals.ZipFileEntry entry in this.m_zipEntries)
			{		
				if (entry.GetName(this.m_caseSensitive) == filename && !entry.IsRemoved())
				{					
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Read a central directory entry.
		/// </summary>
		/// <param name="cdir">A central directory.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _ReadCentralDirEntry(Internals.CentralDirectoryHeader cdir)
		{					
			if (cdir.Read(this.m_parentStream) != Internals.CentralDirectoryHeader.Size)
			{					
				return Internals.ZipArchiveError.Read;
			}
			if (cdir.m_sig != Internals.Const.CENTRAL_DIRECTORY_SIGNATURE)
			{	
				return Internals.ZipArchiveError.InvalidSignature;
			}
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Reads the end of central directory.
		/// </summary>
		/// <param name="rec">End of central directory which would be read.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _ReadEndCentralDir(Internals.EndDirectoryHeader rec)
		{		
			// Scans backwards for the end-of-central-directory signature. The fixed part of that
			// record is 4 signature bytes plus 18 bytes, so the last possible start is Length -
			// 22.
			byte[] signatureBytes = new byte[4];
			int offset = 0;
			int size = (int)this.m_parentStream.Length - Internals.EndDirectoryHeader.Size - 4;

            // A stream shorter than 22 bytes cannot hold the record. For an empty one NotFound
            // makes Initialize write a fresh one, which is how an empty file becomes an archive.
            if(size < 0)
			{
				return Internals.ZipArchiveError.NotFound;
			}

			// Tries at most 4096 start positions from the end. A trailing archive comment longer
			// than about 4 KB pushes the record out of range, and the result is NotFound.
			int max = (4095 < size) ? 4095 : size;				
			for (int i = 0; i <= max; i++)
			{
				offset = (int)this.m_parentStream.Seek(size - i, SeekOrigin.Begin);				
				if (this.m_parentStream.Read(signatureBytes, 0, 4) != 4)
				{
					return Internals.ZipArchiveError.Read;
				}
				// The four bytes are assembled little-endian before being compared with the
				// signature value.
				int signature = signatureBytes[3] << 24 | signatureBytes[2] << 16 | signatureBytes[1] << 8 | signatureBytes[0];
				if (signature == Internals.Const.END_CENTRAL_DIRECTORY_SIGNATURE)
				{
					if (rec.Read(this.m_parentStream) != Internals.EndDirectoryHeader.Size)
					{
						return Internals.ZipArchiveError.Read;
					}
					// m_offset records where the record starts. _GetZipFileList derives the
					// central directory start from it, and _WriteEndCentralDir rewrites the record
					// at this position.
					rec.m_offset = offset;
					return Internals.ZipArchiveError.OK;
				}
			}
			return Internals.ZipArchiveError.NotFound;
		}

		/// <summary>
		/// Writes a end of central directory.
		/// </summary>
		/// <param name="rec">End of central directory which would be written.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _WriteEndCentralDir(Internals.EndDirectoryHeader rec)
		{						
			this.m_parentStream.Seek(rec.m_offset, SeekOrigin.Begin);
			rec.Write(this.m_parentStream);	
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Writes a local header.
		/// </summary>
		/// <param name="entry">Zip entry which would be written.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _WriteLocalHeader(Internals.ZipFileEntry entry)
		{			
			entry.m_offsetToLocalHeader = (int)this.m_parentStream.Position;
			Internals.LocalFileHeader lfh = new Internals.LocalFileHeader();
			lfh.m_modDate = this._DatetimeToMSDosTime(entry.m_modDate);
			lfh.m_size = entry.m_size;
			lfh.m_compSize = entry.m_compSize;			
			lfh.m_crc32 = entry.m_crc;
			lfh.m_flags = 0;			
			if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Encrypted) != 0 )
			{
				lfh.m_flags |= Internals.Const.CENTRAL_DIR_FLAG_ENCRYPTED;
			}
			if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Extended) != 0)
			{
				lfh.m_flags |= Internals.Const.CENTRAL_DIR_FLAG_EXTENDED;
			}
			if ((entry.m_flags & Internals.ZipFileFlags.ZipEntry_Deflated) != 0)
			{
				lfh.m_compMethod = Internals.Const.Z_DEFLATED;
			}
			else
			{
				lfh.m_compMethod = Internals.Const.Z_STORED;
			}			
			if (entry.m_fileName == null)
			{
				lfh.m_nameLength = 0;
			}
			else
			{
				lfh.m_nameLength = (ushort)this._GetNameBytes(entry).Length;
			}
			if (entry.m_extraBytes == null)
			{
				lfh.m_extraLength = 0;
			}
			else
			{
				lfh.m_extraLength = (ushort)entry.m_extraBytes.Length;
			}
			
			lfh.Write(this.m_parentStream);
			if (lfh.m_nameLength > 0)
			{
				byte[] bytes = this._GetNameBytes(entry);
				this.m_parentStream.Write(bytes, 0, bytes.Length);
			}
			if (lfh.m_extraLength > 0)
			{
				this.m_parentStream.Write(entry.m_extraBytes, 0, entry.m_extraBytes.Length);
			}
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Writes an extended header.
		/// </summary>
		/// <param name="entry">Zip entry which would be written.</param>
		/// <returns>Zip archive error.</returns>
		private Internals.ZipArchiveError _WriteExtendedHeader(Internals.ZipFileEntry entry) 
		{
			Internals.ExtendedFileHeader ext = new Internals.ExtendedFileHeader();
			ext.m_crc32 = entry.m_crc;
			ext.m_size = entry.m_size;
			ext.m_compSize = entry.m_compSize;
			ext.Write(this.m_parentStream);
			return Internals.ZipArchiveError.OK;
		}

		/// <summary>
		/// Gets zip entry header size.
		/// </summary>
		/// <param name="entry">Zip entry which header size would be measured.</param>
		/// <returns>Zip entry header size.</returns>
        private int _GetEntryHeaderSize(Internals.ZipFileEntry entry)
		{
			// The fixed local header size, plus the name and extra field lengths, as the writers
			// count them.
			int length = Internals.LocalFileHeader.Size;
			if (entry.m_fileName != null)
			{
				length += this._GetNameBytes(entry).Length;
			}
			if (entry.m_extraBytes != null)
			{
				length += entry.m_extraBytes.Length;
			}
			return length;
		}

		/// <summary>
		/// Gets the name of an entry as it is written in its headers: '/' separated, and a
		/// directory ends with '/' (APPNOTE 4.4.17).
		/// </summary>
		/// <param name="entry">Zip entry.</param>
		/// <returns>The encoded name.</returns>
		private byte[] _GetNameBytes(Internals.ZipFileEntry entry)
		{
			return Encoding.GetBytes(entry.m_fileName.Replace(@"\", "/") + (entry.IsDirectory() ? "/" : ""));
		}

		/// <summary>
		/// Converts path to level for each slash.
		/// </summary>
		/// <param name="path">A path string.</param>
		/// <returns>A level count.</returns>
		private byte _PathToLevel(string path)
		{
			byte level = 0;
			int pos = 0;

			while ((pos = path.IndexOf('\\', pos + 1)) >= 0)
			{
				if (pos != path.Length - 1)
				{
					level++;
				}
			}
			return level;
		}

		/// <summary>
		/// Gets entries to which match the search pattern.
		/// </summary>
		/// <param name="path">Search pattern for entries.</param>
		/// <param name="searchPattern">Search pattern.</param>
		/// <param name="bIncludeDirs">A flag to indicate whether directories should be included.</param>
		/// <param name="bIncludeFiles">A flag to indicate whether files should be included.</param>
		/// <returns>Array of strings with entry names.</returns>
		private string[] _GetEntries(string path, string searchPattern, bool bIncludeDirs, bool bIncludeFiles)
		{
			Internals.ZipFileEntry entry = null;

			// An empty path lists the root. Other paths are compared without leading or trailing
			// separators.
			if (path == null || path == "")
			{
				path = @"\";
			}
			if (searchPattern == null)
			{
				searchPattern = "*";
			}
			if (path != @"\" && path.EndsWith(@"\") == true)
			{
				path = path.Remove(path.Length - 1, 1);
			}
			if (path != @"\" && path.StartsWith(@"\") == true)
			{
				path = path.Remove(0, 1);
			}
			if (path != @"\" && this._GetZipFileEntry(path) == null)
			{
				throw new DirectoryNotFoundException(path);
			}
			if (this.m_caseSensitive == false)
			{
				path = path.ToLower();
				searchPattern = searchPattern.ToLower();
			}
			ArrayList entries = new ArrayList();
			for (int i = 0; i < this.m_zipEntries.Count; i++)
			{
				entry = (Internals.ZipFileEntry)this.m_zipEntries[i];
				string name = entry.GetName(this.m_caseSensitive);
				if (bIncludeDirs == false && entry.IsDirectory() == true)
				{
					continue;
				}
				if (bIncludeFiles == false && entry.IsDirectory() == false)
				{
					continue;
				}
				string parent = this.GetEntryParent(name);
				if (parent != null)
				{
					if (parent != @"\" && parent.EndsWith(@"\") == true)
					{
						parent = parent.Remove(parent.Length - 1, 1);
					}
					// Only direct children whose name matches the pattern are returned, and
					// removed entries are skipped.
					if (entry.IsRemoved() == false && parent == path && this._Filter(this.GetEntryName(name), searchPattern))
					{
						entries.Add(entry.GetName(true));
					}
				}
			}
			return (string[])entries.ToArray(typeof(string));
		}	

		/// <summary>
		/// Converts MSDOS time to .NET DateTime format.
		/// </summary>
		/// <param name="dosDateTime">MSDOS date and time.</param>
		/// <returns>Date and time in .NET format.</returns>
		private DateTime _MSDosTimeToDatetime(uint dosDateTime)
		{
			// Zero is treated as "no date" and gives DateTime's default value rather than an
			// invalid month or day.
			if (dosDateTime == 0)
			{
				return new DateTime();
			} 
			// The reverse of the packing in _DatetimeToMSDosTime, which follows. The seconds field is
			// doubled, so odd seconds are lost in a round trip.
			return new DateTime((((int)dosDateTime >> 25) & 0x7F) + 1980, ((int)dosDateTime >> 21) & 0x0F, ((int)dosDateTime >> 16) & 0x1F,
						((int)dosDateTime >> 11) & 0x1F, ((int)dosDateTime >> 5) & 0x3F, ((int)dosDateTime & 0x1F) * 2 );
		}

		/// <summary>
		/// Converts .NET DateTime to MSDOS time format.
		/// </summary>
		/// <param name="datetime">Date and time in .NET format.</param>
		/// <returns>MSDOS date and time.</returns>
		private uint _DatetimeToMSDosTime(DateTime datetime)
		{
			// Packs the DOS date and time: year since 1980 in 7 bits, then month, day, hour and
			// minute, and seconds halved in 5 bits. For example, 2010-03-15 14:30:20 becomes year
			// 30, month 3, day 15, hour 14, minute 30 and field 10. Years before 1980 give a
			// negative value.
			int ret = (datetime.Year - 1980) << 25;
			ret |= ((datetime.Month) & 0x0F) << 21;
			ret |= ((datetime.Day) & 0x1F) << 16;
			ret |= ((datetime.Hour) & 0x1F) << 11;
			ret |= ((datetime.Minute) & 0x3F) << 5;
			ret |= ((datetime.Second) / 2) & 0x1F;		
			return (uint)ret;
		}

		/// <summary>
		/// Gets new unique temporary file path.
		/// </summary>
		/// <returns>Temporary file path.</returns>
		private string _GetTempFileName()
		{			
			// Picks one more than the highest number among existing "_rzl<n>.tmp" files in the
			// temp folder. Files whose suffix is not a number are ignored. For example, _rzl3 and
			// _rzl7 give _rzl8.
			int count = 0;
			string[] entries = Directory.GetFiles(this.m_Temp, "_rzl*.tmp");
			foreach (string entryName in entries)
			{
				string name = Path.GetFileNameWithoutExtension(entryName).Replace("_rzl", "");
				try
				{
					int index = Convert.ToInt32(name);
					count = (index > count) ? index : count;
				}
				catch
				{
				}
			}
			count++;
			return this.m_Temp + "_rzl" + count.ToString() + ".tmp";
		}

		/// <summary>
		/// Glob matcher: '*' matches zero or more characters and '?' exactly one. wildcard records
		/// that a '*' came earlier, which allows a mismatched literal to retry one character
		/// further on.
		/// </summary>
		private bool _FilterRecursive(string name, int name_pos, string filter, int filter_pos, bool wildcard)
		{
			while (true)
			{
				char fc = filter_pos == filter.Length ? '\0' : filter[filter_pos++];
				switch (fc)
				{
					/* Any string of zero or more characters. */
					case '*':
						// A trailing '*' matches whatever remains of the name.
						if (filter_pos == filter.Length)
						{
							return true;
						}
						while (name_pos < name.Length)
						{
							// Tries every possible split point for the '*' until the rest of the
							// pattern matches.
							if (this._FilterRecursive(name, name_pos++, filter, filter_pos, true))
							{
								return true;
							}
						}
						return false;

					/* Any single character. */
					case '?':
						if (name_pos == name.Length)
						{
							return false;
						}
						name_pos++;
						break;

					/* End of filter means name must be finished. */
					default:
						if (name_pos == name.Length)
						{
							// fc is '\0' only when the filter is exhausted, so a match requires
							// both the name and the filter to end together.
							return fc == '\0';
						}
						char nc = name[name_pos++];
						if (nc == fc)
						{
							break;
						}
						if (!wildcard)
						{
							return false;
						}
						// Re-tries the same filter character against the next name character.
						if (this._FilterRecursive(name, name_pos, filter, filter_pos - 1, wildcard))
						{
							return true;
						}
						return false;
				}
			}
		}

		/// <summary>
		/// Check a name for match.
		/// </summary>
		/// <param name="name">Name to be checked.</param>
		/// <param name="filter">Found name been matched the filter.</param>
		/// <returns>True if name match the filter otherwise false.</returns>
		private bool _Filter(string name, string filter)
		{
			// A name without an extension gets a trailing dot, so patterns such as "*." match it.
			// For example, "readme" is tested as "readme.".
			if (name.IndexOf(".") < 0)
			{
				name = name + ".";
			}			
			// These two patterns match every name without running the matcher.
			if (filter == "*" || filter == "*.*")
			{
				return true;
			}
			return this._FilterRecursive(name, 0, filter, 0, false);
		}

		/// <summary>
		/// Parses path to zip entry.
		/// </summary>
		/// <param name="path">Path to zip entry.</param>
		/// <param name="fsPath">Flag to indicate file system path.</param>
		/// <returns>Parsed path to zip entry.</returns>
		private string _ParsePath(string path, bool fsPath)
		{
			// On the platform id checked here, no leading separator is forced. A file-system path
			// beginning with two separators keeps them, because skipping starts the scan after
			// them.
			bool symbian = Environment.OSVersion.Platform == SYMBIAN_OS;
			if (path == null)
			{
				path = "";
			}
			if (!symbian && path.StartsWith(@"\") == false)
			{
				path = @"\" + path;
			}
			path = path.Replace("/", @"\");
			char lastChar = '\0';
			bool dotDot = false;
			int skipping = 0;
			if (fsPath == true)
			{
				if (symbian == true && path.StartsWith(@"\\"))
				{
					skipping = 2;
				}
			}
            for (int i = skipping; i < path.Length; i++)
			{
				char curChar = path[i];
				// Repeated separators are collapsed. For example, "a\\\b" becomes "a\b".
				if (!dotDot && lastChar == '\\' && curChar == '\\')
				{
					path = path.Remove(i, 1);
					i--;
				}
				else if (lastChar == '\\' && curChar == '.')
				{
					dotDot = true;
				}
				else
				{
					// A separator right after a "\." sequence, as in "\.\" or "\..\", is rejected,
					// so relative segments cannot appear in entry paths.
					if (dotDot == true)
					{
						if( curChar == '\\')
						{
							throw new ArgumentException("Invalid path: " + path);
						}
					}
					dotDot = false;
					lastChar = curChar;
				}
			}
			return path;
		}

        private void _OnEntryUpdate(object sender, EventArgs e)
		{
			if(this.AutoUpdate == true)
			{
				this.Update();
			}
		}
	}
}
