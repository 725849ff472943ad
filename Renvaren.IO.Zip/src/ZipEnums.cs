#region using ...
#endregion


namespace Renvaren.IO.Zip
{
	/// <summary>Indicates whether to compress or decompress data.</summary>
	public enum ZipStreamMode
	{
		/// <summary>Indicates that the stream is decompressing.</summary>
		Read,
		/// <summary>Indicates that the stream is compressing.</summary>
		Write
	}
		
	/// <summary>Access mode to a zip file.</summary>
	public enum ZipFileMode
	{
		/// <summary>Extracts files from an existing archive.</summary>
		Extract,
        
		/// <summary>Adds files only if archive does not contain the same file (the same name ignoring case). If 
		/// archive does not exist it will be created.</summary>
		Add,
        
		/// <summary>Always adds the file.</summary>
		AddReplace,
        
        /// <summary>Replace files in an existing zip archive. If file does not exists, file will be added.</summary>
        Replace
	}

    /// <summary>Specifies whether to open a zip file for reading, writing, or both reading and writing. </summary>
    public enum ZipArchiveMode
    {

        /// <summary>Specifies that a new zip file should be created. If the file already exists, it will be overwritten and the new file will have no content. </summary>
        Create,
        
        /// <summary>Specifies that a file should be created.</summary>
        CreateNew,
        /// <summary>Specifies that an existing file should be opened.</summary>
        Open,
        /// <summary>Specifies that a file should be opened if it exists, otherwise a new file should be created.</summary>
        OpenOrCreate,
    }

} // namespace Renvaren.IO.Zip
