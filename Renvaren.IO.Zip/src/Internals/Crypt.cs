/*
 * Runs a password-keyed byte stream cipher for ZIP entry data, with a 12-byte encryption header in
 * front of that data. ReadHeader, or a change of Password, decrypts the stored header into
 * m_Header, which CheckPassword tests against CryptSeed. WriteHeader builds a fresh header,
 * encrypts it and writes it. The keys advance with every byte, so entry data must go through
 * Decrypt or Encrypt on the same instance right after the header.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renvaren.IO.Zip.Internals
{
	//===========================================================================
    internal class Crypt
	{
		/// <summary>
		/// Cipher state: Init seeds it from the password, and every byte run through CryptBuffer
		/// advances it.
		/// </summary>
		private      uint[]     keys       = new uint[3];
		private string m_password = "";
		/// <summary>
		/// Decrypted header copy that CheckPassword reads; m_Header_temp keeps the header as it
		/// appears in the stream, so a new Password can decrypt it again without rereading the
		/// stream.
		/// </summary>
		byte[] m_Header = new byte[12];
		byte[] m_Header_temp = new byte[12];
		private uint m_cryptSeed;

		internal string Password
		{
			get { return m_password; }
			set { 
				if(m_password!=value)
				{
					m_password = value;
					CryptHeader();
				}
			}
		}

		internal uint CryptSeed 
		{ 
            get { return m_cryptSeed; }
			set { m_cryptSeed = value; } 
		}

		//************************************************
		//   CTOR / DTOR
		//************************************************
		//=============================================================================
		internal Crypt()
		{
			CryptHeader();
		}

		//***************************************************
		//	   helper functions
		//***************************************************
		//=============================================================================
		internal void UpdateCryptKeys(byte c)
		{
			this.keys[0] = ZipCrc.CRC32(keys[0], c);
			this.keys[1] += this.keys[0] & 0xff;
			// Wraps modulo 2^32 in the default unchecked context.
			this.keys[1] = this.keys[1] * 134775813 + 1;
			int t = (int)(this.keys[1] >> 24);
			this.keys[2] = ZipCrc.CRC32(keys[2], t);
		}

		//***************************************************
		//	   core functions
		//***************************************************
		//=============================================================================
		internal void CryptBuffer(byte[] buf, int size, bool bEncrypt)
		{
			int index=0;
			
			while(size-- > 0)
			{
				ushort temp = (ushort)(this.keys[2] | 2);
				// Only bits 8 to 15 of the product reach skey, so int overflow in temp * (temp ^
				// 1) leaves the resulting byte unchanged.
				byte skey = (byte)((temp * (temp^1)) >> 8);

				byte bt=buf[index];

				if(!(bEncrypt))
					bt^=skey;

				// The keys always advance on the plaintext byte: decryption XORs before this call
				// and encryption after it, which keeps both sides in step.
				UpdateCryptKeys(bt);

				if(bEncrypt)
					bt^=skey;

				buf[index++] = bt;
			}
		}
		//=============================================================================
		internal void Encrypt(byte[] buf, int size)
		{
			CryptBuffer(buf, size, true);
		}
		//=============================================================================
		internal void Decrypt(byte [] buf, int size)
		{
			CryptBuffer(buf, size, false);
		}
		//=============================================================================
		internal void Init()
		{
			this.keys[0] = 305419896u;
			this.keys[1] = 591751049u;
			this.keys[2] = 878082192u;

            // Encoding.ASCII turns each non-ASCII character into '?', so such a password seeds the
            // same keys as its '?' form.
            byte[] passwordBytes = Encoding.ASCII.GetBytes(m_password);
            foreach (byte pb in passwordBytes)
            {
                UpdateCryptKeys(pb);
            }
		}

		//=============================================================================
		internal int ReadHeader(System.IO.Stream s)
		{
			// A short read throws, so a single Read call must return all 12 header bytes.
			if(s.Read(m_Header_temp, 0, 12)!=12)
				throw new IOException("ReadHeader failed");
			
			CryptHeader();

			return 12;
		}

		//=============================================================================
		internal void CryptHeader()
		{
			m_Header_temp.CopyTo(m_Header, 0);
			Init();
			Decrypt(m_Header, 12);
		}

		//=============================================================================
		internal void WriteHeader(System.IO.Stream s, uint crc)
		{
			EncryptHeader(crc);
			s.Write(m_Header, 0, 12);
		}

		//=============================================================================
		internal void EncryptHeader(uint seed)
		{
			int i=0;

			RNGCryptoServiceProvider rndgen = new RNGCryptoServiceProvider();
			byte[] rnd = new byte[10];
			rndgen.GetBytes(rnd);
			rndgen.Dispose();
			for(i=0;i<10;i++)
				m_Header_temp[i] = rnd[i];
			// Bytes 10 and 11 carry bits 16-23 and 24-31 of seed; byte 11 is the one CheckPassword
			// later matches.
			m_Header_temp[i++] = (byte)((seed>>16)&0xff);
			m_Header_temp[i++] = (byte)((seed>>24)&0xff);

			Init();
			Encrypt(m_Header_temp, 12);
			m_Header_temp.CopyTo(m_Header, 0);
		}

		//=============================================================================
		internal bool CheckPassword()
		{
			// For CryptSeed 0xA1B2C3D4, the decrypted header byte 11 must be 0xA1; Password and
			// CryptSeed must both be set before this result means anything.
			if(m_Header[11] != (byte)(this.m_cryptSeed>>24))
				return false;
			return true;
		}
	}
}
