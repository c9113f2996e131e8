/*
 * Confirmation bubble shown beside the main window. The controller sets its message and
 * background, then fades it in at a given screen position, and the Ok and Cancel buttons fade it
 * out. Each fade blocks its thread for about half a second (eleven steps of 50 ms), so it runs on
 * the form's UI thread.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace proxy2
{
    public partial class ConfirmForm : Form, IView
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ConfirmForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// メッセージを設定する
        /// </summary>
        /// <param name="msg"></param>
        public void SetMessage(string msg)
        {
            this.tbxMessage.Text = msg;
        }

        /// <summary>
        /// 透明度を徐々に変化させながら表示する
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void ShowBySlow(int x, int y)
        {
            // Position is set before Show so the bubble never appears at its old place.
            this.Left = x;
            this.Top = y;
            this.Opacity = 0;
            Show();
            for (int i = 0; i <= 10; i++)
            {
                this.Opacity = 0.1 * i;
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 透明度を徐々に変化させながら非表示にする
        /// </summary>
        public void HideBySlow()
        {
            for (int i = 10; i >= 0; i--)
            {
                this.Opacity = 0.1 * i;
                Thread.Sleep(50);
            }
            this.Hide();
        }

        /// <summary>
        /// 背景画像を設定する
        /// </summary>
        /// <param name="image"></param>
        public void SetBackground(Bitmap image)
        {
            // Red pixels become transparent and TransparencyKey is red too, so the window takes
            // the shape of the image.
            image.MakeTransparent( Color.Red );
            this.FormBorderStyle = FormBorderStyle.None;
            // Size is set after the border is removed, so the whole window equals the bitmap.
            this.Size = image.Size;
            this.BackgroundImage = image;
            this.TransparencyKey = Color.Red;
            this.BackColor = Color.Red;
        }

    }
}
