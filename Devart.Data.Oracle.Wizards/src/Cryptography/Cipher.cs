using System;
using System.Security.Cryptography;
using Devart.Common;

namespace Devart.Cryptography
{
	// Block cipher with the chaining modes; the single-block function hands on to a framework cipher

	internal class Cipher
	{
		private readonly ICryptoTransform encryptor;
		private readonly ICryptoTransform decryptor;
		private readonly bool encrypt;
		private readonly byte[] register;
		private readonly int blockSize;

		/// <summary>
		/// The algorithm's key and IV are used; the chaining register starts at the IV and carries
		/// over from one call to the next.
		/// </summary>
		public Cipher(SymmetricAlgorithm algorithm, bool encrypt)
		{
			algorithm.Mode = CipherMode.ECB;
			algorithm.Padding = PaddingMode.None;
			encryptor = algorithm.CreateEncryptor();
			decryptor = algorithm.CreateDecryptor();
			this.encrypt = encrypt;
			blockSize = algorithm.BlockSize / 8;
			register = (byte[])algorithm.IV.Clone();
		}

		/// <summary>
		/// Block size in bits.
		/// </summary>
		public int BlockSize
		{
			get { return blockSize * 8; }
		}

		public void ProcessEcb(byte[] input, int inOffset, int length, byte[] output, int outOffset)
		{
			for (int i = 0; i < length; i += blockSize)
				(encrypt ? encryptor : decryptor).TransformBlock(input, inOffset + i, blockSize, output, outOffset + i);
		}

		// C[i] = E(P[i] ^ C[i-1]); P[i] = D(C[i]) ^ C[i-1]
		public void ProcessCbc(byte[] input, int inOffset, int length, byte[] output, int outOffset)
		{
			byte[] block = new byte[blockSize];
			for (int i = 0; i < length; i += blockSize)
			{
				Buffer.BlockCopy(input, inOffset + i, block, 0, blockSize);
				if (encrypt)
				{
					ByteUtils.XorBytes(register, 0, blockSize, block, 0);
					encryptor.TransformBlock(block, 0, blockSize, register, 0);
					Buffer.BlockCopy(register, 0, output, outOffset + i, blockSize);
				}
				else
				{
					decryptor.TransformBlock(block, 0, blockSize, output, outOffset + i);
					ByteUtils.XorBytes(register, 0, blockSize, output, outOffset + i);
					Buffer.BlockCopy(block, 0, register, 0, blockSize);
				}
			}
		}

		// C[i] = P[i] ^ E(C[i-1]) both ways
		public void ProcessCfb(byte[] input, int inOffset, int length, byte[] output, int outOffset)
		{
			byte[] block = new byte[blockSize];
			byte[] keyStream = new byte[blockSize];
			for (int i = 0; i < length; i += blockSize)
			{
				Buffer.BlockCopy(input, inOffset + i, block, 0, blockSize);
				encryptor.TransformBlock(register, 0, blockSize, keyStream, 0);
				if (!encrypt)
					Buffer.BlockCopy(block, 0, register, 0, blockSize);
				ByteUtils.XorBytes(keyStream, 0, blockSize, block, 0);
				if (encrypt)
					Buffer.BlockCopy(block, 0, register, 0, blockSize);
				Buffer.BlockCopy(block, 0, output, outOffset + i, blockSize);
			}
		}

		// O[i] = E(O[i-1]); C[i] = P[i] ^ O[i] both ways
		public void ProcessOfb(byte[] input, int inOffset, int length, byte[] output, int outOffset)
		{
			byte[] block = new byte[blockSize];
			for (int i = 0; i < length; i += blockSize)
			{
				encryptor.TransformBlock(register, 0, blockSize, block, 0);
				Buffer.BlockCopy(block, 0, register, 0, blockSize);
				Buffer.BlockCopy(input, inOffset + i, output, outOffset + i, blockSize);
				ByteUtils.XorBytes(block, 0, blockSize, output, outOffset + i);
			}
		}
	}
}
