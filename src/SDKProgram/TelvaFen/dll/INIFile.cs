// INIFile.cs : INI形式ファイルのアクセス
//
// (注意事項)
//・INI形式ファイルが持つ複数のセクションからなるデータをDictionaryで作成して、
//　すべてのデータを一度処理しています。
using nsSELTALIAString;

using System;
using System.IO;
using System.Resources;


namespace nsTelvaFen
{
    /// <summary>
    /// Keeps a whole INI file in memory as a dictionary of sections, each holding a dictionary of
    /// key/value pairs. The file is parsed once, lookups and edits work on that copy, and the data
    /// goes back to disk only through WriteINIFile. WriteINIFile is called directly, when another
    /// file name is requested while changes are pending, or from the finalizer when
    /// EndingBufferFlash is on.
    /// </summary>
    public class INIFile
    {
        /// <summary>
        /// InitMember and the FileName setter store a full path here. The profile methods store the
        /// caller's string as given, so a relative name and the full path of the same file compare
        /// as different files.
        /// </summary>
        private string m_szFileName;
        /// <summary>
        /// Outer key is the section name and inner key is the entry name. Both use the default
        /// ordinal, case-sensitive string comparer, so "App" and "app" are separate sections.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string,string>> m_dicRoot;
        /// <summary>
        /// Set after a successful read, and set by the write and delete methods when they fall back
        /// to empty data. WriteINIFile writes nothing unless this is true.
        /// </summary>
        private bool m_blReadFile;      //ReadINIFile済みか調査
        /// <summary>
        /// Set when Add, WritePrivateProfileString, DeleteKey or DeleteSection change the
        /// dictionary. Cleared after a successful read or write.
        /// </summary>
        private bool m_blModify;        //INIファイルのデータに変更があったか
        /// <summary>
        /// When true, pending changes are saved before another file is loaded and again in the
        /// finalizer. InitMember resets it to true.
        /// </summary>
        private bool m_blEndingBufferFlash;
        /// <summary>
        /// One-shot switch: the next WritePrivateProfileString drops the current data without
        /// reading the file and then clears this flag.
        /// </summary>
        private bool m_blNewFile;
        /// <summary>
        /// Text of the last failure. Each public operation clears it on entry, so it only describes
        /// the most recent call.
        /// </summary>
        private string m_szErrorMessage = "";
        /// <summary>
        /// Encoding detected by the last ReadINIFile; WriteINIFile does not use it.
        /// </summary>
        private System.Text.Encoding m_encCode;

        public INIFile()
        {
            InitMember(null);
        }

        public INIFile(string szFilename)
        {
            InitMember(szFilename);
        }

        /// <summary>
        /// Runs on the finalizer thread at a time chosen by the garbage collector, so a save from
        /// here happens at an unpredictable moment. Every exception is swallowed so that an I/O
        /// failure cannot escape the finalizer.
        /// </summary>
        ~INIFile()
        {
            try
            {
                // Saves only loaded data that has changed and only while the flag is on. A failed
                // WriteINIFile simply leaves the changes unsaved.
                if (m_blEndingBufferFlash && m_szFileName != null && m_blReadFile && m_blModify)
                {
                    this.WriteINIFile();
                    m_blReadFile = false;
                    m_blModify = false;
                }

                this.m_dicRoot.Clear();
                this.m_dicRoot = null;
            }
            catch
            {
                //他に方法が無いので放置
            }
        }

        public string ErrorMessage
        {
            get { return m_szErrorMessage; }
        }

        public string FileName
        {
            get { return m_szFileName; }
            // Only the name changes; loaded data and flags stay, so the next WriteINIFile writes
            // the current dictionary to the new path. GetFullPath can throw on an invalid path,
            // and that exception reaches the caller because nothing here catches it.
            set
            {
                if (value == null)
                {
                    m_szFileName = "";
                }
                else
                {
                    m_szFileName = Path.GetFullPath(value);
                }
            }
        }

        public bool EndingBufferFlash
        {
            get { return m_blEndingBufferFlash; }
            set { m_blEndingBufferFlash = value; }
        }

        public bool NewFile
        {
            get { return m_blNewFile; }
            set { m_blNewFile = value; }
        }

        /// <summary>
        /// Setting this does not change the output encoding, which WriteINIFile fixes at UTF-16.
        /// </summary>
        public System.Text.Encoding EncCode
        {
            get { return m_encCode; }
            set { m_encCode = value; }
        }

