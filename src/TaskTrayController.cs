/*
 * Provides the notification-area icon with Show, Hide and Close menu items, each forwarding to the
 * main form controller found under "main". AppMain calls InitTaskTray once, right after
 * registering this controller; Hide is called by MainFormController when the main window closes.
 */
using System;
using System.Windows.Forms;

namespace proxy2
{
    /// <summary>
    /// タスクトレイコントローラ
    /// </summary>
    public sealed class TaskTrayController : AbstractController
    {
        /// <summary>
        /// モデル
        /// </summary>
        IModel model;

        /// <summary>
        /// 通知アイコン
        /// </summary>
        NotifyIcon notifyIcon;

        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        ContextMenuStrip contextMenu;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model"></param>
        public TaskTrayController( IModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// タスクトレイを初期化する
        /// </summary>
        public void InitTaskTray()
        {
            // The null check means a second call changes nothing: icon and menu are built only
            // once.
            if (notifyIcon == null)
            {
                AppModel am = model as AppModel;

                contextMenu = new ContextMenuStrip();

                ToolStripMenuItem menuShow = new ToolStripMenuItem("表示");
                menuShow.Click += new EventHandler(menuShow_Click);
                contextMenu.Items.Add(menuShow);

                ToolStripMenuItem menuHide = new ToolStripMenuItem("隠す");
                menuHide.Click += new EventHandler(menuHide_Click);
                contextMenu.Items.Add(menuHide);

                ToolStripMenuItem menuClose = new ToolStripMenuItem("閉じる");
                menuClose.Click += new EventHandler(menuClose_Click);
                contextMenu.Items.Add(menuClose);

                notifyIcon = new NotifyIcon();
                notifyIcon.Text = am.AppTitle;
                // IconTable is filled by AppMain before this method runs; the title doubles as the
                // hover text.
                notifyIcon.Icon = am.IconTable["mofu"];
                notifyIcon.ContextMenuStrip = contextMenu;
                // Visible is set last so the icon appears only with its text, image and menu in
                // place.
                notifyIcon.Visible = true;
            }
        }

        /// <summary>
        /// タスクトレイから消す
        /// </summary>
        public void Hide()
        {
            // notifyIcon exists only after InitTaskTray, so that must have run first.
            notifyIcon.Visible = false;
        }

        /// <summary>
        /// 終了メニューがクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuClose_Click(object sender, EventArgs e)
        {
            MainFormController mfc = Controllers.GetController("main") as MainFormController;
            // Closing leads to form_FormClosed, which also calls Hide on this controller.
            mfc.Close();
            notifyIcon.Visible = false;

        }

        /// <summary>
        /// 「隠すメニュー」がクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuHide_Click(object sender, EventArgs e)
        {
            MainFormController mfc = Controllers.GetController("main") as MainFormController;
            // Hide and Show fade the main window and keep the UI thread busy for about half a
            // second.
            mfc.Hide();
        }

        /// <summary>
        /// 「表示」メニューがクリックされ時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuShow_Click(object sender, EventArgs e)
        {
            MainFormController mfc = Controllers.GetController("main") as MainFormController;
            mfc.Show();
        }
    }
}
