/*
 * Exercises SerialKey's activation-file reading. A key is built in memory, encoded to Base64 and
 * written to a Shift_JIS temp file with or without the head and bottom markers. The key is then
 * read back, compared with IsSame, and its remaining days are counted from a fixed day.
 */
using System;
using System.IO;
using System.Text;
using IxveZo;
using Xunit;

namespace Program.Tests.IxveZo
{
    /// <summary>アクティベーションファイルの読み込みと残り日数</summary>
    public class SerialKeyTests
    {
        static SerialKey MakeKey(bool fIncorrect = false) => new SerialKey
        {
            usProduct = 3101,
            dtValidity = new DateTime(2030, 1, 31),
            fValid = true,
            fIncorrect = fIncorrect,
            sOtherFlag = 2,
            ulOption = 0x10003,
            guidstrNetworkLicense = Guid.NewGuid().ToString(),
            strNetworkLicenseServer = "http://localhost/Service2.svc",
            aMacAdr = new byte[] { 1, 2, 3, 4, 5, 6 },
            strUserID = "ユーザー",
        };

        static string WriteFile(string text)
        {
            // A fresh GUID name per call keeps the tests from sharing files.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".acf");
            File.WriteAllText(path, text, Encoding.GetEncoding("shift_jis"));
            return path;
        }

        [Fact]
        public void ActivationFile_RoundTrips()
        {
            SerialKey key = MakeKey();
            // The text before the head marker and after the bottom marker must be ignored by the
            // reader.
            string path = WriteFile("header\n" + SerialKey.strAcfHead + key.ToBase64() + "\n" + SerialKey.strAcfBottom + "footer\n");

            SerialKey read = SerialKey.ReadAcfFile(path);

            Assert.True(read.IsSame(key));
            // The validity date is 30 days after the day passed in, so 30 days remain.
            Assert.Equal(30, read.GetAvailableDay(new DateTime(2030, 1, 1)));
        }

        [Fact]
        public void ActivationFile_WithoutMarkers_OrMissing()
        {
            SerialKey key = MakeKey();
            Assert.True(SerialKey.ReadAcfFile(WriteFile(key.ToBase64())).IsSame(key));
            // A path that doesn't exist gives null rather than an exception.
            Assert.Null(SerialKey.ReadAcfFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".acf")));
        }

        [Fact]
        public void IncorrectKey_HasNoDaysLeft()
        {
            // Passing the key through Base64 shows that fIncorrect survives encoding. A key so
            // flagged reports -1 days even though its validity is still ahead.
            SerialKey key = SerialKey.FromBase64(MakeKey(fIncorrect: true).ToBase64());
            Assert.Equal(-1, key.GetAvailableDay(new DateTime(2030, 1, 1)));
        }
    }
}
