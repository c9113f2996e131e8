/*
 * Owns the main window: it wires load, close and mouse events and builds a right-click menu to
 * hide or close it. Dragging with the left button moves the window and passes the same offset to
 * the confirmation controller so the bubble follows. Closing the window hides the tray icon and
 * stops the receive thread and every request thread; since AppMain made this form the context's
 * MainForm, closing also ends the application.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace proxy2
{
    /// <summary>
    /// メインフォームコントローラ
    /// </summary>
    public class MainFormController : AbstractController
    {
        /// <summary>
        /// モデル
        /// </summary>
        private IModel model;

        public MainForm Form
        {
            get { return form; }
            set { form = value; }
        }

        /// <summary>
        /// メインフォーム
        /// </summary>
        private MainForm form;

        /// <summary>
        /// コンテキストメニュー
        /// </summary>
        private ContextMenuStrip contextMenu;

        /// <summary>
        /// マウスの位置
        /// </summary>
        private Point mousePoint;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainFormController(IModel model)
        {
            this.model = model;

            form = new MainForm();
            form.ShowInTaskbar = false;
            form.TopMost = true;

            // Load fires on the first Show, inside AppMain's ShowBySlow call, which is when the
            // image background and size are applied.
            form.Load += new EventHandler(form_Load);
            form.FormClosed += new FormClosedEventHandler(form_FormClosed);
            form.MouseDown += new MouseEventHandler(form_MouseDown);
            form.MouseMove += new MouseEventHandler(form_MouseMove);
            form.MouseUp += new MouseEventHandler(form_MouseUp);

            // コンテキストメニュー
            contextMenu = new ContextMenuStrip();
            ToolStripItem menuHide = new ToolStripMenuItem("隠す");
            menuHide.Click += new EventHandler(menuHide_Click);
            contextMenu.Items.Add(menuHide);
            ToolStripMenuItem closeMenu = new ToolStripMenuItem("閉じる");
            closeMenu.Click += new EventHandler(menuClose_Click);
            contextMenu.Items.Add(closeMenu);
        }


        /// <summary>
        /// 表示する
        /// </summary>
        public void Show()
        {
            Form.ShowBySlow();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            // Closing, unlike hiding, raises form_FormClosed and so shuts down the proxy.
            form.Close();
        }

        /// <summary>
        /// 隠す
        /// </summary>
        public void Hide()
        {
            Form.HideBySlow();
        }

        /// <summary>
        /// 「閉じる」メニューがクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 「隠す」メニューがクリックされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuHide_Click(object sender, EventArgs e)
        {
            Hide();
        }


        /// <summary>
        /// マウスアップ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void form_MouseUp(object sender, MouseEventArgs e)
        {
            // The menu opens on button release at the cursor, given in the form's client
            // coordinates.
            if (e.Button == MouseButtons.Right)
            {
                // コンテキストメニューを表示
                contextMenu.Show(form, e.X, e.Y);
            }
        }
        /// <summary>
        /// マウスが動いてた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void form_MouseMove(object sender, MouseEventArgs e)
        {
            // Bitwise test, so the drag goes on even when another button is also held.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // mousePoint stays at the grab point in client coordinates; moving the form by the
                // full difference brings that point back under the cursor, e.g. grabbed at
                // (10,10), cursor at (14,7) gives dx 4, dy -3.
                int dx = e.X - mousePoint.X;
                int dy = e.Y - mousePoint.Y;

                form.Left += dx;
                form.Top += dy;

                // コントローラに伝搬
                ConfirmFormController cfc = Controllers["confirm"] as ConfirmFormController;
                // The bubble moves by the same offset even while hidden; ShowForm places it afresh
                // each time it is shown.
                cfc.Move(dx, dy);
            }
        }

        /// <summary>
        /// マウスダウンされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void form_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // Only a left press records the grab point that form_MouseMove measures from.
                mousePoint = new Point(e.X, e.Y);
            }
        }

        /// <summary>
        /// フォームが閉じられた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void form_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs once the window has closed: the tray icon is hidden first, then the listener
            // and every request thread are stopped.
            TaskTrayController taskTray = Controllers["task"] as TaskTrayController;
            // タスクトレイのアイコンを隠す
            taskTray.Hide();

            // 受信スレッドを停止する
            ReceiveThreadController recvThreadController = Controllers.GetController("receive") as ReceiveThreadController;
            recvThreadController.Stop();
        }

        /// <summary>
        /// フォームがロードされた
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void form_Load(object sender, EventArgs e)
        {
            AppModel am = model as AppModel;

            // Width and Height are set again after SetBackground, to the same image size.
            Bitmap image = (Bitmap)am.ImageTable["mofu"];
            form.SetBackground(image);
            form.Width = image.Width;
            form.Height = image.Height;
        }

    }
}
