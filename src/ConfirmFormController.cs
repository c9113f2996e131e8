using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace proxy2
{
    /// <summary>
    /// 確認ダイアログ用コントローラクラス
    /// </summary>
    public sealed class ConfirmFormController : AbstractController
    {
        /// <summary>
        /// モデル
        /// </summary>
        IModel model;

        /// <summary>
        /// フォーム
        /// </summary>
        ConfirmForm form;

        /// <summary>
        /// フォームが非表示になっているか？
        /// </summary>
        private bool formHidden;

        /// <summary>
        /// 許可されたか？
        /// </summary>
        private bool allowed;

        /// <summary>
        /// 一度に一つのリクエストだけが確認を待つためのロック
        /// </summary>
        private readonly object confirmLock = new object();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model"></param>
        public ConfirmFormController(IModel model)
        {
            this.model = model;

            form = new ConfirmForm();
            form.ShowInTaskbar = false;
            form.TopMost = true;

            form.btnOk.Click += new EventHandler(btnOk_Click);
            form.btnCancel.Click += new EventHandler(btnCancel_Click);
        }

        /// <summary>
        /// スレッド内から呼ぶこと！
        /// ユーザに確認ダイアログを表示し、許可を得る
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool ShowConfirm(string message)
        {
            if (form.Visible)
            {
                form.Invoke(new MethodInvoker(form.Hide));
                formHidden = true;
                // A bubble left over from another request is hidden, with a pause before it is
                // reused.
                Thread.Sleep(500);
            }

            // A request waits here until the one before it has its answer; the one before is
            // ended by the hide above. The answer is reset before the bubble is shown, so that a
            // click during the fade-in is kept.
            lock (confirmLock)
            {
                formHidden = false;
                allowed = false;

                MainFormController mfc = Controllers.GetController("main") as MainFormController;

                // The form has to be shown on the UI thread; Invoke blocks until the fade-in has
                // finished.
                mfc.Form.Invoke(new FormShowDelegate(this.ShowForm), new object[] { message });


                DateTime startTime = DateTime.Now;
                // Polls every 500 ms, and after 10 s without an answer the bubble is closed and the
                // request denied.
                while (!formHidden)
                {
                    Thread.Sleep(500);
                    TimeSpan ts = DateTime.Now - startTime;

                    if (ts.TotalMilliseconds >= 10000.0)
                    {
                        form.Invoke(new MethodInvoker(form.HideBySlow));
                        formHidden = true;
                        break;
                    }
                }

                return allowed;
            }
        }

        /// <summary>
        /// デリゲート
        /// </summary>
        /// <param name="message"></param>
        private delegate void FormShowDelegate(string message);

        /// <summary>
        /// メインフォームでデリケートから呼ばれる
        /// </summary>
        /// <param name="message"></param>
        private void ShowForm(string message)
        {         
            AppModel am = (AppModel)model;
            MainFormController mfc = Controllers["main"] as MainFormController;
          
            Screen screen = Screen.FromControl(mfc.Form);
            Rectangle r = screen.WorkingArea;

            Bitmap confRight = (Bitmap)am.ImageTable["conf-right"];
            Bitmap confLeft = (Bitmap)am.ImageTable["conf-left"];

            int x = 0, y = 0;

            // The bubble goes right of the mascot if it fits on screen, and otherwise to its left.
            if (mfc.Form.Right + confRight.Width < r.Right)
            {
                form.SetBackground(confLeft);

                x = mfc.Form.Right;
                // Vertically centered on the mascot's top edge: a 100 px tall bubble starts 50 px
                // above it.
                y = mfc.Form.Top - confLeft.Height / 2;
            }
            else
            {
                form.SetBackground(confRight);

                x = mfc.Form.Left - confRight.Width;
                y = mfc.Form.Top - confRight.Height / 2;
            }

            // A hidden mascot is shown first so the bubble does not point at nothing.
            if (!mfc.Form.Visible)
            {
                mfc.Form.ShowBySlow();
            }

            form.SetMessage(message);
            form.ShowBySlow(x, y);
        }

        /// <summary>
        /// フォームを移動する
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void Move(int dx, int dy)
        {
            // Keeps the bubble attached while the mascot is dragged, even when it is hidden.
            form.Left += dx;
            form.Top += dy;
        }

        #region イベント

        private void btnCancel_Click(object sender, EventArgs e)
        {
            form.HideBySlow();
            formHidden = true;
            allowed = false;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            form.HideBySlow();
            formHidden = true;
            allowed = true;
        }

        #endregion
    }
}
