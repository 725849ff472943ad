using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Renvaren.IO.Zip.Internals;

namespace Renvaren.IO.Zip
{	
	/// <summary>Represents a stream of a zip archive.</summary>
	public class ZipStream : Stream
	{	

		#region Private fields

		//creates delegate for async call to this.Write()
		private delegate void WriteDelegate(byte[] array, int offset, int count);		
				
		//creates delegate for async call to this.Read()
		private delegate int ReadDelegate(byte[] array, int offset, int count);
		
		//delegate instance for asynchronous read call
		private ReadDelegate 	m_readDelegate;
		//delegate instance for asynchronous write call
		private WriteDelegate	m_writeDelegate;		

		// event handlers
		private System.EventHandler			mClosed;
		
		private string	m_Name;

		private bool	m_bClosed;
		
		private Deflater	m_Deflater;
		private Inflater	m_Inflater;
		private System.IO.Stream m_parentStream;	
		private int				m_Level		= ZipStream.DefaultCompression;

		private z_stream		m_zStream;
		ZipStreamMode			m_Mode		= ZipStreamMode.Write;
		byte[]					m_buf;
		bool					m_bUseCrc	= true;

				
		long					m_offset;
		long					m_initOffset;
		long					m_parentOffset;
		long					m_Length;
		bool					m_knowLength;

		bool					m_eof;		
		uint					m_crc;
		uint					m_CryptSeed;

		Crypt					cr;
		bool					m_bEncrypted;
        
