/*
 * Adapts a Cipher to .NET's ICryptoTransform so it can drive a CryptoStream or be called directly.
 * Each mode subclass checks its arguments with ValidateBlocks and then hands the whole span to the
 * matching Process method on the shared cipher. It returns the input length as the count of bytes
 * written. Block sizes are reported in bytes, derived from the cipher's size in bits, and input
 * and output blocks are the same size.
 */
using System;
using System.Security.Cryptography;
using Devart.Common;

namespace Devart.Cryptography
{
	// Generic all purpose symmetric transform
	internal abstract class BlockCipherTransform : ICryptoTransform
	{
		/// <summary>
		/// Shared with the mode subclasses and set to null by Dispose, after which any transform
		/// call would dereference null.
		/// </summary>
		protected Cipher cipher;
		public BlockCipherTransform(Cipher cipher)
		{
			this.cipher = cipher;
		}
		bool ICryptoTransform.CanReuseTransform
		{
			get
			{
				return true;
			}
		}
		bool ICryptoTransform.CanTransformMultipleBlocks
		{
			get
			{
				return true;
			}
		}
		int ICryptoTransform.InputBlockSize
		{
			get
			{
				// Cipher.BlockSize is in bits: a 64-bit cipher gives 8-byte blocks and a 128-bit
				// one gives 16.
				return cipher.BlockSize / 8;
			}
		}

		int ICryptoTransform.OutputBlockSize
		{
			get
			{
				return cipher.BlockSize / 8;
			}
		}
		public virtual int TransformBlock(byte[] inputBuffer, int inputOffset, int length, byte[] outputBuffer, int outputOffset)
		{
			// The base writes nothing and reports zero bytes; only the mode subclasses produce
			// output.
			return 0;
		}
		/// <summary>
		/// Output length equals input length, so final input must still be whole blocks;
		/// ValidateBlocks rejects other lengths in the modes shown. No input left (a stream that
		/// ends on a block boundary) gives an empty result.
		/// </summary>
		public virtual byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int length)
		{
			byte[] result = new byte[length];
			if (length > 0)
				TransformBlock(inputBuffer, inputOffset, length, result, 0);
			return result;
		}

		protected void ValidateBlocks(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			if (inputBuffer == null)
				throw new ArgumentNullException("inputBuffer");
			if (outputBuffer == null)
				throw new ArgumentNullException("outputBuffer");
			if (inputOffset < 0)
				throw new ArgumentOutOfRangeException("Negative offset is invalid");
			// The count must be a positive whole number of blocks. With 16-byte blocks, 32 passes,
			// while 20 or 0 throws.
			if (inputCount <= 0 || 
				inputCount % ((ICryptoTransform)this).InputBlockSize != 0 ||
				inputCount > inputBuffer.Length)
				throw new ArgumentException("Invalid input arguments");
			// Keeps offset plus count inside the buffer. With length 48, count 32 and offset 20 it
			// throws, because 48 - 32 = 16 is below 20.
			if ((inputBuffer.Length - inputCount) < inputOffset)
				throw new ArgumentException("Input buffer doesn't contain enough data");
		}

		public void Dispose()
		{
			cipher = null;
		}
	}

	// ECB mode

	internal sealed class EcbTransform : BlockCipherTransform
	{
		public EcbTransform(Cipher cipher) : base(cipher) {}
		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int length, byte[] outputBuffer, int outputOffset)
		{
			ValidateBlocks(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			cipher.ProcessEcb(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			return length;
		}
	}

	// CBC mode

	internal sealed class CbcTransform : BlockCipherTransform
	{
		public CbcTransform(Cipher cipher) : base(cipher) {}
		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int length, byte[] outputBuffer, int outputOffset)
		{
			ValidateBlocks(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			cipher.ProcessCbc(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			return length;
		}
	}

	// CFB mode

	internal sealed class CfbTransform : BlockCipherTransform
	{
		public CfbTransform(Cipher cipher) : base(cipher) {}
		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int length, byte[] outputBuffer, int outputOffset)
		{
			ValidateBlocks(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			cipher.ProcessCfb(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			return length;
		}
	}

	// OFB mode

	internal sealed class OfbTransform : BlockCipherTransform
	{
		public OfbTransform(Cipher cipher) : base(cipher) {}
		public override int TransformBlock(byte[] inputBuffer, int inputOffset, int length, byte[] outputBuffer, int outputOffset)
		{
			ValidateBlocks(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			cipher.ProcessOfb(inputBuffer, inputOffset, length, outputBuffer, outputOffset);
			return length;
		}
	}
}
