/*
 * Accept loop of the proxy. Run opens an HttpListener on the loopback address, port 8080, reports
 * success or failure once through Initialized, then hands each incoming request to GetContext. The
 * loop has no exit: after Stop every GetContext call throws and is caught, so only the owner
 * aborting the thread ends it.
 */
using System;
using System.Net;
using System.Threading;

namespace proxy2
{
    /// <summary>
    /// クライアントからの接続を受信するスレッド
    /// </summary>
    public class ReceiveThread
    {
        private HttpListener httpListener;

        public ReceiveThread()
        {
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            try
            {
                // httpListener is null if Run has not created it yet; that exception is swallowed
                // like any other.
                httpListener.Stop();
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        #region イベント

        public delegate void GetContextHandler(HttpListenerContext context);

        public event GetContextHandler GetContext;

        #endregion

        /// <summary>
        /// スレッド 
        /// </summary>
        public void Run()
        {
            // リスナーを設定する
            try
            {
                httpListener = new HttpListener();
                httpListener.Prefixes.Add(string.Format("http://{0}:{1}/", IPAddress.Loopback, 8080));
                httpListener.Start();

                // Initialized is raised on this receive thread, not on the UI thread.
                if( Initialized != null )
                    Initialized(true);

            }
            catch (Exception)
            {
                if(Initialized != null )
                    Initialized(false);
                return;
            }


            while (true)
            {
                try
                {
                    HttpListenerContext context = httpListener.GetContext();
                    // The handler runs on this thread and so must return quickly; exceptions from
                    // the listener or the handler are dropped and the loop goes on.
                    this.GetContext( context);
                }
                catch (Exception)
                {
                    // do nothing
                }

                // なんかCPUリソースを食ってしまうのでスリープ
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// 初期化イベントの定義
        /// </summary>
        /// <param name="result"></param>
        public delegate void InitializedHandler(bool result);

        /// <summary>
        /// 初期化イベント
        /// </summary>
        public event InitializedHandler Initialized;
    }
}
