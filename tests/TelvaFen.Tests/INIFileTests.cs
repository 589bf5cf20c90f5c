/*
 * xUnit tests drive INIFile through real temporary files and check its reading, querying, editing,
 * saving and encoding detection, and call LIBString.GetTextEncoding directly. Each test instance
 * gets its own GUID-named folder, created in the constructor and removed recursively in Dispose.
 * PathOf places files in that folder and can seed them as BOM-less UTF-8, while Read opens a fresh
 * INIFile so assertions see what reached disk rather than in-memory state. Several tests show that
 * lookups, writes and deletions work without an explicit ReadINIFile, and that a trailing file
 * argument moves an instance to another file.
 */
using nsSELTALIAString;

using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Xunit;


namespace nsTelvaFen.Tests
{
    public class INIFileTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens; because xUnit makes a new class
        /// instance per test, each test works in a separate folder.
        /// </summary>
        private readonly string m_szFolder = Path.Combine(Path.GetTempPath(), "TelvaFen" + Guid.NewGuid().ToString("N"));

        public INIFileTests()
        {
            Directory.CreateDirectory(m_szFolder);
        }

        public void Dispose()
        {
            Directory.Delete(m_szFolder, true);
        }

        /// <summary>
        /// With szText null only the path is built and no file is created, which the missing-file
        /// and new-file tests rely on.
        /// </summary>
        private string PathOf(string szName, string szText = null)
        {
            string szPath = Path.Combine(m_szFolder, szName);
            if (szText != null)
            {
                File.WriteAllText(szPath, szText, new UTF8Encoding(false));
            }
            return szPath;
        }

        /// <summary>
        /// A new instance per call, with "none" as the default, means a key counts as present only
        /// if it was saved to the file.
        /// </summary>
        private static string Read(string szPath, string szSection, string szKey)
        {
            return new INIFile(szPath).GetPrivateProfileString(szSection, szKey, "none");
        }

        [Fact]
        public void ReadAndQuery()
        {
            // The seed has a key before any section, lines starting with ";" and "#", spaces
            // around a key and value, and a repeated key; the asserts expect trimming, the last
            // duplicate to win, and neither the sectionless key nor the marked lines to appear
            // under App.
            INIFile ini = new INIFile(PathOf("a.ini", "Top=0\n[App]\n;Semi=1\n#Hash=2\n Key = value one \nDup=1\nDup=2\n[Other]\nK=v\n"));

            Assert.True(ini.ReadINIFile());
            Assert.Equal("value one", ini.GetPrivateProfileString("App", "Key", "none"));
            Assert.Equal("2", ini.GetPrivateProfileString("App", "Dup", "none"));
            Assert.Equal("v", ini.GetPrivateProfileString("Other", "K", "none"));
            Assert.Equal("none", ini.GetPrivateProfileString("App", "Top", "none"));
            Assert.Equal("none", ini.GetPrivateProfileString("App", ";Semi", "none"));
            Assert.Equal("none", ini.GetPrivateProfileString("App", "#Hash", "none"));
            Assert.Equal("none", ini.GetPrivateProfileString("App", "Missing", "none"));
            Assert.Equal("none", ini.GetPrivateProfileString("Missing", "K", "none"));
        }

