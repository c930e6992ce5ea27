/*
 * Holds helpers and a license-key type. Common copies a native byte vector into a managed array
 * and wraps Base64 conversion. SerialKey holds a key's product code, validity date, flags, MAC
 * address, user ID and network-license data; it compares keys, maps product codes to display names
 * and counts the remaining days. ToBase64 serializes the fields, encrypts them with Rijndael using
 * a key and IV from Module1.GetCryptKey, and Base64-encodes the result; RecordToPC hands that text
 * to a native routine. ReadAcfFile extracts the encoded text between marker lines of a file and
 * passes it to FromBase64.
 */
namespace IxveZo
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Windows.Forms;

	public struct Common
	{
		/// <summary>
		/// Sizes the array from ByteVectorSize and reads each element through the pointer that
		/// ByteVectorAt returns; an empty vector yields an empty array.
		/// </summary>
		public static unsafe byte[] GetByteArray(std.ByteVector* v) {
			byte[] aByte;
			ulong ul;
			int i;
			aByte = new byte[(int)Module1.ByteVectorSize(v)];

			// The index is compared as ulong against the size, which is fetched again on each
			// pass.
			for (i = 0; ((ul = (ulong)i) < Module1.ByteVectorSize(v)); i++)
			{
				byte* lpByte = Module1.ByteVectorAt(v, ul);
				aByte[i] = *lpByte;
			}
			return aByte;
		}
		static public string Encode(byte[] val)
		{
			return System.Convert.ToBase64String(val);
		}
		static public byte[] Decode(string val)
		{
			return System.Convert.FromBase64String(val);
		}
	}

	public partial class SerialKey{
		public ushort usProduct;
		public System.ValueType dtValidity;
		public bool fValid, fTrial, fIncorrect;
		public ushort sOtherFlag;
		public uint ulOption;

		public string guidstrNetworkLicense;
		public string strNetworkLicenseServer;
		public string strNetworkLicenseServerUser;
		public string strNetworkLicenseServerPass;
		
		public byte[] aMacAdr;
		public string strUserID;

		/// <summary>
		/// Two keys match only when every flag, the product, the option, the user ID (ordinal ==)
		/// and the exact validity instant are equal, both MAC arrays have the same length and
		/// bytes, and the network-license GUID strings are either both null or both non-null and
		/// equal ignoring case. Two empty MAC arrays count as equal. A null MAC array, or a
		/// dtValidity that does not hold a DateTime, throws.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSame(SerialKey a)
		{
			bool cond;
			byte[] thisMacAdress,thatMacAdress;
			int thatMacAdress_len;
			int num, num2;

			byte[] macAdr = a.aMacAdr;
			thisMacAdress = aMacAdr;

			thatMacAdress_len = thisMacAdress.Length;
			cond = thatMacAdress_len == macAdr.Length;
			if (cond)
			{
				num = 0;
				num2 = thatMacAdress_len;
				if (0 < num2)
				{
					while (cond)
					{
						// A false result ends the while loop, so comparison stops at the first
						// differing byte.
						cond = thisMacAdress[num] == macAdr[num];
						num++;
						if (num >= num2)
						{
							break;
						}
					}
				}
			}
			bool condDate = DateTime.Compare((DateTime)this.dtValidity, (DateTime)a.dtValidity) == 0;
			bool cond2 = false;
			if (this.guidstrNetworkLicense == null && a.guidstrNetworkLicense == null)
			{
				cond2 = true;
			}
			bool cond3 = false;
			if (this.guidstrNetworkLicense != null && a.guidstrNetworkLicense != null)
			{
				if (string.Compare(this.guidstrNetworkLicense, a.guidstrNetworkLicense, true) == 0)
				{
					cond3 = true;
				}
			}
			bool result;
			if (this.fValid == a.fValid && this.fTrial == a.fTrial && this.fIncorrect == a.fIncorrect && this.sOtherFlag == a.sOtherFlag && cond && (cond3 || cond2) && this.strUserID == a.strUserID && this.usProduct == a.usProduct && this.ulOption == a.ulOption && condDate)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Codes with no case, including 0 and negatives, return the placeholder text from the
		/// default branch.
		/// </summary>
		public static string GetProductName(short sProduct)
		{
			string result;
			switch (sProduct)
			{
				case 1:
					result = "alnovel Walker Ver1";
					break;
				case 101:
					result = "BIM/CIM Viewer";
					break;
				case 102:
					result = "BIM/CIM Ark";
					break;
				case 103:
					result = "BIM/CIM Ark Assist";
					break;
				case 104:
					result = "BIM/CIM Ark Pro";
					break;
				case 108:
					result = "BIM/CIM Ark Viewer";
					break;
				case 109:
					result = "BIM/CIM Ark Trial";
					break;
				case 2001:
					result = "Revit Assist Tools";
					break;
				case 2022:
					result = "Revit Assist Tools 2022";
					break;
				case 2023:
					result = "Revit Assist Tools 2023";
					break;
				case 2024:
					result = "Revit Assist Tools 2024";
					break;
				case 2025:
					result = "Revit Assist Tools 2025";
					break;
				case 2026:
					result = "Revit Assist Tools 2026";
					break;
				case 2027:
					result = "Revit Assist Tools 2027";
					break;
				case 2028:
					result = "Revit Assist Tools 2028";
					break;
				case 2029:
					result = "Revit Assist Tools 2029";
					break;
				case 3001:
					result = "Ark-Civil";
					break;
				case 3022:
					result = "Ark-Civil-2022";
					break;
				case 3023:
					result = "Ark-Civil-2023";
					break;
				case 3101:
					result = "Ark-Navis";
					break;
				case 3122:
					result = "Ark-Navis-2022";
					break;
				case 3123:
					result = "Ark-Navis-2023";
					break;
				default:
					result = "<不明>";
					break;
			}
			return result;
		}

		public string GetProductName()
		{
			// The unsigned code is cast to short, so values above 32767 become negative and reach
			// the default branch.
			return GetProductName((short)this.usProduct);
		}

		public void SetMacAdr(string strBase64MacAdr)
		{
			this.aMacAdr = Convert.FromBase64String(strBase64MacAdr);
		}
		public void SetMacAdr(byte[] val)
		{
			this.aMacAdr = val;
		}
		/// <summary>
		/// Returns whole days from d to the validity date; TimeSpan.Days truncates toward zero, so
		/// 10 days 12 hours gives 10 and a past date gives a negative count. Keys that are not
		/// valid or are marked incorrect give -1.
		/// </summary>
		public short GetAvailableDay(System.ValueType d)
		{
			short result;
			if (this.fValid && !this.fIncorrect)
			{
				TimeSpan timeSpan = ((DateTime)this.dtValidity) - ((DateTime)d);
				result = (short)timeSpan.Days;
			}
			else
			{
				result = -1;
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool RecordToPC()
		{
			// The Base64 text is copied to an unmanaged ANSI string for the native call and freed
			// once that call returns, whatever the result.
			IntPtr LocalVarial_intptr = Marshal.StringToHGlobalAnsi(ToBase64());
			bool result = IxveZo.Module1.NativeRecordToPC(usProduct, (sbyte*)(void*)LocalVarial_intptr);
			
			Marshal.FreeHGlobal(LocalVarial_intptr);
			if (!result)
			{
				MessageBox.Show("管理者権限で実行して下さい", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			GC.KeepAlive(this);
			return result;
		}
		
		public static void DeletePcRecord(ushort usProduct)
		{
			// Forwards the product code to the native routine without checking its result.
			IxveZo.Module1.NativeDeletePcRecord (usProduct);
		}


		public string ToBase64()
		{
			RijndaelManaged rijndaelManaged;
			ICryptoTransform cryptoTransform;
			byte[] buffer;
			MemoryStream memoryStream;

			//書き込む
			memoryStream = new MemoryStream();
			BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
			this.MySerializeSave(binaryWriter);
			memoryStream.Flush();
			// GetBuffer returns the stream's whole internal array, which can be longer than the
			// bytes written, so the unused trailing bytes are also reloaded and encrypted.
			buffer = memoryStream.GetBuffer();
			
			//書き込んだ内容をSerialKey.this.にコピーする
			BinaryReader binaryReader = new BinaryReader(new MemoryStream(buffer));
			// The fields are read back from the written bytes, so this object takes the values as
			// they came through the save and load round trip.
			MySerializeLoad(binaryReader);
			binaryReader.Close();
			
			//暗号化
			rijndaelManaged = new RijndaelManaged ();
			byte[] key = null;
			byte[] vector = null;
			// GetCryptKey fills the key and IV arrays through ref, receiving the default key size
			// and block size in bits as the lengths to produce.
			IxveZo.Module1.GetCryptKey(rijndaelManaged.KeySize, ref key, rijndaelManaged.BlockSize, ref vector);
			rijndaelManaged.Key = key;
			rijndaelManaged.IV = vector;
			cryptoTransform = rijndaelManaged.CreateEncryptor ();;
			// RijndaelManaged defaults to CBC mode with PKCS7 padding, so the output is a whole
			// number of 16-byte blocks.
			byte[] ouputBuffer = cryptoTransform.TransformFinalBlock(buffer, 0, buffer.Length);
			cryptoTransform.Dispose();
			GC.KeepAlive(this);
			return Convert.ToBase64String (ouputBuffer);
		}
		
		static public SerialKey ReadAcfFile(string strAcfFileName)
			{
				// A missing file gives null rather than an exception.
				if (!System.IO.File.Exists(strAcfFileName))
				{
					return null;
				}

				// アクティベーションコードファイルを読み込む
				System.IO.StreamReader sr = new System.IO.StreamReader(
					strAcfFileName, System.Text.Encoding.GetEncoding("shift_jis"));
				string strAcfData = sr.ReadToEnd();
				sr.Close();

				// StringHeadを読みぬく
				int iHeadPoint = strAcfData.IndexOf(strAcfHead);
				// When the start marker is missing the text is left unchanged; a match needs the
				// marker followed directly by a "\n" character.
				if (0 <= iHeadPoint)
				{
					strAcfData = strAcfData.Substring(strAcfHead.Length + iHeadPoint);
				}

				// StringBottomを読みぬく
				int iBottomPoint = strAcfData.IndexOf(strAcfBottom);
				if (0 <= iBottomPoint)
				{
					strAcfData = strAcfData.Substring(0, iBottomPoint);
				}
				return SerialKey.FromBase64(strAcfData);
			}

		/// <summary>
		/// These public static strings are not readonly, so ReadAcfFile uses whatever values they
		/// hold when it runs.
		/// </summary>
		static public string strAcfHead = "===<ActivationCodeStart>===\n";
		static public string strAcfBottom = "===<ActivationCodeEnd>===\n";


	}
}
