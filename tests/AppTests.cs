/*
 * Exercises the whole program end to end. Each test starts a RunningApp in a fresh folder holding
 * a checklist and, usually, a dummy page. It then sends HTTP requests through the proxy on port
 * 8080 to an Upstream server on 18080 and drives the confirmation bubble, mascot and tray menus by
 * clicking their controls on the UI thread. Private state such as the model, controllers, forms
 * and menus is read by reflection through RunningApp.Field.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace proxy2.Tests
{
    /// <summary>
    /// What the running program does, through 127.0.0.1:8080.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Three entries: the first is split from its name by a space, the second by a tab, and the
        /// third has no name. All three point at the Upstream host, so request paths such as
        /// "bbs/write" and "other" fall under them.
        /// </summary>
        const string Checklist = "127.0.0.1:18080/bbs テスト掲示板\n127.0.0.1:18080/other\t別の板\n127.0.0.1:18080/noname\n";
        /// <summary>
        /// Each $target is expected to be replaced by the matched entry's name, so a block on the
        /// first entry yields "&lt;p&gt;テスト掲示板/テスト掲示板&lt;/p&gt;", as AssertBlocked checks.
        /// </summary>
        const string Dummy = "<p>$target/$target</p>";

        /// <summary>
        /// Reaches the confirmation form through the private "form" field of the controller stored
        /// under "confirm".
        /// </summary>
        static ConfirmForm Bubble(RunningApp app)
        {
            return RunningApp.Field<ConfirmForm>(app.Controller<ConfirmFormController>("confirm"), "form");
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, until the bubble is visible and
        /// shows the question built from name. The check runs on the UI thread because control
        /// properties are read there.
        /// </summary>
        static ConfirmForm WaitBubble(RunningApp app, string name)
        {
            ConfirmForm bubble = Bubble(app);
            string message = string.Format("「{0}」に本当に書き込んで大丈夫？", name);
            for (int i = 0; i < 100; i++)
            {
                if (app.OnUi(() => bubble.Visible && bubble.Controls["tbxMessage"].Text == message))
                    return bubble;
                Thread.Sleep(100);
            }
            // Failing here rather than returning lets the caller's assertion name the missing
            // entry.
            throw new Exception("no bubble for " + name);
        }

        /// <summary>
        /// OnUi blocks until PerformClick has run on the UI thread, so the click's effects have
        /// happened once this returns.
        /// </summary>
        static void Click(RunningApp app, ConfirmForm bubble, string button)
        {
            app.OnUi(((Button)bubble.Controls[button]).PerformClick);
        }

        /// <summary>
        /// A blocked request still answers 200. It carries the program's own reason phrase and, as
        /// the body, the dummy page with every $target replaced by name.
        /// </summary>
        static void AssertBlocked((HttpWebResponse response, string body) r, string name)
        {
            Assert.Equal(200, (int)r.response.StatusCode);
            Assert.Equal("Blocking By mofumofu.", r.response.StatusDescription);
            Assert.Equal(string.Format("<p>{0}/{0}</p>", name), r.body);
        }

        /// <summary>
        /// After start-up the model holds three images, a "mofu" icon, three checklist entries and
        /// the dummy text as written; the tray icon and fully opaque mascot are shown, and port
        /// 8080 accepts connections.
        /// </summary>
        [Fact]
        public void StartLoadsFilesAndShowsTrayIconAndMascotAndListens()
        {
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                AppModel model = RunningApp.Field<AppModel>(app.Main, "appModel");
                Assert.Equal(3, model.ImageTable.Count);
                Assert.NotNull(model.IconTable["mofu"]);
                Assert.Equal(3, model.CheckUrlList.Count);
                Assert.Equal(Dummy, model.DummyPage);

                NotifyIcon icon = RunningApp.Field<NotifyIcon>(app.Controller<TaskTrayController>("task"), "notifyIcon");
                Assert.True(icon.Visible);
                Assert.Equal(RunningApp.Title, icon.Text);
                MainForm form = app.Controller<MainFormController>("main").Form;
                Assert.True(app.OnUi(() => form.Visible && form.Opacity == 1.0));
                Assert.True(RunningApp.PortOpen());
            }
        }

        /// <summary>
        /// Without dummy.html a message box appears; closing it ends the UI thread, and the
        /// exception that escaped Application.Run carries the expected text.
        /// </summary>
        [Fact]
        public void StartWithoutDummyPageShowsMessageAndEnds()
        {
            using (RunningApp app = new RunningApp(Checklist, null))
            {
                RunningApp.AnswerMessageBox();
                Assert.True(app.Ended());
                Assert.Equal("起動に必要なファイルが不足しています", app.Error.Message);
            }
        }

        /// <summary>
        /// "post" matches no checklist entry, so the request goes straight to upstream. The status,
        /// reason phrase, Server, content type and Set-Cookie come back unchanged, and upstream
        /// sees the method, body, content type, cookie, referrer and user agent that Send set.
        /// </summary>
        [Fact]
        public void UnwatchedRequestIsForwarded()
        {
            using (Upstream up = new Upstream())
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                Assert.NotNull(app.Main);
                var r = RunningApp.Send(Upstream.Url + "post", "a=1");

                Assert.Equal(202, (int)r.response.StatusCode);
                Assert.Equal("Taken", r.response.StatusDescription);
                Assert.Equal("upstream", r.response.Server);
                Assert.Equal("up", r.body);
                Assert.Equal("text/plain", r.response.ContentType);
                Assert.Equal(Upstream.Cookie, r.response.Headers["Set-Cookie"]);
                Assert.Equal("POST", up.Last.HttpMethod);
                Assert.Equal("a=1", up.LastBody);
                Assert.Equal("application/x-www-form-urlencoded", up.Last.ContentType);
                Assert.Equal("1", up.Last.Cookies["c"].Value);
                Assert.Equal("http://127.0.0.1/from", up.Last.UrlReferrer.OriginalString);
                Assert.Equal("test-agent", up.Last.UserAgent);
                // The browser gets the redirect and follows it itself.
                Assert.Equal(Upstream.Url + "target", RunningApp.Send(Upstream.Url + "moved").response.ResponseUri.AbsoluteUri);
            }
        }

        /// <summary>
        /// With no upstream listening the proxy answers 503 "Response Error". Starting upstream
        /// afterwards in the same run shows forwarding still works, including a 404 with its body
        /// and a chunked response.
        /// </summary>
        [Fact]
        public void FailingUpstreamAnswers503AndProxyKeepsForwarding()
        {
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                Assert.NotNull(app.Main);
                var down = RunningApp.Send(Upstream.Url + "post", "a=1");
                Assert.Equal(503, (int)down.response.StatusCode);
                Assert.Equal("Response Error", down.response.StatusDescription);

                using (Upstream up = new Upstream())
                {
                    var missing = RunningApp.Send(Upstream.Url + "missing");
                    Assert.Equal(404, (int)missing.response.StatusCode);
                    Assert.Equal("up", missing.body);
                    up.Chunked = true;
                    var r = RunningApp.Send(Upstream.Url + "x");
                    Assert.Equal(202, (int)r.response.StatusCode);
                    Assert.Equal("up", r.body);
                }
            }
        }

        /// <summary>
        /// "bbs/write" matches the first entry, so the request is held until the bubble is
        /// answered. OK forwards the body; Cancel returns the dummy page.
        /// </summary>
        [Fact]
        public void WatchedRequestWaitsForTheAnswer()
        {
            using (Upstream up = new Upstream())
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                Assert.NotNull(app.Main);
                var yes = Task.Run(() => RunningApp.Send(Upstream.Url + "bbs/write", "m=1"));
                Click(app, WaitBubble(app, "テスト掲示板"), "btnOk");
                Assert.Equal("up", yes.Result.body);
                Assert.Equal("m=1", up.LastBody);

                // Clearing Last beforehand makes the final assertion prove the cancelled request
                // never reached upstream.
                up.Last = null;
                var no = Task.Run(() => RunningApp.Send(Upstream.Url + "bbs/write", "m=2"));
                Click(app, WaitBubble(app, "テスト掲示板"), "btnCancel");
                AssertBlocked(no.Result, "テスト掲示板");
                Assert.Null(up.Last);
            }
        }

        /// <summary>
        /// For the entry without a name, the bubble shows the entry's URL in its place. Nobody
        /// answers, so the request is blocked after at least ten seconds, well inside Send's 30
        /// second timeout.
        /// </summary>
        [Fact]
        public void UnansweredRequestForUnnamedEntryIsBlockedAfterTenSeconds()
        {
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                Assert.NotNull(app.Main);
                Stopwatch watch = Stopwatch.StartNew();
                var r = Task.Run(() => RunningApp.Send(Upstream.Url + "noname"));
                WaitBubble(app, "127.0.0.1:18080/noname");
                AssertBlocked(r.Result, "127.0.0.1:18080/noname");
                Assert.True(watch.Elapsed.TotalSeconds >= 10);
            }
        }

        /// <summary>
        /// A second watched request arriving while the first waits blocks the first at once, before
        /// any click, and the bubble then asks about the second entry.
        /// </summary>
        [Fact]
        public void SecondWatchedRequestBlocksTheFirstAndAsksAgain()
        {
            using (Upstream up = new Upstream())
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                Assert.NotNull(app.Main);
                var first = Task.Run(() => RunningApp.Send(Upstream.Url + "bbs"));
                WaitBubble(app, "テスト掲示板");
                var second = Task.Run(() => RunningApp.Send(Upstream.Url + "other"));
                AssertBlocked(first.Result, "テスト掲示板");
                Click(app, WaitBubble(app, "別の板"), "btnOk");
                Assert.Equal("up", second.Result.body);
            }
        }

        [Fact]
        public void WatchedRequestsArrivingTogetherAreAskedOneAtATime()
        {
            using (Upstream up = new Upstream())
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                // Both requests reach the bubble while the UI thread is busy.
                app.Controller<MainFormController>("main").Form.BeginInvoke(new MethodInvoker(() => Thread.Sleep(1000)));
                // Both requests match the first entry and are sent while the UI thread sleeps for
                // one second.
                var requests = new[] { Task.Run(() => RunningApp.Send(Upstream.Url + "bbs/1")), Task.Run(() => RunningApp.Send(Upstream.Url + "bbs/2")) };
                // Half a second lets both requests reach the proxy inside that busy second.
                Thread.Sleep(500);
                Click(app, WaitBubble(app, "テスト掲示板"), "btnOk");
                // Either request may be asked first, so the answered one is found with WaitAny;
                // the other must then be asked separately and is cancelled.
                int first = Task.WaitAny(requests);
                Assert.Equal("up", requests[first].Result.body);
                Click(app, WaitBubble(app, "テスト掲示板"), "btnCancel");
                AssertBlocked(requests[1 - first].Result, "テスト掲示板");
            }
        }

        /// <summary>
        /// Pressing at (10,10) and moving to (30,25) must shift both mascot and bubble by 20 to the
        /// right and 15 down. OnMouseDown and OnMouseMove are protected, so they are called by
        /// reflection.
        /// </summary>
        [Fact]
        public void MascotDragsWithBubbleHidesAndCloses()
        {
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                MainFormController mfc = app.Controller<MainFormController>("main");
                MainForm form = mfc.Form;
                ConfirmForm bubble = Bubble(app);
                int left = form.Left, top = form.Top, bubbleLeft = bubble.Left, bubbleTop = bubble.Top;
                MethodInfo down = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
                app.OnUi(() => down.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0) }));
                app.OnUi(() => move.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0) }));
                Assert.Equal(new[] { left + 20, top + 15, bubbleLeft + 20, bubbleTop + 15 },
                    app.OnUi(() => new[] { form.Left, form.Top, bubble.Left, bubble.Top }));

                ContextMenuStrip menu = RunningApp.Field<ContextMenuStrip>(mfc, "contextMenu");
                // The mascot's first menu item hides it; the second ends the program, removes the
                // tray icon and closes the port.
                app.OnUi(menu.Items[0].PerformClick);
                Assert.False(app.OnUi(() => form.Visible));
                NotifyIcon icon = RunningApp.Field<NotifyIcon>(app.Controller<TaskTrayController>("task"), "notifyIcon");
                app.OnUi(menu.Items[1].PerformClick);
                Assert.True(app.Ended());
                Assert.False(icon.Visible);
                Assert.False(RunningApp.PortOpen());
            }
        }

        /// <summary>
        /// In the tray menu, item 1 hides the mascot, item 0 shows it again fully opaque, and item
        /// 2 ends the program.
        /// </summary>
        [Fact]
        public void TrayMenuShowsHidesAndCloses()
        {
            using (RunningApp app = new RunningApp(Checklist, Dummy))
            {
                TaskTrayController tray = app.Controller<TaskTrayController>("task");
                ContextMenuStrip menu = RunningApp.Field<ContextMenuStrip>(tray, "contextMenu");
                MainForm form = app.Controller<MainFormController>("main").Form;
                app.OnUi(menu.Items[1].PerformClick);
                Assert.False(app.OnUi(() => form.Visible));
                app.OnUi(menu.Items[0].PerformClick);
                Assert.True(app.OnUi(() => form.Visible && form.Opacity == 1.0));
                app.OnUi(menu.Items[2].PerformClick);
                Assert.True(app.Ended());
                Assert.False(RunningApp.Field<NotifyIcon>(tray, "notifyIcon").Visible);
                Assert.False(RunningApp.PortOpen());
            }
        }

        [Fact]
        public void TakenPortShowsMessageAndEnds()
        {
            // Holding port 8080 before start-up makes the program show a message box and end.
            // Error stays null because no exception escapes Application.Run.
            TcpListener taken = new TcpListener(IPAddress.Loopback, 8080);
            taken.Start();
            try
            {
                using (RunningApp app = new RunningApp(Checklist, Dummy))
                {
                    RunningApp.AnswerMessageBox();
                    Assert.True(app.Ended());
                    Assert.Null(app.Error);
                }
            }
            finally
            {
                // Stopping the listener in finally frees the port for later tests even when an
                // assertion fails.
                taken.Stop();
            }
        }
    }
}