        public void ClearError()
        {
            this.SetError("");
        }

        private void SetError(string szMessage)
        {
            m_szErrorMessage = szMessage;
        }

        /// <summary>
        /// Drops the loaded data and any unsaved changes without writing them. Returns false, with
        /// the message in ErrorMessage, only when the path cannot be resolved.
        /// </summary>
        public bool InitData(string szFilename)
        {
            return InitMember(szFilename);
        }
        
        /// <summary>
        /// フィールドを初期化
        /// </summary>
        /// <returns></returns>
       private bool InitMember(string szFilename)
        {
            // Shared by both constructors and InitData. It resets every flag, so any earlier
            // NewFile or EndingBufferFlash setting is lost.
            bool blFlag = false;

            this.ClearError();

            try
            {
                // Null and empty names both become "", never null. Later calls treat "" as a
                // missing file name.
                if (szFilename == null || szFilename.Length <= 0)
                {
                    m_szFileName = "";
                }
                else
                {
                    // A relative name is resolved against the current directory: with current
                    // directory C:\app, "a.ini" becomes C:\app\a.ini.
                    m_szFileName = Path.GetFullPath(szFilename);
                }

                InitMemberDictionary();

                m_blReadFile = false;
                m_blModify = false;
                m_blEndingBufferFlash = true;
                m_blNewFile = false;

                blFlag = true;
            }
            catch (Exception e)
            {
                m_szErrorMessage = e.Message;
                blFlag = false;
            }

            return blFlag;
        }

        /// <summary>
        /// Reuses the existing dictionary when there is one. Every reload, and every fallback to
        /// empty data, goes through here.
        /// </summary>
        private void InitMemberDictionary()
        {
			//SectionをKEY、KEYに対する値をサブDictionaryの値とするDictionary
            if (m_dicRoot == null)
            {
				//SectionをKEY、KEYに対する値をサブDictionaryの値とするDictionary
                m_dicRoot = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string,string>>();
            }
            else
            {
                this.m_dicRoot.Clear();
                // Forces a blocking full collection each time the data is cleared, so repeated
                // reloads cost a full GC each.
                System.GC.Collect();     //【アドバイス】.NETではガベージコレクションが走ります。
            }
        }

