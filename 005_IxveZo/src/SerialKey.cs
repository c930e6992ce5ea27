/*
 * Encodes a SerialKey as a fixed-order binary record and restores it from a Base64 string holding
 * that record encrypted with Rijndael. FromBase64 decodes the text and decrypts it with the key
 * and IV from Module1.GetCryptKey. It then hands the plain bytes to MySerializeLoad, which must
 * read the fields in exactly the order, types and widths that MySerializeSave writes. Nullable
 * strings and the MAC byte array carry a marker ahead of their data so that null survives the
 * round trip.
 */
namespace IxveZo
{
	using System;
	using System.IO;
	using System.Security.Cryptography;

	public partial class SerialKey
	{
		/// <summary>
		/// すべてのフィールドを決まった順に書き込む。
		/// </summary>
		public void MySerializeSave(BinaryWriter bw)
		{
			bw.Write(usProduct);
			// ToBinary keeps the DateTime Kind along with the ticks, and FromBinary restores both
			// on load.
			bw.Write(((DateTime)dtValidity).ToBinary());
			bw.Write(fValid);
			bw.Write(fTrial);
			bw.Write(fIncorrect);
			bw.Write(sOtherFlag);
			bw.Write(ulOption);
			WriteString(bw, guidstrNetworkLicense);
			WriteString(bw, strNetworkLicenseServer);
			WriteString(bw, strNetworkLicenseServerUser);
			WriteString(bw, strNetworkLicenseServerPass);
			// A length of -1 marks a null array so it stays distinct from an empty one; for
			// example, six MAC bytes are written as the Int32 6 followed by the six bytes.
			bw.Write(aMacAdr == null ? -1 : aMacAdr.Length);
			if (aMacAdr != null) bw.Write(aMacAdr);
			WriteString(bw, strUserID);
			bw.Flush();
		}

		/// <summary>
		/// MySerializeSave と同じ順にすべてのフィールドを読み込む。
		/// </summary>
		public void MySerializeLoad(BinaryReader br)
		{
			usProduct = br.ReadUInt16();
			dtValidity = DateTime.FromBinary(br.ReadInt64());
			fValid = br.ReadBoolean();
			fTrial = br.ReadBoolean();
			fIncorrect = br.ReadBoolean();
			sOtherFlag = br.ReadUInt16();
			ulOption = br.ReadUInt32();
			guidstrNetworkLicense = ReadString(br);
			strNetworkLicenseServer = ReadString(br);
			strNetworkLicenseServerUser = ReadString(br);
			strNetworkLicenseServerPass = ReadString(br);
			int intMacLen = br.ReadInt32();
			// A negative length gives null; ReadBytes returns fewer bytes instead of throwing if
			// the stream ends early.
			aMacAdr = intMacLen < 0 ? null : br.ReadBytes(intMacLen);
			strUserID = ReadString(br);
		}

		/// <summary>
		/// ToBase64 の逆：復号して SerialKey に戻す。
		/// </summary>
		static public SerialKey FromBase64(string strBase64)
		{
			byte[] inputBuffer = Convert.FromBase64String(strBase64);
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			byte[] key = null;
			byte[] vector = null;
			// RijndaelManaged defaults to a 256-bit key and a 128-bit block, so this yields 32 key
			// bytes and a 16-byte IV. Mode and padding stay at their defaults (CBC, PKCS7), which
			// the encrypting side must match.
			IxveZo.Module1.GetCryptKey(rijndaelManaged.KeySize, ref key, rijndaelManaged.BlockSize, ref vector);
			rijndaelManaged.Key = key;
			rijndaelManaged.IV = vector;
			byte[] buffer;
			using (ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor())
			{
				// Invalid Base64 already threw FormatException above; a wrong key or corrupted
				// data typically throws CryptographicException here when the padding is checked.
				buffer = cryptoTransform.TransformFinalBlock(inputBuffer, 0, inputBuffer.Length);
			}
			SerialKey serialKey = new SerialKey();
			using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(buffer)))
			{
				serialKey.MySerializeLoad(binaryReader);
			}
			return serialKey;
		}

		static void WriteString(BinaryWriter bw, string str)
		{
			// A bool flag precedes each string so that null and empty round-trip differently; a
			// present string follows with BinaryWriter's length prefix.
			bw.Write(str != null);
			if (str != null) bw.Write(str);
		}

		static string ReadString(BinaryReader br)
		{
			return br.ReadBoolean() ? br.ReadString() : null;
		}
	}
}
