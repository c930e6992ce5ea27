/*
 * Provides the native-side helpers that SerialKey relies on. It does pointer arithmetic over a
 * ByteVector span, and it stores or removes an activation code as a string value named by product
 * number under an HKLM registry key in the 32-bit view. It also derives a key and IV for
 * SerialKey's Rijndael decryption. GetCryptKey returns the same bytes on every call because its
 * password, salt and iteration count are constants, so whatever was encrypted with them can be
 * decrypted by FromBase64.
 */
namespace IxveZo
{
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using Microsoft.Win32;

	/// <summary>
	/// SerialKey が使うネイティブ側の処理（バイトベクター、PC への記録、暗号鍵）。
	/// </summary>
	public static class Module1
	{
		/// <summary>PC の記録を置くレジストリキー（HKLM、32 ビットビュー）</summary>
		const string strRecordKey = @"SOFTWARE\alnovel";

		/// <summary>暗号鍵を導くための値</summary>
		const string strKeySeed = "IxveZo.SerialKey";
		/// <summary>
		/// Fixed salt for the PBKDF2 derivation; changing it or the seed changes every derived key,
		/// so earlier encrypted codes would no longer decrypt.
		/// </summary>
		static readonly byte[] aKeySalt = { 0x58, 0x28, 0x0A, 0x53, 0x59, 0x08, 0x16, 0x32 };

		/// <summary>ベクターの要素数</summary>
		public static unsafe ulong ByteVectorSize(std.ByteVector* v)
		{
			// The count is the pointer difference between the one-past-the-end pointer and the
			// first byte, so an empty vector (both pointers equal) gives 0.
			return (ulong)(v->pLast - v->pFirst);
		}

		/// <summary>ベクターの i 番目の要素</summary>
		public static unsafe byte* ByteVectorAt(std.ByteVector* v, ulong i)
		{
			// Returns a pointer to element i without comparing i to ByteVectorSize, so callers
			// must keep i below it.
			return v->pFirst + i;
		}

		/// <summary>
		/// 製品のアクティベーションコード（ANSI の Base64 文字列）をこの PC のレジストリ（HKLM）に記録する。
		/// </summary>
		/// <returns>記録できなかったとき false</returns>
		public static unsafe bool NativeRecordToPC(ushort usProduct, sbyte* base64Ansi)
		{
			try
			{
				string strCode = Marshal.PtrToStringAnsi((IntPtr)base64Ansi);
				// Registry32 selects the 32-bit view, which on 64-bit Windows is redirected under
				// SOFTWARE\WOW6432Node. Writing to HKLM generally needs administrator rights, and
				// any failure lands in the catch and returns false.
				using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				using (RegistryKey regRecord = reg.CreateSubKey(strRecordKey))
				{
					// The value name is the product number in decimal, e.g. product 12 is stored
					// as value "12". One key therefore holds one record per product, and recording
					// again overwrites it.
					regRecord.SetValue(usProduct.ToString(), strCode, RegistryValueKind.String);
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>製品の PC への記録を削除する。</summary>
		public static void NativeDeletePcRecord(ushort usProduct)
		{
			try
			{
				using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				using (RegistryKey regRecord = reg.OpenSubKey(strRecordKey, true))
				{
					// The key is opened writable. A missing key gives null and is skipped, and
					// DeleteValue with false ignores a missing value, so deleting an absent record
					// does nothing.
					regRecord?.DeleteValue(usProduct.ToString(), false);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// 指定したビット数の暗号鍵と初期化ベクターを作る。
		/// </summary>
		public static void GetCryptKey(int keyBits, ref byte[] key, int blockBits, ref byte[] iv)
		{
			using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(strKeySeed, aKeySalt, 1000))
			{
				// Bits are divided by 8: with RijndaelManaged's 256-bit key and 128-bit block this
				// takes 32 key bytes, then the next 16 bytes of the same output stream for the IV,
				// so the two never overlap.
				key = derive.GetBytes(keyBits / 8);
				iv = derive.GetBytes(blockBits / 8);
			}
		}
	}
}
