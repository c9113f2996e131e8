/*
 * Ordered list of URL fragments read from a Shift_JIS text file, one entry per line, that each
 * proxy request is tested against before it is forwarded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace proxy2
{
    /// <summary>
    /// チェック用のURLのリスト（ファイルから読み込む）
    /// </summary>
    public sealed class CheckUrlList : List<CheckUrl>
    {
        public CheckUrlList()
        {
        }

        /// <summary>
        /// URLが一致するか判定する
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public int Check(string url)
        {
            for (int i = 0; i < Count; i++)
            {
                if (url.IndexOf(this[i].Url) >= 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// ファイルから生成する
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static CheckUrlList FromFile(string filename)
        {
            try
            {
                string[] lines = File.ReadAllLines(filename, Encoding.GetEncoding("Shift_JIS"));
                CheckUrlList ret = new CheckUrlList();
                string[] delimiter = { " ", "\t" };
                foreach (string line in lines)
                {
                    if (line == "")
                        continue;

                    // Spaces and tabs separate fields; the first is the URL, the second the name,
                    // any more are ignored, e.g. "a.b/post  Board" gives Url "a.b/post", Name
                    // "Board".
                    string[] elem = line.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                    // A line made only of blanks splits to nothing and is skipped.
                    if (elem.Length == 0)
                        continue;

                    if (elem.Length <= 1)
                    {
                        ret.Add(new CheckUrl(elem[0], ""));
                    }
                    else
                    {
                        ret.Add(new CheckUrl(elem[0], elem[1]));
                    }
                }
                return ret;
            }
            catch (Exception)
            {
                // Any read error, a missing file included, gives an empty list, so no URL is ever
                // checked.
                return new CheckUrlList();
            }
        }
    }
}
