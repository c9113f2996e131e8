/*
 * Base for every controller kept in an AppController; the registry sets Controllers when the
 * controller is added, so controllers can find each other by key.
 */
namespace proxy2
{
    /// <summary>
    /// 抽象コントローラクラス
    /// </summary>
    public abstract class AbstractController
    {
        /// <summary>
        /// コントローラコレクション
        /// </summary>
        private AppController appController;

        /// <summary>
        /// アプリケーションコントローラ
        /// </summary>
        public AppController Controllers
        {
            get { return appController; }
            set { appController = value; }
        }

        public AbstractController()
        {
        }
    }
}