        [Fact]
        public void Encodings()
        {
            // CurrentCulture is changed inside the test, so the original is kept and restored in
            // finally to leave other tests unaffected.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                //BOMなしUTF-8：ja-JPでは判定できなければShift_JISで読まれる
                CultureInfo.CurrentCulture = new CultureInfo("ja-JP");
                INIFile ini = new INIFile(PathOf("utf8.ini", "[設定]\n名前=日本\n"));
                Assert.Equal("日本", ini.GetPrivateProfileString("設定", "名前", "none"));
                Assert.Equal("utf-8", ini.EncCode.WebName);

                //Shift_JIS：en-USでは判定できなければUTF-8で読まれる
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                string szPath = PathOf("sjis.ini");
                // The bytes are written raw without a BOM, so the encoding must be recognised from
                // content alone.
                File.WriteAllBytes(szPath, Convert.FromHexString("5B90DD92E85D0D0A96BC914F3D93FA967B0D0AB6C53DB1B2B30D0A"));
                ini = new INIFile(szPath);
                Assert.Equal("日本", ini.GetPrivateProfileString("設定", "名前", "none"));
                Assert.Equal("ｱｲｳ", ini.GetPrivateProfileString("設定", "ｶﾅ", "none"));
                Assert.Equal("shift_jis", ini.EncCode.WebName);

                //WriteINIFileはUTF-16で保存
                Assert.True(ini.WritePrivateProfileString("設定", "値", "テスト"));
                // After saving, a reopened file must hold both the new value and the original one,
                // and report UTF-16 as its encoding.
                Assert.True(ini.WriteINIFile());
                ini = new INIFile(szPath);
                Assert.Equal("テスト", ini.GetPrivateProfileString("設定", "値", "none"));
                Assert.Equal("日本", ini.GetPrivateProfileString("設定", "名前", "none"));
                Assert.Equal("utf-16", ini.EncCode.WebName);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("414243", null)]                    //ASCIIのみ
        [InlineData("FEFF0041", "utf-16BE")]
        [InlineData("41E38182E381", "utf-8")]           //末尾で切れたUTF-8
        [InlineData("41B1", "shift_jis")]               //半角カナ
        [InlineData("41B182", "shift_jis")]             //末尾で切れた2バイト文字
        [InlineData("41823F", null)]                    //2バイト目が範囲外
        [InlineData("41A0", null)]
        public void GetTextEncoding(string szHex, string szWebName)
        {
            Encoding enc = LIBString.GetTextEncoding(Convert.FromHexString(szHex));

            // A null expected value means no encoding was detected; the null-conditional turns a
            // null result into null so both sides compare equal.
            Assert.Equal(szWebName, enc?.WebName);
        }

        [Fact]
        public void WriteAndSave()
        {
            string szPath = PathOf("new.ini");
            INIFile ini = new INIFile(szPath);

            Assert.True(ini.WritePrivateProfileString("App", "Key", "1"));
            // A second write to the same key replaces the value, so the saved file holds "2".
            Assert.True(ini.WritePrivateProfileString("App", "Key", "2"));
            Assert.True(ini.WritePrivateProfileString("Win", "Top", "5"));
            // An empty section name and a blank key are rejected with false.
            Assert.False(ini.WritePrivateProfileString("", "Key", "1"));
            Assert.False(ini.WritePrivateProfileString("App", " ", "1"));
            Assert.True(ini.WriteINIFile());

            Assert.Equal("2", Read(szPath, "App", "Key"));
            Assert.Equal("5", Read(szPath, "Win", "Top"));
        }

        [Fact]
        public void AddAfterRead()
        {
            string szPath = PathOf("add.ini", "[App]\nKey=1\n");
            INIFile ini = new INIFile(szPath);

            Assert.True(ini.ReadINIFile());
            // After ReadINIFile, Add replaces an existing key and can create a new section, and
            // both reach the file on save.
            Assert.True(ini.Add("App", "Key", "2"));
            Assert.True(ini.Add("New", "K", "v"));
            Assert.Equal("2", ini.GetPrivateProfileString("App", "Key", "none"));
            Assert.True(ini.WriteINIFile());

            Assert.Equal("2", Read(szPath, "App", "Key"));
            Assert.Equal("v", Read(szPath, "New", "K"));

            //読み込み前のAddは保存できないので、失敗を返す
            ini = new INIFile(szPath);
            Assert.True(ini.Add("App", "Key", "3"));
            Assert.False(ini.WriteINIFile());
            Assert.Equal("2", Read(szPath, "App", "Key"));
        }

        [Fact]
        public void DeleteKeyAndSection()
        {
            string szPath = PathOf("del.ini", "[Win]\nLeft=10\nTop=5\n[Old]\nA=1\n");
            INIFile ini = new INIFile(szPath);

            // Deletions succeed without a prior ReadINIFile, and the untouched Top key in the same
            // section survives the save.
            Assert.True(ini.DeleteKey("Win", "Left"));
            Assert.True(ini.DeleteSection("Old"));
            Assert.True(ini.WriteINIFile());

            Assert.Equal("none", Read(szPath, "Win", "Left"));
            Assert.Equal("5", Read(szPath, "Win", "Top"));
            Assert.Equal("none", Read(szPath, "Old", "A"));
        }

        [Fact]
        public void NewFileDropsOldContent()
        {
            string szPath = PathOf("newfile.ini", "[Old]\nA=1\n");
            // With the parameterless constructor and NewFile set, the target path arrives through
            // the write call, and the [Old] section is absent afterwards, so existing content is
            // not carried over.
            INIFile ini = new INIFile();
            ini.NewFile = true;

            Assert.True(ini.WritePrivateProfileString("App", "Key", "1", szPath));
            Assert.True(ini.WriteINIFile());

            Assert.Equal("1", Read(szPath, "App", "Key"));
            Assert.Equal("none", Read(szPath, "Old", "A"));
        }