        /// <summary>
        /// 指定されたINIファイルから、全データをDictionaryに読み込む
        /// </summary>
        public bool ReadINIFile()
        {
            // Reads the first bytes only to detect the encoding, then reopens the file with a
            // StreamReader to parse every line. On success the dictionary holds exactly the file's
            // contents and no change is marked as pending.
            bool blFlag = true;

            int nSeparator;
            string szSection = "";      // Section
            string szName;              // []内のSection名
            string szAfter;             // =の右
            string szBefore;            // =の左
            string szBuffer;            // INIファイルからの1行分のデータ
            string szTrimmingChar = " []";  //トリミング対象文字
            System.Collections.Generic.Dictionary<string, string> dicOne;

            System.Text.Encoding encCode = null;
            // The 20000-byte buffer limits only the encoding sample, not the size of file that can
            // be parsed.
            byte[] bytBuffer = new byte[20000];    //バッファ
            int nReadSize;
            
            this.ClearError();
            try
            {
                // InitMember stores "" rather than null, so an unset name usually fails the
                // File.Exists test below and reports the not-exist message instead.
                if (m_szFileName == null)
                {
                    blFlag = false;
                    m_szErrorMessage = nsTelvaFen.Properties.Resources.Error_NotSetFilename;
                }
                else if (!File.Exists(m_szFileName))
                {
                    blFlag = false;
                    m_szErrorMessage = nsTelvaFen.Properties.Resources.Error_NotExistFile;
                }
                else
                {
                    szBuffer = "";
                    nReadSize = 0;

                    //ファイルを読み込みモードに指定してファイルをオープンし、指定文字数の文字列を取得
                    using (FileStream fs = new FileStream(m_szFileName, FileMode.Open, FileAccess.Read))
                    {
                        // A single Read call; the sample may be shorter than the buffer even for a
                        // larger file.
                        nReadSize = fs.Read(bytBuffer, 0, bytBuffer.Length);
                    }

                    // Cleared before parsing, so earlier data and unsaved edits are gone even if
                    // parsing later fails.
                    InitMemberDictionary();

                    // A zero-length file leaves the dictionary empty and still counts as a
                    // successful read.
                    if (nReadSize > 0)
                    {
                        // When no encoding is settled on, the thread culture decides: ja-JP gets
                        // Shift_JIS and every other culture gets UTF-8.
                        encCode = LIBString.GetTextEncoding(bytBuffer);
                        if (encCode == null)
                        {
                            //err
                            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "ja-JP")
                            {
                                encCode = System.Text.Encoding.GetEncoding("shift-jis");
                            }
                            else
                            {
                                encCode = System.Text.Encoding.GetEncoding("utf-8");
                            }
                        }

                        m_encCode = encCode;

                        //ファイルを読み込みモードで読み込む
                        try
                        {
                            // This StreamReader constructor also honours a byte order mark, so a
                            // BOM at the start of the file overrides the chosen encoding.
                            System.IO.StreamReader sr = new System.IO.StreamReader(m_szFileName, encCode);
                            try
                            {
                                szSection = "";

                                while ((szBuffer = sr.ReadLine()) != null)
                                {
                                    if (szBuffer.Length > 0)
                                    {
                                        // Only the first character is tested. A line with leading
                                        // spaces, such as "  [A]" or "  ;x", is treated as a key
                                        // line.
                                        if (szBuffer[0] == '[')
                                        {
                                            // Spaces and brackets are stripped from both ends: "[
                                            // Main ]" becomes "Main". "[A] ;c" stays "A] ;c"
                                            // because it ends with a letter.
                                            szName = szBuffer.Trim(szTrimmingChar.ToCharArray()); //Section名を保持しておき
                                            if (szName == null)
                                            {
                                                szName = "";
                                            }
                                            // A header that trims to nothing, such as "[]", keeps
                                            // the previous section current.
                                            if (szName.Length != 0)
                                            {
                                                szSection = szName;
                                            }
                                        }// if
                                        else if (szBuffer[0] == ';')
                                        {
                                            //コメント行の場合、何もしない
                                        }
                                        else if (szBuffer[0] == '#')
                                        {
                                            //コメント行の場合、何もしない
                                        }
                                        //ファイルは上から読み込み、Sectionの次には同一ファイル内のSectionが用いるKEYが前提
                                        else if (szSection.Length > 0)
                                        {
                                            //KeyとValueに分割
                                            nSeparator = szBuffer.IndexOf('=');
                                            // The split is at the first '=': "url=a=b" gives key
                                            // "url" and value "a=b". Lines with no '=' or starting
                                            // with '=' are skipped.
                                            if (nSeparator > 0)
                                            {
                                                //=の左側を切り分け
                                                szBefore = szBuffer.Substring(0, nSeparator);
                                                //=の右側を切り分け
                                                szAfter = szBuffer.Substring(nSeparator + 1);

                                                if (szBefore == null)
                                                {
                                                    szBefore = "";
                                                }
                                                if (szAfter == null)
                                                {
                                                    szAfter = "";
                                                }

                                                szBefore = szBefore.Trim();
                                                szAfter = szAfter.Trim();

                                                // A key that is blank after trimming is dropped.
                                                // When a key repeats, the last value wins. Repeated
                                                // headers with the same name merge into one section.
                                                if (szBefore.Length > 0)
                                                {
                                                    //既存Sectionか
                                                    if (m_dicRoot.TryGetValue(szSection, out dicOne))
                                                    {
                                                        //既存Key(Dictionary)にあるか
                                                        if (dicOne.ContainsKey(szBefore))
                                                        {
                                                            //Sectionに対するKeyが重複している場合、KEYに対するValueを上書き
                                                            dicOne[szBefore] = szAfter;
                                                        }
                                                        else
                                                        {
                                                            //Sectionに対するKeyを追加
                                                            dicOne.Add(szBefore, szAfter);
                                                        }
                                                    }

                                                    else //new Section
                                                    {
                                                        //新しいSectionがあったので、新規Dictionaryを作成してDictionaryに格納
                                                        dicOne = new System.Collections.Generic.Dictionary<string, string>();
                                                        dicOne.Add(szBefore, szAfter);
                                                        // A section is added only when its first key is
                                                        // seen, so a header with no keys is not kept and
                                                        // disappears on the next write.
                                                        m_dicRoot.Add(szSection, dicOne);
                                                    }
                                                }
                                            }
                                        }// else if
                                    }
                                }//while

                                // Close and the Dispose in finally both release the reader; a
                                // second dispose has no effect.
                                sr.Close();
                            }
                            finally
                            {
                                if (sr != null)
                                {
                                    sr.Dispose();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while parsing leaves the dictionary partly filled and the
                            // read flag false, so the partial data will not be written back.
                            blFlag = false;
                            m_szErrorMessage = e.Message;
                        }
                    }//if (nReadSize > 0)
                }//if (m_szFileName == null)
            }
            catch (Exception e)
            {
                blFlag = false;
                m_szErrorMessage = e.Message;
            }

            if (blFlag)
            {
                m_blReadFile = true;
                m_blModify = false;
            }
            else
            {
                // The modify flag is left as it was on failure.
                m_blReadFile = false;
            }

            return blFlag;
        }

        /// <summary>
        /// Dictionaryにある全データを指定されたファイルに保存（utf-16で保存されます）
        /// </summary>
        public bool WriteINIFile()
        {
            // Overwrites the whole file from the dictionary as "[section]" headers, "key=value"
            // lines and a blank line after each section. Comments, spacing and the original line
            // order are not kept; order follows the dictionary's enumeration.
            bool blFlag = true;
            int i, nCount;
            string szSection;
            string szKey;
            string szValue;
            System.Collections.Generic.Dictionary<string, string> dic;
            // UTF-16 little-endian; StreamWriter writes its byte order mark at the start of the
            // overwritten file.
            System.Text.Encoding encCode = System.Text.Encoding.GetEncoding("utf-16");

            this.ClearError();

            // Writing requires data that came from ReadINIFile or from one of the empty-data
            // fallbacks. A successful write clears the modify flag.
            if (m_blReadFile)
            {
                //ファイル名が、あればファイルに保存し、なければ、エラーメッセージを設定します。
                if (m_szFileName != null)
                {
                    try
                    {
                        System.IO.StreamWriter sw = new System.IO.StreamWriter(m_szFileName, false, encCode);
                        try
                        {
                            foreach (System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.Dictionary<String, String>> item in m_dicRoot)
                            {
                                szSection = item.Key;
                                dic = item.Value;

                                sw.WriteLine("[" + szSection + "]");

                                // Keys are copied to an array first and each value is then looked
                                // up by key. A null value written through
                                // WritePrivateProfileString comes out as "key=".
                                string[] arr = new string[dic.Count];
                                dic.Keys.CopyTo(arr, 0);
                                nCount = arr.Length;
                                for (i = 0; i < nCount; i++)
                                {
                                    szKey = arr[i];
                                    szValue = dic[szKey];
                                    sw.WriteLine(szKey + "=" + szValue);
                                }

                                sw.WriteLine("");
                            }

                            sw.Flush();
                            sw.Close();
                        }
                        finally
                        {
                            if (sw != null)
                            {
                                sw.Dispose();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        blFlag = false;
                        m_szErrorMessage = e.Message;
                    }
                }
                else
                {
                    blFlag = false;
                    m_szErrorMessage = nsTelvaFen.Properties.Resources.Error_NotSetFilename;
                }
            }
            else if (m_blModify)
            {
                //読み込み前のデータは保存できない
                blFlag = false;
            }

            if (blFlag)
            {
                m_blModify = false;
            }

            return blFlag;
        }

        /// <summary>
        /// 指定されたINIファイルの[Section]、[Key]に対応する値を返す。
        /// </summary>
        public string GetPrivateProfileString(string szSection, string szKey, string szDefault)
        {
            return GetPrivateProfileString(szSection, szKey, szDefault, m_szFileName);
        }

        /// <summary>
        /// Arguments are null-checked and trimmed, including the default. A blank section, key or
        /// file name returns the default without touching the file. The file is loaded on first use
        /// or when the name differs from the stored one; otherwise the cached data answers, and
        /// later changes to the file on disk are not seen.
        /// </summary>
        public string GetPrivateProfileString(string szSection, string szKey, string szDefault, string szFileName)
        {
            string szReturn = "";

            this.ClearError();

            if (szSection == null)
            {
                szSection = "";
            }
            if (szKey == null)
            {
                szKey = "";
            }
            if (szDefault == null)
            {
                szDefault = "";
            }
            if (szFileName == null)
            {
                szFileName = "";
            }

            szSection = szSection.Trim();
            szKey = szKey.Trim();
            szDefault = szDefault.Trim();
            szFileName = szFileName.Trim();

            if (szSection.Length == 0 || szKey.Length == 0 || szFileName.Length == 0)
            {
                szReturn = null;
            }

            if (szReturn != null)
            {
                try
                {
                    //初回呼び出しなら本クラスのメンバーに呼び出し元ファイル名を代入。ReadINIFile実行！
                    if (!m_blReadFile)
                    {
                        //請求パスにあるINIが存在しない場合は、デフォルトの値を返却
                        if (szFileName == null || szFileName.Length < 1)
                        {
                            szReturn = null;
                        }

                        if (!File.Exists(szFileName))
                        {
                            szReturn = null;
                        }

                        if (szReturn != null)
                        {
                            // The caller's trimmed string is stored as given, not passed through
                            // GetFullPath.
                            m_szFileName = szFileName;

                            if (!ReadINIFile())
                            {
                                szReturn = null;
                            }
                        }
                    }

                    //別のファイル名が請求されたら自クラスで前回に処理したプロパティの保存と
                    //請求されたファイルの読み込みを実行
                    else if (szFileName != null && szFileName != m_szFileName)
                    {
                        //終了時フラッシュが有効なら、変更のある前回のファイルを保存
                        if (m_blEndingBufferFlash && m_blModify)
                        {
                            WriteINIFile();
                        }

                        m_szFileName = szFileName;

                        if (!ReadINIFile())
                        {
                            szReturn = null;
                        }
                    }
                }
                catch
                {
                    szReturn = null;
                }//try
            }

            //Sectionに対しKeyがある場合は、対応する値を返却
            if (szReturn != null)
            {
                try
                {
                    string szTemp;
                    System.Collections.Generic.Dictionary<string, string> dic;
                    // With a file holding "[App]" and "name = x", ("App","name","d") returns "x";
                    // ("App","age","d") and ("Other","name","d") both return "d".
                    if (m_dicRoot.TryGetValue(szSection, out dic))
                    {
                        if (dic.TryGetValue(szKey, out szTemp))
                        {
                            szReturn = szTemp;
                        }
                        else
                        {
                            szReturn = szDefault;
                        }
                    }
                    else
                    {
                        szReturn = szDefault;
                    }
                }
                catch (Exception e)
                {
                    szReturn = szDefault;
                    m_szErrorMessage = e.Message;
                }

            }//if (szReturn != null)

            //なければデフォルトの値を返却
            else
            {
                szReturn = szDefault;
            }

            return szReturn;
        }

        /// <summary>
        /// 指定されたINIファイルの[Section]、[Key]に指定された値を書き込む。
        /// </summary>
        /// <param name="szSection"></param>
        /// <param name="szKey"></param>
        /// <param name="szValue"></param>
        public bool WritePrivateProfileString(string szSection, string szKey, string szValue)
        {
            return WritePrivateProfileString(szSection, szKey, szValue ,m_szFileName);
        }

        /// <summary>
        /// Section, key and file name are trimmed but the value is stored exactly as given, null
        /// included. Only the dictionary changes here; the file on disk is updated by WriteINIFile,
        /// a later file switch, or the finalizer.
        /// </summary>
        public bool WritePrivateProfileString(string szSection, string szKey, string szValue, string szFileName)
        {
            bool blFlag = true;
            System.Collections.Generic.Dictionary<string, string> dicOne;

            this.ClearError();

            if (szSection == null)
            {
                szSection = "";
            }
            if (szKey == null)
            {
                szKey = "";
            }
            if (szFileName == null)
            {
                szFileName = "";
            }

            try
            {
                szSection = szSection.Trim();
                szKey = szKey.Trim();
                szFileName = szFileName.Trim();

                if (szFileName.Length == 0)
                {
                    blFlag = false;
                }
                else if (szSection.Length == 0 || szKey.Length == 0)
                {
                    blFlag = false;
                }
                else
                {
                    // The file is loaded unless it is already loaded under the same name. If the
                    // read fails, for example because the file does not exist, editing starts from
                    // empty data marked as read, so a later WriteINIFile creates the file.
                    if (!m_blNewFile)
                    {
                        if (!m_blReadFile || szFileName != m_szFileName)
                        {
                            //別のファイル名なら、終了時フラッシュが有効で変更のある前回のファイルを保存
                            if (m_blEndingBufferFlash && m_blModify)
                            {
                                WriteINIFile();
                            }

                            //初回呼び出しなら本クラスのメンバーに呼び出し元ファイル名を代入。ReadINIFile実行！
                            m_szFileName = szFileName;

                            if (!ReadINIFile())//読み込めない時は空のデータで開始します。
                            {
                                InitMemberDictionary();
                                m_blReadFile = true;
                                m_blModify = false;
                            }
                        }
                    }
                    else 
                    {
                        // NewFile path: current data is dropped without reading the file and
                        // without saving pending edits of the previous file.
                        m_szFileName = szFileName;
                        InitMemberDictionary();
                        m_blReadFile = true;
                        m_blModify = false;
                        m_blNewFile = false;
                    }

                    //既存Sectionか
                    if (m_dicRoot.TryGetValue(szSection, out dicOne))
                    {
                        //既存Key(Dictionary)にあるか
                        if (dicOne.ContainsKey(szKey))
                        {
                            //Sectionに対するKeyが重複している場合、KEYに対するValueを上書き
                             dicOne[szKey] = szValue;
                        }
                        else
                        {
                            //Sectionに対するKeyを追加
                            dicOne.Add(szKey, szValue);
                        }
                    }

                    else
                    {
                        //新しいSectionがあったので、新規Dictionaryを作成してDictionaryに格納
                        dicOne = new System.Collections.Generic.Dictionary<string, string>();
                        dicOne.Add(szKey, szValue);
                        m_dicRoot.Add(szSection, dicOne);
                    }

                    // Set even when the value equals the stored one.
                    m_blModify = true;
                }//if (szFileName.Length == 0)
            }
            catch (Exception e)
            {
                blFlag = false;
                m_szErrorMessage = e.Message;
            }

            return blFlag;
        }

        /// <summary>
        /// Dictionaryに存在しないSection:Keyを指定した場合は、Section:Keyを追加します。
        /// 存在するSection:Keyを指定した場合は、値を渡された値に更新します。
        /// </summary>
        public bool Add(string szSection, string szKey, string szValue)
        {
            bool blFlag = true;

            System.Collections.Generic.Dictionary<string, string> dicOne;

            this.ClearError();

            if (szSection == null)
            {
                szSection = "";
            }
            if (szKey == null)
            {
                szKey = "";
            }

            try
            {
                if (szSection.Length == 0 || szKey.Length == 0)
                {
                    blFlag = false;
                }
                else
                {
                    //既存Sectionか
                    if (m_dicRoot.TryGetValue(szSection, out dicOne))
                    {
                        //既存Key(Dictionary)にあるか
                        if (dicOne.ContainsKey(szKey))
                        {
                            //Sectionに対するKeyが重複している場合、KEYに対するValueを上書き
                            dicOne[szKey] = szValue;
                        }
                        else
                        {
                            //Sectionに対するKeyを追加
                            dicOne.Add(szKey, szValue);
                        }
                    }

                    else //new Section
                    {
                        //新しいSectionがあったので、新規Dictionaryを作成してDictionaryに格納
                        dicOne = new System.Collections.Generic.Dictionary<string, string>();
                        dicOne.Add(szKey, szValue);
                        m_dicRoot.Add(szSection, dicOne);
                    }

                    m_blModify = true;
                }//if (szSection.Length == 0 || szKey.Length == 0)
            }
            catch (Exception e)
            {
                blFlag = false;
                m_szErrorMessage = e.Message;
            }

            return blFlag;
        }

        /// <summary>
        /// INIファイルから指定Sectionの指定Keyを削除
        /// </summary>
        public bool DeleteKey(string szSection, string szKey)
        {
            return DeleteKey(szSection, szKey ,m_szFileName);
        }

        /// <summary>
        /// The file name is not trimmed here, unlike in the read and write methods. A blank section
        /// returns true and does nothing. A blank key still loads the file but deletes nothing.
        /// </summary>
        public bool DeleteKey(string szSection, string szKey, string szFileName)
        {
            bool blFlag = true;
            System.Collections.Generic.Dictionary<string, string> dicOne;

            this.ClearError();

            if (szSection == null)
            {
                szSection = "";
            }
            if (szKey == null)
            {
                szKey = "";
            }
            if (szFileName == null)
            {
                szFileName = "";
            }

            try
            {
                if (szFileName.Length == 0)
                {
                    blFlag = false;
                }
                else if (szSection.Length != 0)
                {
                    if (!m_blReadFile || szFileName != m_szFileName)
                    {
                        //別のファイル名なら、終了時フラッシュが有効で変更のある前回のファイルを保存
                        if (m_blEndingBufferFlash && m_blModify)
                        {
                            WriteINIFile();
                        }

                        //初回呼び出しなら本クラスのメンバーに呼び出し元ファイル名を代入。ReadINIFile実行！
                        m_szFileName = szFileName;

                        if (!ReadINIFile())//読み込めない時は空のデータで開始します。
                        {
                            // A failed read still leaves an empty, writable data set under the new
                            // name.
                            InitMemberDictionary();
                            m_blReadFile = true;
                            m_blModify = false;
                        }
                    }

                    //ファイルはReadINIFileで展開済だからここで内容を確認
                    if (szKey.Length != 0)
                    {
                        //既存Sectionか
                        if (m_dicRoot.TryGetValue(szSection, out dicOne))
                        {
                            //既存Key(Dictionary)にあるか
                            if (dicOne.ContainsKey(szKey))
                            { 
                                //Sectionに対する指定Keyを削除
                                dicOne.Remove(szKey);
                                // Removing the last key keeps the section, now empty, and
                                // WriteINIFile writes it as a bare header.
                                m_blModify = true;
                            }

                            //存在しない場合は何もしない！！
                        }
                    }
                }
            }
            catch (Exception e)
            {
                blFlag = false;
                m_szErrorMessage = e.Message;
            }

            return blFlag;
        }

        /// <summary>
        /// INIファイルから指定Sectionを削除
        /// </summary>
        public bool DeleteSection(string szSection)
        {
            return DeleteSection(szSection ,m_szFileName);
        }

        /// <summary>
        /// Same loading and empty-data fallback as DeleteKey. Removing a section that is not
        /// present succeeds without marking a change.
        /// </summary>
        public bool DeleteSection(string szSection, string szFileName)
        {
            bool blFlag = true;

            this.ClearError();

            if (szSection == null)
            {
                szSection = "";
            }

            if (szFileName == null)
            {
                szFileName = "";
            }

            try
            {
                if (szFileName.Length == 0)
                {
                    blFlag = false;
                }
                else if (szSection.Length != 0)
                {
                    if (!m_blReadFile || szFileName != m_szFileName)
                    {
                        //別のファイル名なら、終了時フラッシュが有効で変更のある前回のファイルを保存
                        if (m_blEndingBufferFlash && m_blModify)
                        {
                            WriteINIFile();
                        }

                        //初回呼び出しなら本クラスのメンバーに呼び出し元ファイル名を代入。ReadINIFile実行！
                        m_szFileName = szFileName;

                        if (!ReadINIFile())//読み込めない時は空のデータで開始します。
                        {
                            InitMemberDictionary();
                            m_blReadFile = true;
                            m_blModify = false;
                        }
                    }

                    //ファイルはReadINIFileで展開済だからここで内容を確認
                    //存在しないSectionを指定はOK^^
                    if (m_dicRoot.ContainsKey(szSection))
                    {
                        // The whole section and all its keys are removed from memory; the file
                        // changes on the next write.
                        m_dicRoot.Remove(szSection);
                        m_blModify = true;
                    }
                }
            }
            catch (Exception e)
            {
                blFlag = false;
                m_szErrorMessage = e.Message;
            }

            return blFlag;
        }

        //**【アドバイス】このメソッドは無視して下さい。
        private void Readme()
        {
            // Only local strings are assigned and compared here; no field or file is touched, so
            // calling it leaves the object's state unchanged.
            string szA = "誰かさんへのメッセージ";
            string szB = "逆コンパイルなどをしてこのメッセージが見える人へ。";
            string szC = "SDJプログラムは、難読化等をしていないため、中身が丸わかりです。";
            string szD = "大したことをしていないので、参考にはならないとは思うのですが、変な改造をしないでください。";
            string szE = "バグを見つけられた方は「対処方法を明示して」当方に連絡していただけると幸いです。";

            if (szA == szB)
            {
                szA = "警告対策";
            }
            if (szC == szD)
            {
                szA = "警告対策";
            }
            if (szA == szE)
            {
                szA = "警告対策";
            }
        }
    }
}
