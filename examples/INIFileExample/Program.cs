// Program.cs : INIFileの使い方の例（コマンドラインで指定したINIファイルに書き込み、読み戻す）
using nsTelvaFen;

using System;
using System.IO;


namespace nsINIFileExample
{
    public class Program
    {
        /// <summary>
        /// Main returns 0 after the final print, and 1 when no path is given or when the first save
        /// fails.
        /// </summary>
        public static int Main(string[] args)
        {
            // Without a path argument the sample stops here, before any INIFile is created or any
            // file is touched.
            if (args.Length < 1)
            {
                Console.WriteLine("usage: INIFileExample <file.ini>");
                return 1;
            }

            //2つのSectionに書き込んで保存（utf-16で保存されます）
            INIFile ini = new INIFile(args[0]);
            ini.WritePrivateProfileString("Window", "Left", "10");
            ini.WritePrivateProfileString("Window", "Top", "20");
            ini.WritePrivateProfileString("User", "Name", "TelvaFen");
            // WriteINIFile signals failure by returning false and leaves the reason in
            // ErrorMessage, which is printed before exiting with 1.
            if (!ini.WriteINIFile())
            {
                Console.WriteLine(ini.ErrorMessage);
                return 1;
            }

            //新しいINIFileで読み戻す（無いKeyはデフォルトの値）
            INIFile iniRead = new INIFile(args[0]);
            Console.WriteLine("Window/Left  = " + iniRead.GetPrivateProfileString("Window", "Left", "0"));
            Console.WriteLine("Window/Top   = " + iniRead.GetPrivateProfileString("Window", "Top", "0"));
            Console.WriteLine("User/Name    = " + iniRead.GetPrivateProfileString("User", "Name", ""));
            // Width was never written, so the default argument "640" is the value this call is
            // expected to return.
            Console.WriteLine("Window/Width = " + iniRead.GetPrivateProfileString("Window", "Width", "640") + " (default)");

            //KeyとSectionを削除して保存し、残った内容を表示
            iniRead.DeleteKey("Window", "Top");
            iniRead.DeleteSection("User");
            iniRead.WriteINIFile();
            Console.WriteLine();
            // The raw file text is printed as it is on disk after the deletions and second save.
            Console.Write(File.ReadAllText(args[0]));
            return 0;
        }
    }
}
