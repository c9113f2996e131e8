/*
 * Connects the receive thread to the rest of the application. It runs the accept loop on its own
 * thread and gives each accepted request a new ProcessThread on a new thread. When a request
 * matches the check list it asks the user through the confirmation controller and, on refusal,
 * answers with the dummy page. Request threads are kept in a list so Stop can abort the listener
 * thread and every request thread still listed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net;
using System.Windows.Forms;

namespace proxy2
{
    /// <summary>
    /// レシーブスレッドコントローラー
    /// </summary>
    public sealed class ReceiveThreadController : AbstractController
    {
        /// <summary>
        /// モデル
        /// </summary>
        IModel model;

       /// <summary>
        /// スレッド
        /// </summary>
        Thread thread;

        /// <summary>
        /// レシーブスレッド
        /// </summary>
        private ReceiveThread recvThread;

        /// <summary>
        /// スレッドのリスト
        /// </summary>
        private List<Thread> threadList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReceiveThreadController( IModel model )
        {
            this.model = model;
            threadList = new List<Thread>();

            recvThread = new ReceiveThread();
            recvThread.Initialized += new ReceiveThread.InitializedHandler(recvThread_Initialized);
            recvThread.GetContext += new ReceiveThread.GetContextHandler(recvThread_GetContext);
            // Created here but started only by Start, after AppMain has registered every
            // controller.
            thread = new Thread(recvThread.Run);
        }

        /// <summary>
        /// レシーブスレッドの初期化が終わった
        /// </summary>
        /// <param name="result"></param>
        private void recvThread_Initialized(bool result)
        {
            // Runs on the receive thread; on failure, e.g. port 8080 in use, the user is told and
            // the main window closed, which through form_FormClosed also hides the tray icon and
            // calls Stop.
            if (!result)
            {
                AppModel am = model as AppModel;
                MessageBox.Show("プロキシの初期化に失敗しました。\n127.0.0.1:8080はすでに利用されている可能性があります。", am.AppTitle, MessageBoxButtons.OK);
                
                MainFormController mfc = Controllers["main"] as MainFormController;
                mfc.Close();
            }
        }

        /// <summary>
        /// GETのデータが到着した
        /// </summary>
        /// <param name="context"></param>
        private void recvThread_GetContext(HttpListenerContext context)
        {
            AppModel am = model as AppModel;

            // Each request gets its own thread, so a request waiting on the confirmation bubble
            // does not hold up the others.
            ProcessThread pt = new ProcessThread(context, am.CheckUrlList);
            pt.RequestChecked += new ProcessThread.RequestCheckedHandler(pt_RequestChecked);
            Thread processThread = new Thread(pt.Run);
            processThread.Start();
            // The list is shared with Stop, which runs on the UI thread.
            lock (threadList)
            {
                threadList.Add(processThread);

                // Ended threads are pruned on each new request, e.g. three listed with two ended,
                // plus the new one, leaves two.
                List<Thread> tmp = new List<Thread>();
                foreach (Thread th in threadList)
                {
                    if (!th.IsAlive)
                    {
                        tmp.Add(th);
                    }
                }

                foreach (Thread th in tmp)
                {
                    threadList.Remove(th);
                }
            }

        }

        /// <summary>
        /// スレッド内でURLが危険な未然した時に呼ばれる
        /// </summary>
        /// <param name="checkUrl"></param>
        /// <returns></returns>
        private bool pt_RequestChecked(HttpListenerContext context, CheckUrl checkUrl)
        {
            AppModel am = model as AppModel;

            // An entry with no name is shown by its URL fragment.
            string name = checkUrl.Name == "" ? checkUrl.Url : checkUrl.Name;
            string message = string.Format("「{0}」に本当に書き込んで大丈夫？",name);

            ConfirmFormController cfc = Controllers.GetController("confirm") as ConfirmFormController;
            // ShowConfirm blocks this request thread until the user answers or about ten seconds
            // pass; a timeout counts as refusal, because the answer starts as false.
            if (!cfc.ShowConfirm(message))
            {
                // Every "$target" in the dummy page becomes the name; the page goes out UTF-8 with
                // status 200, so the browser shows it in place of the site's reply.
                string page = am.DummyPage.Replace("$target", name);
                byte[] data = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(page);

                context.Response.ProtocolVersion = HttpVersion.Version11;
                context.Response.StatusCode = 200;
                context.Response.StatusDescription = "Blocking By mofumofu.";
                // The length is the UTF-8 byte count, not the character count.
                context.Response.ContentLength64 = data.Length;
                try
                {
                    System.IO.Stream os = context.Response.OutputStream;
                    os.Write(data, 0, data.Length);
                    os.Flush();

                    os.Close();
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
                // False tells ProcessThread.Run the response is finished and the request must not
                // be forwarded.
                return false;
            }
            return true;
        }

        /// <summary>
        /// スレッド開始
        /// </summary>
        public void Start()
        {
            thread.Start();
        }

        /// <summary>
        /// スレッドを停止する
        /// </summary>
        public void Stop()
        {
            try
            {
                recvThread.Stop();
                // The listener is stopped first so the accept loop's blocking call ends, then the
                // receive thread is aborted.
                thread.Abort();
            }
            catch (Exception)
            {
                // do nothing
            }

            // Same lock as in recvThread_GetContext, so the list is not modified while it is
            // walked.
            lock (threadList)
            {
                foreach (Thread th in threadList)
                {
                    try
                    {
                        th.Abort();
                    }
                    catch(Exception)
                    {
                        // do nothing
                    }
                }
            }
        }
    }
}
