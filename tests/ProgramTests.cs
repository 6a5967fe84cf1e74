/*
 * Drives the program's entry point and its exception handlers through real Windows Forms message
 * loops. Each test starts a timer before opening a loop, so its tick callback runs inside
 * Program's Application.Run or inside the modal loop a NewMessageBox opens in its constructor;
 * from there it reads and closes windows, and the assertions run once the loop returns. Every test
 * checks the ErrLog/ErrLog.txt log through AssertLastEntry.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Tracker_UC;
using Xunit;

// Two message loops on two threads at once crash Mono's Windows Forms.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenvaNor.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Relative, so it resolves against the working directory that the program also writes to.
        /// </summary>
        static readonly string LogPath = Path.Combine("ErrLog", "ErrLog.txt");

        static void RunMain()
        {
            // Passing null for the arguments works only because the entry point takes no
            // parameters.
            typeof(Program).Assembly.EntryPoint.Invoke(null, null);
        }

        // Runs action with a timer started first, so tick runs inside the message loops it opens.
        static void WithTimer(Action tick, Action action)
        {
            // This is the Windows Forms timer, so ticks arrive only through a running message loop
            // on this thread. Disposing it stops it once action returns.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => tick();
                timer.Start();
                action();
            }
        }

        // Closes the open message box, if any, and gives its body.
        static string CloseBox()
        {
            NewMessageBox box = Application.OpenForms.OfType<NewMessageBox>().FirstOrDefault();
            if (box == null)
                return null;
            // Single throws unless the box holds exactly one text box, which its body is.
            string body = box.Controls.OfType<TextBox>().Single().Text;
            box.Close();
            return body;
        }

        static void AssertLastEntry(string text)
        {
            string nl = Environment.NewLine;
            string log = File.ReadAllText(LogPath);
            string entry = "---------------------------Exception Start------------------------------" + nl + text + nl
                + "---------------------------Exception End-------------------------------" + nl;
            Assert.EndsWith(entry, log);
            // Drops the entry and keeps the text after the last '\n'; Trim also strips a trailing
            // '\r'. That text must parse as a time.
            string stamp = log.Substring(0, log.Length - entry.Length).Split('\n').Last().Trim();
            Assert.InRange(DateTime.Parse(stamp), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void MainOpensCaptionedWindowAndReturnsWhenItCloses()
        {
            string caption = null;
            // Closing the main window ends Application.Run, so RunMain returns and the test can
            // finish.
            WithTimer(() =>
            {
                caption = Program.mainform.Text;
                Program.mainform.Close();
            }, RunMain);
            Assert.Equal(Program.mt_name, caption);
        }

        [Fact]
        public void UiThreadExceptionIsShownAndLoggedAndWindowStaysOpen()
        {
            Exception thrown = null;
            string body = null;
            bool stillOpen = false;
            int ticks = 0;
            MouseEventHandler throwOnce = null;
            throwOnce = (s, e) =>
            {
                // Unsubscribing before throwing makes later mouse moves harmless, so exactly one
                // exception is raised.
                Program.mainform.MouseMove -= throwOnce;
                thrown = new InvalidOperationException("ui fault");
                throw thrown;
            };
            WithTimer(() =>
            {
                MainForm form = Program.mainform;
                // Ticks run in phases: subscribe and move the cursor; then, inside the message
                // box's modal loop, close it and keep its text; then check the main window
                // survived and close it.
                string shown = CloseBox();
                if (shown != null)
                    body = shown;
                else if (thrown != null)
                {
                    stillOpen = form.Visible;
                    form.Close();
                }
                else
                {
                    if (ticks++ == 0)
                        form.MouseMove += throwOnce;
                    // x alternates between 30 and 10 as ticks grows, so every tick really moves
                    // the cursor and raises MouseMove.
                    Cursor.Position = form.PointToScreen(new Point(10 + ticks % 2 * 20, 10));
                }
            }, RunMain);
            // The box shows only the message, while the log entry also carries the stack trace.
            Assert.Equal(thrown.Message, body);
            Assert.True(stillOpen);
            AssertLastEntry(thrown.Message + thrown.StackTrace);
        }

        [Fact]
        public void OtherThreadExceptionIsShownAndLoggedInNewFolder()
        {
            if (Directory.Exists("ErrLog"))
                Directory.Delete("ErrLog", true);
            Exception thrown;
            // Throwing and catching fills in StackTrace, which the log entry must contain.
            try { throw new InvalidOperationException("worker fault"); }
            catch (Exception ex) { thrown = ex; }
            MethodInfo handler = typeof(Program).GetMethod("CurrentDomain_UnhandledException", BindingFlags.NonPublic | BindingFlags.Static);
            string caption = null, body = null;
            WithTimer(() =>
            {
                caption = caption ?? Application.OpenForms.OfType<NewMessageBox>().FirstOrDefault()?.Text;
                body = CloseBox() ?? body;
            }, () => handler.Invoke(null, new object[] { AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(thrown, true) }));
            Assert.Equal("MessageBox", caption);
            Assert.Equal(thrown.Message, body);
            AssertLastEntry(thrown.Message + thrown.StackTrace);
        }

        [Fact]
        public void ExceptionLeavingRunIsShownWithStackAndLoggedAfterEarlierEntry()
        {
            Directory.CreateDirectory("ErrLog");
            // The earlier line must survive, showing the log is appended to rather than
            // overwritten.
            File.WriteAllText(LogPath, "earlier entry" + Environment.NewLine);
            Exception thrown = null;
            string body = null;
            using (Timer faulty = new Timer { Interval = 100 })
            {
                faulty.Tick += (s, e) =>
                {
                    // Stopping first keeps the fault to one tick.
                    faulty.Stop();
                    thrown = new InvalidOperationException("run fault");
                    throw thrown;
                };
                faulty.Start();
                WithTimer(() => body = CloseBox() ?? body, RunMain);
            }
            // Run has already left, so the quit that closing its window posts is drained here.
            Program.mainform.Dispose();
            Application.DoEvents();
            Assert.Equal(thrown.Message + thrown.StackTrace, body);
            Assert.StartsWith("earlier entry" + Environment.NewLine, File.ReadAllText(LogPath));
            AssertLastEntry(body);
        }
    }
}