		#endregion
		#region Public constructors
		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode) : this (stream, name, mode, -1, "", -1, true, DefaultBufferSize)
		{}

		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="password">Password used for en[de]cryption</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, string password) : this (stream, name, mode, -1, password, -1, true, DefaultBufferSize)
		{}


		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="password">Password used for en[de]cryption</param>
		/// <param name="level">Compression level (0-9, -1 for default)</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, int level, string password) : this (stream, name, mode, level, password, -1, true, DefaultBufferSize)
		{}

		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="password">Password used for en[de]cryption</param>
		/// <param name="cryptSeed">Crc32 seed value used for header en[de]cryption</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, string password, int cryptSeed) : this (stream, name, mode, -1, password, cryptSeed, true, DefaultBufferSize)
		{}

		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="level">Compression level (0-9, -1 for default)</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, int level) : this (stream, name, mode, level, "", -1, true, DefaultBufferSize)
		{}

		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="level">Compression level (0-9, -1 for default)</param>
		/// <param name="password">Password used for en[de]cryption</param>
		/// <param name="cryptSeed">Crc32 seed value used for header en[de]cryption</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, int level, string password, int cryptSeed) : this (stream, name, mode, level, password, cryptSeed, true, DefaultBufferSize)
		{}

		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="level">Compression level (0-9, -1 for default)</param>
		/// <param name="password">Password used for en[de]cryption</param>
		/// <param name="cryptSeed">Crc32 seed value used for header en[de]cryption</param>
		/// <param name="useCrc">Flag to set stream crc</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, int level, string password, int cryptSeed, bool useCrc) : this (stream, name, mode, level, password, cryptSeed, useCrc, DefaultBufferSize)
		{}

		/// <summary>Creates a new instance of <see cref="Renvaren.IO.Zip.ZipStream"/>
		/// class.</summary>
		/// <param name="stream">Input stream (readable for decompression, writable for compression)</param>
		/// <param name="mode">Read or write access</param>
		/// <param name="name">Name appended to zip stream header</param>
		/// <param name="level">Compression level (0-9, -1 for default)</param>
		/// <param name="password">Password used for en[de]cryption</param>
		/// <param name="cryptSeed">Crc32 seed value used for header en[de]cryption</param>
		/// <param name="useCrc">Flag to set stream crc</param>
		/// <param name="bufferSize">Size of buffer</param>
		public ZipStream(Stream stream, string name, ZipStreamMode mode, int level, string password, int cryptSeed, bool useCrc, int bufferSize)
		{

			// Valid levels are -1 (default) through 9; anything else is rejected before any state
			// is created.
			if (level < -1 || level > BestCompression)
				throw new ArgumentOutOfRangeException("Compression level must be between 0 and 9, or -1 for default compression.");

			if (stream == null)
				throw new System.NullReferenceException("Stream cannot be null.");

			// Delegates are bound once here so BeginRead/BeginWrite can run the synchronous
			// Read/Write on another thread.
			m_readDelegate = new ZipStream.ReadDelegate(Read);
			m_writeDelegate = new ZipStream.WriteDelegate(Write);

			m_Level = level;
			m_Name = (name == null ? "" : name);
			m_Mode = mode;

			m_buf = new byte[bufferSize];
			m_zStream = new z_stream();

			m_parentStream = stream;

			m_bUseCrc = useCrc;
			m_crc = 0;

			// Password must be set before CryptSeed, because a seed of -1 is derived from the
			// password. A null password means none, as an empty one.
			cr = new Crypt();	
			cr.Password = (password == null ? "" : password);
			CryptSeed = cryptSeed;
			m_bEncrypted = false;
			
			m_offset = 0;
			// Records where the zip data starts in the parent; for a non-seekable stream offsets
			// are counted from 0.
			if (m_parentStream.CanSeek)
				m_parentOffset = m_initOffset = stream.Position;
			else
				m_parentOffset = m_initOffset = 0;
			
			m_eof = false;
			m_bClosed = false;

			if (mode == ZipStreamMode.Write)
			{

				if (!stream.CanWrite)
					throw new ArgumentException("Input stream must be writtable.", "Stream stream");

				// An empty or null password means no encryption; otherwise the crypt header is
				// written before any compressed data.
				if (!(password == null || password == ""))
				{
					WriteCryptHeader();
					m_bEncrypted = true;
				}
                
				// The output buffer starts empty; Write flushes it to the parent only when
				// avail_out reaches 0.
				m_zStream.avail_out = (uint)m_buf.Length;
				m_zStream.next_out = m_buf;
				m_zStream.next_out_index = 0;

				//for compatibility with zlib library
				m_Deflater = new Deflater(m_zStream, level, ZipMethod.Deflated, -15,
					/* DEF_MEM_LEVEL*/ 8, ZipStrategy.DefaultStrategy);
				m_knowLength = true;
				m_Length = 0;
			}
			else
			{			
				//ReadMode
				if (!stream.CanRead)
					throw new ArgumentException("Input stream must be readable.", "Stream stream");

				if (!(password == null || password == ""))
				{
					// The crypt header is consumed first so the parent offset points at the first
					// encrypted data byte before the password check.
					ReadCryptHeader();

					m_bEncrypted = true;
					if (!CheckPassword())
						throw new InvalidPasswordException(m_Name);
				}

				//for compatibility with zlib library
				m_Inflater = new Inflater(m_zStream, -15);
			}
		}

		#endregion
               
		#region Properties

        /// <summary>Gets default buffer size.</summary>
        public static int DefaultBufferSize{get{ return 64*1024;}}

        //Gets buffer size.
        public int BufferSize{get{ return m_buf.Length;}}

        //Gets parent stream.
        public Stream BaseStream{get { return m_parentStream; }}

        /// <summary>Gets whether the stream is open for writing.</summary>
        public override bool CanWrite { get {
                // Read-only and closed streams both report false, so CanWrite and CanRead are
                // never true at the same time.
                if (m_Mode != ZipStreamMode.Write || m_bClosed == true)
                    return false;
                return true;
            }}

        /// <summary>
        /// Gets whether the stream is open for reading.
        /// </summary>
        public override bool CanRead { get {
                if (m_Mode != ZipStreamMode.Read || m_bClosed == true)
                    return false;
                return true;
            }}

        /// <summary>
        /// Always returns false.
        /// </summary>
        public override bool CanSeek { get { return false; } }

        /// <summary>
        /// Gets the length of the stream.
        /// </summary>
        public override long Length { get {
                // Once SetLength or a Write has run, the tracked length wins over the parent
                // stream length.
                if (m_knowLength)
                    return m_Length;
                return m_parentStream.Length;

            } }

        /// <summary>
        /// Gets current position within the stream.
        /// </summary>
        public override long Position {
            get { return m_offset; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        /// <summary>
        /// Gets Crc32 value.
        /// </summary>
        public int Crc { 
            get { return (int)m_crc; }
        }

        /// <summary>
        /// Gets/Sets Crc32 seed value used for header en[de]cryption.
        /// </summary>
        internal  int CryptSeed { 
            get { return (int)m_CryptSeed; }
            set{
                // -1 means derive the seed as the CRC-32 of the ASCII bytes of the password; any
                // other value is stored as its unsigned bit pattern.
                if (value == -1)
                {
                    //generate seed from password
                    byte[] buf = System.Text.Encoding.ASCII.GetBytes(cr.Password);
                    m_CryptSeed = ZipCrc.crc32(0, buf, 0, buf.Length);
                }else
                    m_CryptSeed = (uint )value;

                // Keeps the Crypt instance in step with the stored seed after every assignment.
                cr.CryptSeed = m_CryptSeed;
            }
        }

        /// <summary>
        /// Indicates whether the stream is using crc or not.
        /// </summary>
        public bool UsesCrc { 
            get { return m_bUseCrc; }
        }

        /// <summary>
        /// Gets/Sets the name of the stream.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Gets/Sets whether the stream is reading/writting in raw or gzip format.  
        /// </summary>
        internal bool UseHeader { 
            get { return m_zStream.use_header; }
            set{ m_zStream.use_header = value; }
        }

        #endregion
        
        #region Async operations

        /// <summary>
        /// Begins an asynchronous read operation.
        /// (Consider using a method invoked byZipStream.BeginRead() 
        /// to be notified when this read operation is completed.)
        /// </summary>
        /// <param name="array"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns>An System.IAsyncResult that represents the asynchronous call.</returns>
        public override IAsyncResult BeginRead(byte[] array, int offset, int count, AsyncCallback callback, object state)
        {
            if (m_bClosed)
                throw new ObjectDisposedException(ToString(), "Stream is closed.");
            if (m_Mode == ZipStreamMode.Write)
                throw new NotSupportedException("You can only write into stream.");

            if (array == null)
                throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("The offset parameter cannot be less than zero.\noffset = " + offset);
            if(count < 0)
                throw new ArgumentOutOfRangeException("The count parameter cannot be less than zero.\ncount = " + count);
            if( count > ( array.Length - offset ) )
                throw new ArgumentException("The count parameter exceeds the buffer's remaining length after offset.\ncount = " + count);

            // Runs Read on a thread-pool thread; argument checks are repeated here so errors are
            // raised synchronously to the caller.
            return m_readDelegate.BeginInvoke(array, offset, count, callback, state);
        }

        /// <summary>
        /// Blocks until the pending asynchronous read operation completes.
        /// </summary>
        /// <param name="asyncResult">An System.IAsyncResult that 
        /// represents the asynchronous read operation, which 
        /// was obtained by a prior call to ZipStream.BeginRead().</param>
        /// <returns>The number of bytes read after the specified
        /// offset in the specified buffer.</returns>
        public override int EndRead(IAsyncResult asyncResult)
        {
            return m_readDelegate.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous write operation.
        /// (Consider using a method invoked by ZipStream.BeginWrite() 
        /// to be notified when this write operation is completed.)
        /// </summary>
        /// <param name="array"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns>An System.IAsyncResult that represents the asynchronous call.</returns>
        public override IAsyncResult BeginWrite(byte[] array, int offset, int count, AsyncCallback callback, object state)
        {
            if (m_bClosed)
                throw new ObjectDisposedException(ToString(), "Stream is closed.");
            if (m_Mode == ZipStreamMode.Read)
                throw new NotSupportedException("You can only read from stream.");

            if (array == null)
                throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("The offset parameter cannot be less than zero.\noffset = " + offset);
            if(count < 0)
                throw new ArgumentOutOfRangeException("The count parameter cannot be less than zero.\ncount = " + count);
            if( count > ( array.Length - offset ) )
                throw new ArgumentException("The count parameter exceeds the buffer's remaining length after offset.\ncount = " + count);

            // Same as BeginRead: validation happens before dispatch so a bad call throws at once.
            return m_writeDelegate.BeginInvoke(array, offset, count, callback, state);
        }

        /// <summary>
        /// Blocks until the pending asynchronous write operation completes.
        /// </summary>
        /// <param name="asyncResult">An System.IAsyncResult that represents 
        /// the asynchronous write operation, which was obtained by 
        /// a prior call to ZipStream.BeginWrite().</param>
        public override void EndWrite(IAsyncResult asyncResult)
        {
            m_writeDelegate.EndInvoke(asyncResult);
        }

        #endregion

        #region Open[SC].NET Stream methods implementation

        /// <summary>
        /// Reads a number of bytes from the current zip stream 
        /// and advances the position within the stream 
        /// by the number of bytes read.
        /// </summary>
        /// <param name="array">Array of bytes. When this method returns,  
        /// contains the specified byte array with the 
        /// values between offset and (offset + count - 1) replaced  
        /// by the bytes read from the current source.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which 
        /// to begin storing the data read from the current zip stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the 
        /// current zip stream.</param>
        /// <returns>The total number of bytes read into the buffer. This can be 
        /// less than the number of bytes requested if that number of bytes 
        /// are not currently available, or zero if the end of the 
        /// zip stream has been reached.</returns>
        public override int Read(byte[] array, int offset, int count) 
        {

            if (m_bClosed)
                throw new ObjectDisposedException(ToString(), "Stream is closed.");
            if (m_Mode == ZipStreamMode.Write)
                throw new NotSupportedException("You can only write into stream.");

            if (array == null)
                throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("The offset parameter cannot be less than zero.\noffset = " + offset);
            if(count < 0)
                throw new ArgumentOutOfRangeException("The count parameter cannot be less than zero.\ncount = " + count);
            if( count > ( array.Length - offset ) )
                throw new ArgumentException("The count parameter exceeds the buffer's remaining length after offset.\ncount = " + count);

            int retval = 0;

            // The caller's array becomes the output buffer directly, so decompressed bytes are
            // written without an extra copy.
            m_zStream.next_out = array;
            m_zStream.next_out_index = (uint)offset;
            m_zStream.avail_out = (uint)count;

            m_eof = false;

            long actual_fpos = 0;
            // The parent may be shared with other readers; its position is saved and moved to
            // where this stream last stopped, and restored at the end.
            if (m_parentStream.CanSeek)
            {
                actual_fpos = m_parentStream.Position;
                m_parentStream.Seek(m_parentOffset, System.IO.SeekOrigin.Begin);
            }
            
            while(m_zStream.avail_out != 0)
            {
                if (m_zStream.avail_in == 0)
                {

                    if (!m_eof)
                    {
                        long maxToRead = m_buf.Length;
                        // Without a header the data is copied as stored bytes, so reading is
                        // capped at Length - m_offset to avoid running into the next record.
                        if (!UseHeader)
                            maxToRead = (Length - m_offset) > m_buf.Length ? m_buf.Length : (Length - m_offset);

                        int b_read1 = m_parentStream.Read(m_buf, 0, (int)maxToRead);
                        // Tracks raw bytes consumed from the parent so the next call resumes at
                        // the same spot.
                        m_parentOffset += b_read1;

                        m_zStream.avail_in = (uint)b_read1;
                        m_zStream.next_in = m_buf;
                        m_zStream.next_in_index = 0;
                        if (b_read1 > 0 )
                        {
                            // Decryption is applied in place to just the bytes read, before
                            // inflate or copy sees them.
                            if (m_bEncrypted)
                                cr.Decrypt(m_buf, b_read1);
                        }
                        else
                        {
                            m_eof = true;
                            // Raw deflate data ends with a code that may need more bits than are
                            // left; inflate gets one dummy byte after the end, as zlib 1.1 asks.
                            if (UseHeader)
                            {
                                m_buf[0] = 0;
                                m_zStream.avail_in = 1;
                            }
                        }
                    }
                }

                ErrorState err = ErrorState.StreamError;

                // Stored mode: bytes are copied straight from input to output, taking the smaller
                // of the two free counts.
                if (!UseHeader)
                {
                    if ( m_eof)
                        break;
                    uint bytesToCopy = (m_zStream.avail_out<m_zStream.avail_in?m_zStream.avail_out:m_zStream.avail_in);
                    Array.Copy(m_zStream.next_in, (int)m_zStream.next_in_index, m_zStream.next_out, (int)m_zStream.next_out_index, (int)bytesToCopy);

                    m_zStream.avail_in -= bytesToCopy;
                    m_zStream.next_in_index += bytesToCopy;

                    m_zStream.avail_out -= bytesToCopy;
                    m_zStream.next_out_index += bytesToCopy;
                    // In stored mode the position advances here per copy; in deflate mode it is
                    // advanced once after the loop, so it is never counted twice.
                    m_offset += bytesToCopy;
                    err = ErrorState.OK;
                }
                else
                    err = m_Inflater.inflate(m_zStream, ZipFlush.NoFlush); 

                if (err != ErrorState.OK)
                {
                    // StreamEnd means the compressed data is complete; it ends the loop and
                    // returns whatever was produced.
                    if (err == ErrorState.StreamEnd)
                    {
                        err = ErrorState.OK;
                        break;
                    }
                    else
                        throw new ArchiveCorruptedException(err.ToString());
                }
            }
            // Bytes produced = requested minus still free output; e.g. count 100 with avail_out 30
            // left gives 70.
            retval = count - (int)m_zStream.avail_out;
            // The CRC covers only the decompressed bytes actually returned, accumulated across
            // calls.
            if (m_bUseCrc)
                m_crc = ZipCrc.crc32(m_crc, array, offset, retval);
            if (UseHeader)
                m_offset += retval;

            if (m_parentStream.CanSeek)
                m_parentStream.Seek(actual_fpos, System.IO.SeekOrigin.Begin);
            return retval;
        }

        /// <summary>
        /// Write a number of bytes to the current zip stream 
        /// and advances the position within the stream 
        /// by the number of bytes written.
        /// </summary>
        /// <param name="array">Array of bytes.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which 
        /// to begin storing data.</param>
        /// <param name="count">The maximum number of bytes to be written.</param>
        public override void Write(byte [] array, int offset, int count)
        {

            if (m_bClosed)
                throw new ObjectDisposedException(ToString(), "Stream is closed.");
            if (m_Mode == ZipStreamMode.Read)
                throw new NotSupportedException("You can only read from stream.");

            if (array == null)
                throw new ArgumentNullException("buffer", "The buffer parameter cannot be null.");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("The offset parameter cannot be less than zero.\noffset = " + offset);
            if(count < 0)
                throw new ArgumentOutOfRangeException("The count parameter cannot be less than zero.\ncount = " + count);
            if( count > ( array.Length - offset ) )
                throw new ArgumentException("The count parameter exceeds the buffer's remaining length after offset.\ncount = " + count);

            m_zStream.next_in = array;
            m_zStream.next_in_index = (uint)offset;
            m_zStream.avail_in = (uint)count;
            // The CRC is taken over the uncompressed input before it is deflated.
            if (m_bUseCrc)
                m_crc =ZipCrc.crc32(m_crc, array, offset, count);

            while(m_zStream.avail_in != 0)
            {
                // A full output buffer is encrypted and written in one piece, then reused from its
                // start.
                if(m_zStream.avail_out == 0)
                {
                    m_zStream.next_out = m_buf;
                    m_zStream.next_out_index = 0;
                    if (m_bEncrypted)
                        cr.Encrypt(m_buf, m_buf.Length);
                    m_parentStream.Write(m_buf, 0, m_buf.Length);
                    m_zStream.avail_out = (uint)m_buf.Length;
                }

                ErrorState err = m_Deflater.deflate(m_zStream, ZipFlush.NoFlush); 
                if (err != ErrorState.OK)
                    throw new ArchiveCorruptedException(err.ToString());
            }
			// Position and length both count uncompressed bytes accepted, not compressed bytes
			// written.
			m_offset += (count - (int)m_zStream.avail_in);
			m_Length = m_offset;
        }

        /// <summary>
        /// Write any buffered data to the underlying stream without closing.
        /// </summary>
        public override void Flush()
        {
			// With level 0 no sync flush is issued.
			if (m_Level != NoCompression)
				Flush(ZipFlush.SyncFlush);
        }

        /// <summary>
        /// Closes the current stream and releases any resources associated with 
        /// the zip stream.
        /// </summary>
        public override void Close()
        {
            if (m_bClosed)
                return;

			if (m_Mode == ZipStreamMode.Write)
			{
				// A sync flush precedes Finish so all pending output is written before the final
				// block.
				if (m_Level != NoCompression)
					Flush(ZipFlush.SyncFlush);

                Flush(ZipFlush.Finish);

                if (m_Deflater != null)
                    m_Deflater.Close(m_zStream);
                m_Deflater = null;
			}
			else
			{
				if (m_Inflater != null)
					m_Inflater.Close(m_zStream);
                m_Inflater = null;
			}

            m_zStream = null;

            // The closed flag is set before the event so handlers see CanRead and CanWrite as
            // false.
            m_bClosed = true;
            OnClosed(new EventArgs());

            base.Close();
            // Close already released the deflate or inflate state, so finalization is not needed.
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Not supported in zip stream.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw(new NotSupportedException("ZipStream does not support seek."));
        }

        /// <summary>
        /// Sets the length of current stream.
        /// </summary>
        /// <param name="value"></param>
        public override void SetLength(long value)
        {
            m_Length = value;
            m_knowLength = true;
        }
        #endregion

        #region Events

        /// <summary>
        /// The event raised after stream is closed.
        /// </summary>
        public event EventHandler	Closed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add{ mClosed +=value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove{ mClosed -=value; }
        }
        #endregion

        #region Overridable Event Triggers
        /// <summary>
        /// The Event triggerer - Overrideable
        /// </summary>
        protected virtual void OnClosed(EventArgs e)
        {
            if(mClosed != null)
                mClosed(this, e);
        }
        #endregion


        #region Read/Write crypt header
        /// <summary>
        /// Read header from stream with crc seed.
        /// </summary>
        void ReadCryptHeader()
        {
            // Offsets are reset so later reads start right after the crypt header; a seekable
            // parent overrides with its actual position.
            m_parentOffset = m_initOffset = cr.ReadHeader(m_parentStream);
            m_offset = 0;
            if (m_parentStream.CanSeek)
                m_parentOffset = m_initOffset = m_parentStream.Position;
        }

        /// <summary>
        /// Write header to a stream with crc seed.
        /// </summary>
        void WriteCryptHeader()
        {
            cr.WriteHeader(m_parentStream, (uint)CryptSeed);
            // The crypt header is 12 bytes, so without seeking the data starts at offset 12.
            m_parentOffset = m_initOffset = 12;
            m_offset = 0;

            if (m_parentStream.CanSeek)
                m_parentOffset = m_initOffset = m_parentStream.Position;
        }
        #endregion

        #region Password method

        /// <summary>
        /// Check if crc is the same as during writing.
        /// Should be called ReadCryptHeader, otherwise everething is always ok.
        /// </summary>
        /// <returns></returns>
        internal bool CheckPassword()
        {
            // Unencrypted streams always pass; the check only means something after
            // ReadCryptHeader ran.
            if (!m_bEncrypted)
                return true;

            return cr.CheckPassword();
        }
        #endregion

        #region Stream compression level defines

		/// <summary>
		/// Value to compress level to [0..9]. 0 - no compression; 9 - best compression.
		/// </summary>
		public static int NoCompression{get{ return 0;}}

		public static int BestSpeed{get{ return 1;}}

		public static int BestCompression{get{ return 9;}}

		public static int DefaultCompression{get{ return 6;}}
		#endregion


		#region Purely private methods

		/// <summary>
		/// Drives deflate with the given flush mode until output stops filling the buffer, writing
		/// and encrypting each filled chunk.
		/// </summary>
		private void Flush(ZipFlush flushMode)
		{
			if( m_bClosed)
				throw new ObjectDisposedException(ToString(), "Stream is closed.");
			if (m_Mode == ZipStreamMode.Read)
				return;
                
			int nextByteNumber;
			bool lastPart	= false;
			
			m_zStream.avail_in = 0;

			ErrorState err;

			do
			{
				// Bytes produced so far = buffer size minus free space; e.g. 65536 buffer with
				// 65000 free gives 536.
				nextByteNumber = (int)(m_buf.Length - m_zStream.avail_out);
				if( nextByteNumber != 0 )  
				{
					if (m_bEncrypted)
						cr.Encrypt(m_buf, nextByteNumber);

					m_parentStream.Write(m_buf, 0, nextByteNumber);
					m_zStream.next_out = m_buf;
					m_zStream.next_out_index = 0;
					m_zStream.avail_out = (uint)m_buf.Length;
				}

				if (lastPart)
					return;

				err =  m_Deflater.deflate(m_zStream, flushMode);

				// BufError with nothing pending only means there was no progress to make, so it is
				// treated as OK.
				if (nextByteNumber == 0 && err == ErrorState.BufError)
					err = ErrorState.OK;

				// A partly filled buffer or StreamEnd means deflate is done; one more pass writes
				// the remaining bytes and returns.
				lastPart = m_zStream.avail_out != 0 || err == ErrorState.StreamEnd;
			}
			while ( err == ErrorState.OK || err == ErrorState.StreamEnd);
            
			// Reached only when deflate returned an error other than OK or StreamEnd.
			throw new ArchiveCorruptedException(err.ToString());
		}

		#endregion

	}
} // namespace Renvaren.IO.Zip
