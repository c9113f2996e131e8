/*
 * Builds the application context. It loads the images, the icon, the URL check list and the dummy
 * page into one shared AppModel. It then creates the tray, confirmation, main-form and
 * receive-thread controllers and registers them under the keys the others look up. The main form
 * becomes the context's MainForm, so closing it ends the message loop. The receive thread is
 * started last, once every controller it may reach through the registry is in place.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using proxy2.Properties;

namespace proxy2
{
    /// <summary>
    /// アプリケーションの開始
    /// </summary>
    public class AppMain : ApplicationContext
    {
        /// <summary>
        /// アプリケーションコントローラ
        /// </summary>
        private AppController appController;

        /// <summary>
        /// アプリケーションの状態（モデル）
        /// </summary>
        private AppModel appModel;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AppMain()
        {
            appController = new AppController();
            appModel = new AppModel();

            // On a load failure the user sees a message and the constructor throws; Program.Main
            // swallows that exception, so the application just exits.
            if (!LoadFiles(appModel))
            {
                MessageBox.Show("起動に必要なファイルが不足しています", appModel.AppTitle, MessageBoxButtons.OK);
                throw new Exception("起動に必要なファイルが不足しています");
            }  

            // タスクトレイ
            TaskTrayController taskTray = new TaskTrayController(appModel);
            appController.AddController("task", taskTray);
            taskTray.InitTaskTray();

            // 確認フォーム
            ConfirmFormController cfc = new ConfirmFormController( appModel );
            // Must be registered before the receive thread starts, because the proxy's check
            // callback looks it up as "confirm".
            appController.AddController("confirm", cfc);

            // メインフォーム
            MainFormController mainFormController = new MainFormController( appModel);
            appController.AddController("main", mainFormController);
            MainForm = mainFormController.Form;
            mainFormController.Form.ShowBySlow();

            // レシーブスレッド
            ReceiveThreadController recvThreadController = new ReceiveThreadController(appModel);
            appController.AddController("receive", recvThreadController);
            recvThreadController.Start();
        }

        /// <summary>
        /// ファイルをロードする
        /// </summary>
        /// <param name="am"></param>
        /// <returns></returns>
        private bool LoadFiles(AppModel am)
        {
            try
            {
                am.ImageTable = new Dictionary<string, Image>();
                am.ImageTable.Add("mofu", Resources.mofu);
                am.ImageTable.Add("conf-right", Resources.conf_right);
                am.ImageTable.Add("conf-left", Resources.conf_left);

                am.IconTable = new Dictionary<string,Icon>();
                am.IconTable.Add("mofu", Resources.mofu1);

                // A missing checklist.txt does not fail here, since FromFile returns an empty list
                // on any error; a missing dummy.html does fail.
                am.CheckUrlList = CheckUrlList.FromFile("checklist.txt");
                am.DummyPage = File.ReadAllText("dummy.html");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
