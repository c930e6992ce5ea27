/*
 * Command-line example that loads an activation file into a SerialKey and prints its product name
 * and the days left as of today. It returns 0 on success, 1 when the file cannot be read and 2 on
 * a wrong argument count.
 */
using System;
using IxveZo;

namespace IxveZoExample
{
    /// <summary>
    /// アクティベーションファイルを読み、製品名と残り日数を表示する。
    /// 使い方: IxveZoExample.exe ACTIVATION_FILE
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("使い方: IxveZoExample.exe <アクティベーションファイル>");
                return 2;
            }
            SerialKey key;
            try
            {
                key = SerialKey.ReadAcfFile(args[0]);
            }
            catch (Exception)
            {
                // An exception and a null result are both treated as an unreadable file.
                key = null;
            }
            if (key == null)
            {
                Console.WriteLine("アクティベーションファイルを読み込めません: " + args[0]);
                return 1;
            }
            Console.WriteLine("製品名: " + key.GetProductName());
            Console.WriteLine("残り日数: " + key.GetAvailableDay(DateTime.Today));
            return 0;
        }
    }
}
