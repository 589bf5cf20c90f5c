// LIBString.cs : 文字列の共通処理
//
// (注意事項)
//・.NETではShift_JISを使うためにCodePagesEncodingProviderの登録が必要なので、
//　本クラスを初めて使う時に一度だけ登録しています。
using System;
using System.Text;


namespace nsSELTALIAString
{
    public class LIBString
    {
        /// <summary>
        /// A static constructor runs before the first use of any static member, so the provider is
        /// already registered when GetTextEncoding asks for "shift_jis" below.
        /// </summary>
        static LIBString()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// バイト列の文字コードを判定（BOM、UTF-8、Shift_JISの順。判定できない場合はnull）
        /// </summary>
        public static Encoding GetTextEncoding(byte[] bytBuffer)
        {
            int i, nCount;
            byte bytChar;
            bool blMultiByte = false;
            char[] chrBuffer;

            //BOMがあれば、BOMで判定
            if (bytBuffer.Length >= 3 && bytBuffer[0] == 0xEF && bytBuffer[1] == 0xBB && bytBuffer[2] == 0xBF)
            {
                return Encoding.UTF8;
            }
            if (bytBuffer.Length >= 2 && bytBuffer[0] == 0xFF && bytBuffer[1] == 0xFE)
            {
                return Encoding.Unicode;
            }
            if (bytBuffer.Length >= 2 && bytBuffer[0] == 0xFE && bytBuffer[1] == 0xFF)
            {
                return Encoding.BigEndianUnicode;
            }

            //UTF-8として正しく、マルチバイト文字があるか（flushしないので、末尾で切れた文字は問わない）
            chrBuffer = new char[bytBuffer.Length];
            try
            {
                // The second constructor argument makes invalid bytes throw
                // DecoderFallbackException, caught below; pure ASCII decodes without error but has
                // no char at or above 0x80, so it falls through to the Shift_JIS scan.
                nCount = new UTF8Encoding(false, true).GetDecoder().GetChars(bytBuffer, 0, bytBuffer.Length, chrBuffer, 0, false);
                for (i = 0; i < nCount; i++)
                {
                    if (chrBuffer[i] >= 0x80)
                    {
                        return Encoding.UTF8;
                    }
                }
            }
            catch (DecoderFallbackException)
            {
                //UTF-8ではない
            }

            //Shift_JISとして正しく、2バイト文字か半角カナがあるか
            for (i = 0; i < bytBuffer.Length; i++)
            {
                bytChar = bytBuffer[i];
                if (bytChar >= 0xA1 && bytChar <= 0xDF)
                {
                    blMultiByte = true;     //半角カナ
                }
                else if ((bytChar >= 0x81 && bytChar <= 0x9F) || (bytChar >= 0xE0 && bytChar <= 0xFC))
                {
                    if (i + 1 >= bytBuffer.Length)
                    {
                        break;      //末尾で切れた文字は問わない
                    }
                    // The pre-increment consumes the trail byte, so the loop's own increment moves
                    // past the whole two-byte character.
                    bytChar = bytBuffer[++i];
                    if (bytChar < 0x40 || bytChar == 0x7F || bytChar > 0xFC)
                    {
                        return null;
                    }
                    blMultiByte = true;     //2バイト文字
                }
                else if (bytChar >= 0x80)
                {
                    return null;
                }
            }

            if (blMultiByte)
            {
                return Encoding.GetEncoding("shift_jis");
            }

            // Input with only ASCII bytes reaches here with blMultiByte still false and returns
            // null, leaving the choice of encoding to the caller.
            return null;
        }
    }
}
