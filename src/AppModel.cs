/*
 * Shared state filled once by AppMain at startup and read afterwards by the forms, the tray and
 * the proxy request threads. The tables are plain dictionaries looked up by fixed keys such as
 * "mofu" and "conf-right", so a missing key throws KeyNotFoundException where it is used.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace proxy2
{
    /// <summary>
    /// アプリケーションのモデルクラス
    /// </summary>
    public sealed class AppModel : IModel
    {
        /// <summary>
        /// 画像テーブル
        /// </summary>
        private Dictionary<string, Image> imageTable;

        public Dictionary<string, Image> ImageTable
        {
            get { return imageTable; }
            set { imageTable = value; }
        }

        /// <summary>
        /// アイコンテーブル
        /// </summary>
        private Dictionary<string, Icon> iconTable;

        public Dictionary<string, Icon> IconTable
        {
            get { return iconTable; }
            set { iconTable = value; }
        }

        /// <summary>
        /// チェックするURLリスト
        /// </summary>
        private CheckUrlList checkUrlList;

        public CheckUrlList CheckUrlList
        {
            get { return checkUrlList; }
            set { checkUrlList = value; }
        }

        /// <summary>
        /// ダミーページ
        /// </summary>
        private string dummyPage;

        public string DummyPage
        {
            get { return dummyPage; }
            set { dummyPage = value; }
        }

        /// <summary>
        /// Used as the caption of message boxes and as the tray icon's hover text.
        /// </summary>
        private const string appTitle = "安心・安全もふもふさんぱとろーる★";

        public string AppTitle
        {
            get { return appTitle; }
        }

        public AppModel()
        {
        }
    }
}
