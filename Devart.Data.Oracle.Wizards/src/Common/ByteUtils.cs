/*
 * Converts between unsigned integers and byte arrays in either byte order, and offers in-place
 * XOR, byte comparison, resizing, random filling and ASCII decoding. The methods are static and
 * index the arrays directly, so an offset out of range surfaces as the runtime's index exception.
 */
using System;

namespace Devart.Common
{
	// Byte array helpers

	internal sealed class ByteUtils
	{
		// Basic

		public static uint ReadUInt32LittleEndian(byte[] block, int inOffset)
		{ 
			// The byte at inOffset is the least significant, so bytes 01 02 03 04 read as
			// 0x04030201.
			return (uint)block[inOffset] | ((uint)block[inOffset + 1]) << 8 | ((uint)block[inOffset + 2]) << 16 | ((uint)block[inOffset + 3]) << 24;
		}
		public static void WriteUInt32LittleEndian(uint w, byte[] block, int outOffset)
		{ 
			block[outOffset] = (byte)(w & 0xFF); 
			block[outOffset + 1] = (byte)((w >> 8) & 0xFF); 
			block[outOffset + 2] = (byte)((w >> 16) & 0xFF); 
			block[outOffset + 3] = (byte)((w >> 24) & 0xFF);
		}
		public static uint ReadUInt32BigEndian(byte[] block, int inOffset)
		{ 
			// The first byte is the most significant, so 01 02 03 04 read as 0x01020304. A first
			// byte of 0x80 or more makes the int shift negative, but the uint cast keeps the same
			// bits.
			return (uint)(((block[inOffset] << 24) | block[inOffset + 1] << 16) | block[inOffset + 2] << 8) | block[inOffset + 3];
		}

		public static void WriteUInt32BigEndian(uint w, byte[] block, int outOffset)
		{ 
			block[outOffset] = (byte)(((w >> 24) & 0xFF)); 
			block[outOffset + 1] = (byte)((w >> 16) & 0xFF); 
			block[outOffset + 2] = (byte)((w >> 8) & 0xFF); 
			block[outOffset + 3] = (byte)(w  & 0xFF);
		}

		// Data Handling

		public static ulong ReadUInt64BigEndian(byte[] block)
		{
			// Reads only the first eight bytes: the word at offset 0 becomes the high half and the
			// word at offset 4 the low half.
			return (ulong)ReadUInt32BigEndian(block, 0) << 32 | ReadUInt32BigEndian(block, 4);
		}

		public static void XorBytes(byte[] i1, int inOffs, int length, byte[] i2, int outOffs)
		{
			for (; length > 0; length--){
				// XORs i1 into i2 in place; a length of zero or less changes nothing.
				i2[outOffs++] ^= i1[inOffs++];
			}
		}

		public static int CompareBytesAt(byte[] i1, int i1Offset, byte[] i2, int i2Offset, int length)
		{
			for (int i = 0; i < length; i++)
			{
				// The sign follows i2 minus i1, so a result above zero means i2 has the larger
				// byte at the first difference.
				if (i1[i1Offset + i] != i2[i2Offset + i])
					return i2[i2Offset + i] - i1[i1Offset + i];
			}
			return 0;
		}
		public static int CompareByteArrays(byte[] i1, byte[] i2)
		{
			// Arrays of different length are ordered by length alone, before any byte is compared.
			if (i1.Length != i2.Length)
				return i2.Length - i1.Length;
			else
				return CompareBytesAt(i1, 0, i2, 0, i1.Length);
		}
		public static int CompareToRepeatedByte(byte[] i1, int i1Offset, int length, byte dValue)
		{
			for (int i = i1Offset, j = i1Offset + length; i < j; i++)
			{
				// Returns dValue minus the first differing byte, or 0 when the whole range equals
				// dValue or length is zero.
				if (i1[i] != dValue)
					return dValue - i1[i];
			}
			return 0;
		}

		public static byte[] ResizeArray(byte[] data, int newLength)
		{
			var newBuf = new byte[newLength];
			// Copies the shorter of the two lengths, so growing pads with zeros and shrinking
			// truncates.
			Buffer.BlockCopy(data, 0, newBuf, 0, Math.Min(data.Length, newBuf.Length));
			return newBuf;
		}

		public static byte[] GenerateRandomBytes(int length)
		{
			var result = new byte[length];
			using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
				rng.GetBytes(result);
			return result;
		}

		public static byte[] UInt32sToBytesBigEndian(uint[] data)
		{
			int i = data.Length;
			var result = new byte[i * 4];
			int offset = 0;
			for (int j = 0; j < i; j++)
			{
				var w = data[j];
				// Each word is written most significant byte first, the same layout as
				// WriteUInt32BigEndian; two words give eight bytes.
				result[offset + 3] = (byte)(w & 0xFF);
				result[offset + 2] = (byte)(w >> 8);
				result[offset + 1] = (byte)(w >> 16);
				result[offset] = (byte)(w >> 24);
				offset += 4;
			}
			return result;
		}

		public static string BytesToAscii(byte[] data)
		{
			return System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
		}
	}
}