        [Fact]
        public void QueryOtherFileSavesCurrent()
        {
            string szFirst = PathOf("first.ini");
            string szOther = PathOf("other.ini", "[App]\nKey=other\n");
            INIFile ini = new INIFile(szFirst);

            Assert.True(ini.WritePrivateProfileString("App", "Key", "first"));
            // Querying another file is expected to save the pending change to the first one, since
            // Read finds "first" even though WriteINIFile was never called.
            Assert.Equal("other", ini.GetPrivateProfileString("App", "Key", "none", szOther));

            Assert.Equal("first", Read(szFirst, "App", "Key"));

            //変更のない前回のファイルは書き直さない
            byte[] bytOther = File.ReadAllBytes(szOther);
            Assert.Equal("first", ini.GetPrivateProfileString("App", "Key", "none", szFirst));
            Assert.Equal(bytOther, File.ReadAllBytes(szOther));
        }

        [Fact]
        public void EditOtherFile()
        {
            string szFirst = PathOf("first.ini", "[App]\nKey=first\n");
            string szOther = PathOf("other.ini", "[App]\nKey=other\n[Old]\nA=1\n");
            INIFile ini = new INIFile(szFirst);

            Assert.True(ini.ReadINIFile());
            // Edits alternate between two files before one WriteINIFile; the asserts check that
            // each change landed only in its own file.
            Assert.True(ini.WritePrivateProfileString("App", "New", "v", szOther));
            Assert.True(ini.DeleteKey("App", "Key", szFirst));
            Assert.True(ini.DeleteSection("Old", szOther));
            Assert.True(ini.WriteINIFile());

            Assert.Equal("v", Read(szOther, "App", "New"));
            Assert.Equal("other", Read(szOther, "App", "Key"));
            Assert.Equal("none", Read(szOther, "Old", "A"));
            Assert.Equal("none", Read(szFirst, "App", "Key"));
            Assert.Equal("none", Read(szFirst, "App", "New"));
        }

        [Fact]
        public void MissingFile()
        {
            INIFile ini = new INIFile(PathOf("missing.ini"));

            // A missing file makes ReadINIFile return false with "Error_NotExistFile" in
            // ErrorMessage, and lookups still fall back to the default.
            Assert.False(ini.ReadINIFile());
            Assert.Equal("Error_NotExistFile", ini.ErrorMessage);
            Assert.Equal("def", ini.GetPrivateProfileString("App", "Key", "def"));

            //開けないファイルは読み込み済みにしない
            string szPath = PathOf("locked.ini", "[App]\nKey=1\n");
            ini = new INIFile(szPath);
            // FileShare.None holds an exclusive lock, so INIFile cannot open the file while the
            // block runs and ReadINIFile must return false.
            using (new FileStream(szPath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.False(ini.ReadINIFile());
            }
        }

        private static void DropAndFinalize(string szPath, Action<INIFile> act)
        {
            // Collect followed by WaitForPendingFinalizers runs the dropped instance's finalizer
            // before the next step reads the file.
            Drop(szPath, act);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// NoInlining keeps Drop's frame separate, so no local in the caller keeps the instance
        /// reachable when the collection runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Drop(string szPath, Action<INIFile> act)
        {
            act(new INIFile(szPath));
        }

        [Fact]
        public void EndFlushSavesOnFinalize()
        {
            string szPath = PathOf("flush.ini", "[Win]\nLeft=10\nTop=5\n[Old]\nA=1\n");

            // None of these changes is saved explicitly; the asserts below pass only if each
            // instance's finalizer writes its change, and each later instance starts from the
            // previous result.
            DropAndFinalize(szPath, ini => ini.WritePrivateProfileString("Win", "Width", "300"));
            DropAndFinalize(szPath, ini => ini.DeleteKey("Win", "Left"));
            DropAndFinalize(szPath, ini => ini.DeleteSection("Old"));

            Assert.Equal("300", Read(szPath, "Win", "Width"));
            Assert.Equal("5", Read(szPath, "Win", "Top"));
            Assert.Equal("none", Read(szPath, "Win", "Left"));
            Assert.Equal("none", Read(szPath, "Old", "A"));
        }
    }
}
