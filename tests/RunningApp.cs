/*
 * Test harness for the running program. RunningApp writes the input files into a temporary folder,
 * makes it the current directory, and runs AppMain on its own STA thread. It exposes that thread's
 * state and a way to run code on it. Send drives requests through the proxy on 8080 by way of
 * ThroughProxy, and Upstream stands in for the remote server on 18080. Test parallelism is
 * disabled because every run uses the same port and the process-wide current directory.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace proxy2.Tests
{
    /// <summary>
    /// Runs AppMain under Application.Run on an STA thread in a temporary working folder.
    /// </summary>
    public sealed class RunningApp : IDisposable
    {
        public const string Title = "安心・安全もふもふさんぱとろーる★";

        private readonly Thread ui;
        private readonly ManualResetEventSlim built = new ManualResetEventSlim();
        private AppMain main;
        public Exception Error;

        /// <summary>
        /// A null argument leaves that file out, which the tests use to make start-up fail. The
        /// program finds the files only through the current directory, so that must be set before
        /// the thread starts.
        /// </summary>
        public RunningApp(string checklist, string dummy)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            if (checklist != null)
                File.WriteAllText(Path.Combine(dir, "checklist.txt"), checklist, Encoding.GetEncoding("Shift_JIS"));
            if (dummy != null)
                File.WriteAllText(Path.Combine(dir, "dummy.html"), dummy);
            Directory.SetCurrentDirectory(dir);

            ui = new Thread(() =>
            {
                try
                {
                    // built is set only after AppMain's constructor succeeds, so Main and Dispose
                    // never touch a half-built object. Any exception, from construction or from
                    // the message loop, is kept in Error and ends the thread.
                    main = new AppMain();
                    built.Set();
                    Application.Run(main);
                }
                catch (Exception e)
                {
                    Error = e;
                }
            });
            // As a background thread, the UI thread cannot keep the test process alive if a run
            // never ends.
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Waits up to ten seconds for AppMain to exist, then polls the port 50 times at 100 ms. It
        /// returns main even if the port never opens, as when start-up fails.
        /// </summary>
        public AppMain Main
        {
            get
            {
                Assert.True(built.Wait(10000));
                for (int i = 0; i < 50 && !PortOpen(); i++)
                    Thread.Sleep(100);
                return main;
            }
        }

        public T Controller<T>(string key) where T : AbstractController
        {
            // Looks up a controller by key in AppMain's private "appController" field and casts it
            // to the expected type.
            return (T)Field<AppController>(Main, "appController")[key];
        }

        /// <summary>
        /// Marshals f onto the UI thread through the main form, waits up to 15 seconds, and returns
        /// f's result.
        /// </summary>
        public T OnUi<T>(Func<T> f)
        {
            Form form = Main.MainForm;
            IAsyncResult result = form.BeginInvoke(f);
            Assert.True(result.AsyncWaitHandle.WaitOne(15000), "the UI thread does not answer");
            return (T)form.EndInvoke(result);
        }

        public void OnUi(Action a)
        {
            OnUi(() => { a(); return 0; });
        }

        /// <summary>
        /// True only if the UI thread ended within ten seconds.
        /// </summary>
        public bool Ended()
        {
            return ui.Join(10000);
        }

        public void Dispose()
        {
            // Closing goes through the main controller on the UI thread; if construction failed or
            // the run already ended, there is nothing to close and only the join runs.
            if (built.IsSet && ui.IsAlive)
                main.MainForm.BeginInvoke(new MethodInvoker(Controller<MainFormController>("main").Close));
            ui.Join(10000);
        }

        public static T Field<T>(object o, string name)
        {
            // Reads a private instance field declared on the object's runtime type.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static bool PortOpen()
        {
            try
            {
                // A refused connection raises SocketException, which means nothing listens on
                // 8080.
                using (new TcpClient("127.0.0.1", 8080))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the message box with the program's caption, as its OK button does.
        /// </summary>
        public static void AnswerMessageBox()
        {
            // Tries up to 100 times at 100 ms; an InvalidOperationException from walking the open
            // forms just leads to another try.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f.Text == Title && f.Visible)
                        {
                            f.Invoke(new MethodInvoker(f.Close));
                            return;
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                }
                Thread.Sleep(100);
            }
            Assert.Fail("no message box");
        }

        /// <summary>
        /// Sends a request through the proxy and gives its status line and body.
        /// </summary>
        public static (HttpWebResponse response, string body) Send(string url, string body = null)
        {
            // The cookie, referrer and user agent set here are what the upstream tests look for.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = new ThroughProxy();
            request.Timeout = 30000;
            request.UserAgent = "test-agent";
            request.Referer = "http://127.0.0.1/from";
            request.CookieContainer = new CookieContainer();
            request.CookieContainer.Add(new Uri(url), new Cookie("c", "1"));
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return (response, reader.ReadToEnd());
        }
    }

    /// <summary>
    /// Sends every request through 127.0.0.1:8080; Mono's WebProxy would bypass it for 127.0.0.1.
    /// </summary>
    public sealed class ThroughProxy : IWebProxy
    {
        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination)
        {
            return new Uri("http://127.0.0.1:8080/");
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }
    }

    /// <summary>
    /// An upstream server on 127.0.0.1:18080 that records the last request and answers "up".
    /// </summary>
    public sealed class Upstream : IDisposable
    {
        public const string Url = "http://127.0.0.1:18080/";
        public const string Cookie = "s=1; Expires=Wed, 21 Oct 2026 07:28:00 GMT";

        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Last and LastBody are overwritten by each request and written from the listener thread.
        /// </summary>
        public HttpListenerRequest Last;
        public string LastBody;
        /// <summary>
        /// When set, later responses use chunked transfer encoding.
        /// </summary>
        public bool Chunked;

        public Upstream()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    // The loop ends when Dispose closes the listener, which makes GetContext
                    // throw; the catch swallows that.
                    while (true)
                    {
                        HttpListenerContext c = listener.GetContext();
                        LastBody = new StreamReader(c.Request.InputStream).ReadToEnd();
                        Last = c.Request;
                        // /missing answers 404 and every other path answers 202, both with the
                        // body "up".
                        c.Response.StatusCode = c.Request.Url.AbsolutePath == "/missing" ? 404 : 202;
                        c.Response.StatusDescription = "Taken";
                        c.Response.ContentType = "text/plain";
                        c.Response.AppendHeader("Set-Cookie", Cookie);
                        if (c.Request.Url.AbsolutePath == "/moved")
                            c.Response.Redirect(Url + "target");
                        c.Response.AddHeader("Server", "upstream");
                        c.Response.SendChunked = Chunked;
                        byte[] data = Encoding.UTF8.GetBytes("up");
                        c.Response.OutputStream.Write(data, 0, data.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
