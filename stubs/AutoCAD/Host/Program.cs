// Stand-in for AutoCAD itself: AcadHost.exe PLUGIN.dll [DRAWING] opens the drawing (an empty unnamed one
// without DRAWING), loads the plug-in, then prints "Command: " and runs the command names read from stdin
// until QUIT or the end of input. WinForms runs on this STA thread; between commands it keeps processing
// messages so that modeless forms (palettes, progress) stay live.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace AcadHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("使い方: AcadHost.exe PLUGIN.dll [DRAWING]");
                return 1;
            }
            // コマンド ラインの日本語を、ロケールによらず UTF-8 で出す
            Console.OutputEncoding = new UTF8Encoding(false);
            Host.Open(args.Length > 1 ? args[1] : null);
            Host.Load(Assembly.LoadFrom(Path.GetFullPath(args[0])));

            // 標準入力は別スレッドで読み、待つ間もメッセージを処理する
            BlockingCollection<string> lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (true)
            {
                Console.Write("Command: ");
                string input;
                while (!lines.TryTake(out input, 20))
                {
                    if (lines.IsCompleted) break;
                    Application.DoEvents();
                    Host.Run("");
                }
                if (input == null) input = "QUIT";
                if (Console.IsInputRedirected) Console.WriteLine(input);
                if (!Host.Run(input)) return 0;
            }
        }
    }
}
