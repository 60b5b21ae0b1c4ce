using System.IO;
using System.Text;

namespace GarviVo
{
    /// <summary>
    /// Writes log lines into an RTF document, each line in the colour of its code. The document is
    /// closed after the last line of a batch and opened again by the next batch.
    /// </summary>
    public class RtfLogging
    {
        /// <summary>
        /// Colour codes 0 to 5 are black, red, green, blue, orange and grey; any other code uses
        /// the reader's default colour.
        /// </summary>
        const string RTFHEADER = @"{\rtf1\ansi\deff0{\fonttbl{\f0 Courier New;}}{\colortbl;\red0\green0\blue0;\red255\green0\blue0;\red0\green128\blue0;\red0\green0\blue255;\red255\green128\blue0;\red128\green128\blue128;}" + "\n";
        const int NUM_COLOURS = 6;

        /// <summary>
        /// With bKeepFileOpen the document is left without its closing brace and fs stays open, for
        /// more lines of the same batch. A null fs opens the file at filePath; fs is closed and
        /// set to null after the last line, or when writing fails.
        /// </summary>
        public static void WriteLogToFile(ref string filePath, ref string log, int colCode, ref FileStream fs, bool bKeepFileOpen)
        {
            if (fs == null)
                fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            try
            {
                string text = "";
                if (fs.Length == 0)
                {
                    text = RTFHEADER;
                }
                else
                {
                    fs.Seek(-1, SeekOrigin.End);
                    if (fs.ReadByte() == '}')
                        fs.Seek(-1, SeekOrigin.End);
                }
                int colourIndex = (colCode >= 0 && colCode < NUM_COLOURS) ? colCode + 1 : 0;
                text += @"\cf" + colourIndex + " " + EscapeRtf(log) + "\\par\n";
                if (!bKeepFileOpen)
                    text += "}";
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                fs.Write(bytes, 0, bytes.Length);
                fs.SetLength(fs.Position);
            }
            catch
            {
                fs.Close();
                fs = null;
                throw;
            }
            if (!bKeepFileOpen)
            {
                fs.Close();
                fs = null;
            }
        }

        static string EscapeRtf(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if (c == '\\' || c == '{' || c == '}')
                    sb.Append('\\').Append(c);
                else if (c > 127)
                    sb.Append(@"\u").Append((short)c).Append('?');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
