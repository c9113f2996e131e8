/*
 * Handles one client request of the local HTTP proxy on its own thread. Run first tests the raw
 * URL against the check list; on a match it raises RequestChecked and stops if the handler returns
 * false, the handler having already answered the client. Otherwise it builds a new request for the
 * target server, copying method, version, keep-alive, user agent, cookies, referrer and any body.
 * It then relays the server's status, headers and body back through the listener's response.
 */
using System;
using System.Text;
using System.Net;
using System.IO;

namespace proxy2
{
    /// <summary>
    /// 別スレッドで処理を行うクラス
    /// </summary>
    public class ProcessThread
    {
        /// <summary>
        /// コンテキスト
        /// </summary>
        private HttpListenerContext context;

        /// <summary>
        /// チェックするURLリスト
        /// </summary>
        private CheckUrlList checkUrlList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="context"></param>
        /// <param name="checkUrlList"></param>
        public ProcessThread(HttpListenerContext context, CheckUrlList checkUrlList)
        {
            this.context = context;
            this.checkUrlList = checkUrlList;
        }

        #region イベント

        /// <summary>
        /// 処理の中でのチェックで未然と判断されたときに呼ばれるイベントのコールバック
        /// </summary>
        /// <param name="checkUrl"></param>
        public delegate bool RequestCheckedHandler(HttpListenerContext context, CheckUrl checkUrl);

        /// <summary>
        /// イベント
        /// </summary>
        public event RequestCheckedHandler RequestChecked;
        #endregion

        /// <summary>
        /// プロクシと同じような処理をを行う
        /// </summary>
        public void Run()
        {
            int index = this.checkUrlList.Check(context.Request.RawUrl);
            if (index >= 0)
            {
                // An event with no subscriber throws when invoked; ReceiveThreadController always
                // subscribes. False means the handler has already written and closed the response.
                if (!RequestChecked(context, this.checkUrlList[index]))
                {
                    return;
                }
            }

            HttpWebRequest serverRequest = null;
            try
            {
                // Create throws for an unparsable URL and returns a non-HTTP request for other
                // schemes, which the as cast turns into null.
                serverRequest = WebRequest.Create(context.Request.RawUrl) as HttpWebRequest;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
            // A request that names no http URL, such as one sent straight to the listener, cannot
            // be forwarded.
            if (serverRequest == null)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }
            // A null Proxy makes the outgoing request connect directly rather than use the
            // system's default proxy.
            serverRequest.Proxy = null;
            // Redirects go back to the browser, which follows them itself.
            serverRequest.AllowAutoRedirect = false;

            serverRequest.Method = context.Request.HttpMethod;
            serverRequest.ProtocolVersion = context.Request.ProtocolVersion;
            serverRequest.KeepAlive = context.Request.KeepAlive;
            serverRequest.UserAgent = context.Request.UserAgent;
            // A new container per request holds only the cookies the browser sent, added under the
            // target URI.
            serverRequest.CookieContainer = new CookieContainer();
            serverRequest.CookieContainer.Add(serverRequest.RequestUri, context.Request.Cookies);

            if (context.Request.UrlReferrer != null)
            {
                serverRequest.Referer = context.Request.UrlReferrer.OriginalString;
            }

            // One 8 KB buffer serves both the upload and the download copy loops.
            byte[] buffer = new byte[8192];

            HttpWebResponse serverResponse = null;
            try
            {
                if (context.Request.HasEntityBody)
                {
                    serverRequest.ContentType = context.Request.ContentType;
                    // ContentLength64 is -1 when the client sent no length, e.g. a chunked body;
                    // ContentLength is then left unset.
                    if (context.Request.ContentLength64 >= 0)
                    {
                        serverRequest.ContentLength = context.Request.ContentLength64;
                    }

                    Stream clientStream = context.Request.InputStream;
                    Stream serverStream = serverRequest.GetRequestStream();

                    // Copies until Read returns 0 at the end of the client body; a 20000-byte body
                    // takes writes of 8192, 8192 and 3616 bytes.
                    while (true)
                    {
                        int read = clientStream.Read(buffer, 0, buffer.Length);
                        if (read == 0)
                            break;
                        serverStream.Write(buffer, 0, read);
                    }

                    serverStream.Flush();
                    clientStream.Close();
                    serverStream.Close();
                }

                serverResponse = serverRequest.GetResponse() as HttpWebResponse;
            }
            catch (WebException we)
            {
                // A 4xx or 5xx status comes with the server's response, which is passed on as it is.
                serverResponse = we.Response as HttpWebResponse;
                Console.WriteLine(we.StackTrace);
            }
            catch (Exception e)
            {
                // Any other failure, such as an error while uploading the body, also leaves
                // serverResponse null.
                Console.WriteLine(e.StackTrace);
            }
            // Without a response from the server, the client gets 503 with an empty body.
            if (serverResponse == null)
            {
                context.Response.ProtocolVersion = HttpVersion.Version11;
                context.Response.StatusCode = 503;
                context.Response.StatusDescription = "Response Error";
                context.Response.ContentLength64 =0;

                context.Response.Close();
                return;
            }

            // Status, description and protocol version are copied as the server gave them.
            context.Response.ProtocolVersion = serverResponse.ProtocolVersion;
            context.Response.StatusCode = (int)serverResponse.StatusCode;
            context.Response.StatusDescription = serverResponse.StatusDescription;
            // The server's headers are passed on, except those about this connection, which the
            // listener writes itself.
            for (int i = 0; i < serverResponse.Headers.Count; i++)
            {
                string name = serverResponse.Headers.GetKey(i);
                // IsRestricted with true tests response headers such as Content-Length and
                // Transfer-Encoding, which are set below through the response's own properties
                // instead.
                if (WebHeaderCollection.IsRestricted(name, true) || name.Equals("Connection", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (string value in serverResponse.Headers.GetValues(i))
                    context.Response.AppendHeader(name, value);
            }
            context.Response.AddHeader("Server", serverResponse.Server);

            // The server's ContentLength is -1 when it sent none; the listener's length is then
            // left unset.
            if (serverResponse.ContentLength >= 0)
            {
                context.Response.ContentLength64 = serverResponse.ContentLength;
            }
            // GetResponseHeader gives an empty string for an absent header; only the exact value
            // "chunked", in any case, turns chunking on, so "gzip, chunked" does not.
            if (serverResponse.GetResponseHeader("Transfer-Encoding").ToLower().Equals("chunked"))
            {
                context.Response.SendChunked = true;
            }

            // Keep-alive toward the client follows the client's request, not the server's reply.
            context.Response.KeepAlive = context.Request.KeepAlive;

            Stream serverResponseStream = serverResponse.GetResponseStream();
            Stream clientResponseStream = context.Response.OutputStream;

            try
            {
                // Ends at the end of the server body; a write error, e.g. the browser closing the
                // connection, ends it early and is only logged.
                while (true)
                {
                    int read = serverResponseStream.Read(buffer, 0, buffer.Length);
                    if (read == 0)
                        break;

                    clientResponseStream.Write(buffer, 0, read);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }

            try
            {
                // Both responses are closed even after a failed copy; closing the listener
                // response completes the reply to the client.
                serverResponse.Close();
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
            }
        }
    }
}
