/*
 * Drives CommonWizard's WizardNavigator with recording pages whose hooks append "Name.Hook" to a
 * shared log and return flags the test sets, then compares the log with the expected order. One
 * test installs a queueing SynchronizationContext to show that a CanExecuteChanged caused by a
 * page change on a worker thread is raised only when the test drains the queue, on the draining
 * thread.
 */
using System.Collections.Generic;
using System.Threading;
using CommonWizard.ViewModel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives CommonWizard's navigator through small pages that record every hook it calls.
    /// </summary>
    public class WizardNavigatorTests
    {
        /// <summary>
        /// The Allow fields decide what the Next, Previous and Closing hooks return, and
        /// SetCanNavigate lets a test, or another thread, change the page's navigation flags.
        /// </summary>
        private class RecordingPage : WizardPageViewModel
        {
            private readonly string _name;
            private readonly List<string> _log;

            public bool AllowNext = true;
            public bool AllowPrevious = true;
            public bool AllowClosing = true;

            public RecordingPage(string name, List<string> log)
            {
                _name = name;
                _log = log;
                PageName = name;
            }

            public void SetCanNavigate(bool next, bool previous)
            {
                CanNavigateNext = next;
                CanNavigatePrevious = previous;
            }

            public override void OnEnterPage() { _log.Add(_name + ".Enter"); }
            public override void OnExit() { _log.Add(_name + ".Exit"); }
            public override bool OnNavigateNext() { _log.Add(_name + ".Next"); return AllowNext; }
            public override bool OnNavigatePrevious() { _log.Add(_name + ".Previous"); return AllowPrevious; }
            public override bool OnClosing() { _log.Add(_name + ".Closing"); return AllowClosing; }
        }

        // Keeps what is posted to it until the test runs it, as a UI thread's queue would.
        private class QueueContext : SynchronizationContext
        {
            /// <summary>
            /// Post locks the queue because it can be called from any thread; the test drains it
            /// only after the worker has joined.
            /// </summary>
            public readonly Queue<(SendOrPostCallback, object)> Posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) { lock (Posted) Posted.Enqueue((d, state)); }
        }

        [Fact]
        public void APageChangedOnAnotherThreadReachesTheCommandsThroughTheNavigatorsContext()
        {
            // The current context is saved and restored in finally so later tests on this thread
            // do not inherit the queue. It is installed before the navigator is built.
            var previous = SynchronizationContext.Current;
            var context = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var a = new RecordingPage("A", new List<string>());
                var navigator = new WizardNavigator(new WizardPageViewModel[] { a });
                var threads = new List<Thread>();
                navigator.NextCommand.CanExecuteChanged += (s, e) => threads.Add(Thread.CurrentThread);

                var worker = new Thread(() => a.SetCanNavigate(false, true));
                worker.Start();
                worker.Join();
                // The change happened on the worker, yet no handler has run, so the notification
                // is still waiting in the queue.
                Assert.Empty(threads);

                while (context.Posted.Count > 0)
                {
                    var (callback, state) = context.Posted.Dequeue();
                    callback(state);
                }
                Assert.NotEmpty(threads);
                // Running the queued callbacks here raises CanExecuteChanged on the test thread,
                // and the command now reflects the disabled Next.
                Assert.All(threads, t => Assert.Same(Thread.CurrentThread, t));
                Assert.False(navigator.NextCommand.CanExecute(null));
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void NextPreviousAndCloseCallTheHooksInOrder()
        {
            var log = new List<string>();
            var a = new RecordingPage("A", log);
            var b = new RecordingPage("B", log);
            var navigator = new WizardNavigator(new WizardPageViewModel[] { a, b });

            Assert.Same(a, navigator.CurrentPage);
            Assert.True(a.PageActive);
            Assert.False(navigator.PreviousCommand.CanExecute(null));

            // Next on A logs A.Next, then A.Exit, then B.Enter, as the log at the end shows.
            navigator.NextCommand.Execute(null);
            Assert.Same(b, navigator.CurrentPage);
            Assert.False(a.PageActive);
            Assert.True(b.PageActive);

            // On the last page Next runs the page's hook and stays there.
            navigator.NextCommand.Execute(null);
            Assert.Same(b, navigator.CurrentPage);

            navigator.PreviousCommand.Execute(null);
            Assert.Same(a, navigator.CurrentPage);

            // Close calls the current page's OnClosing and then its OnExit.
            Assert.True(navigator.Close());
            Assert.Equal(new[] { "A.Enter", "A.Next", "A.Exit", "B.Enter", "B.Next",
                                 "B.Previous", "B.Exit", "A.Enter", "A.Closing", "A.Exit" }, log);
        }

        [Fact]
        public void APageKeepsTheUserWhenItSaysSo()
        {
            var log = new List<string>();
            var a = new RecordingPage("A", log);
            var b = new RecordingPage("B", log);
            var navigator = new WizardNavigator(new WizardPageViewModel[] { a, b });
            int changes = 0;
            navigator.NextCommand.CanExecuteChanged += (s, e) => changes++;

            // CanNavigateNext false disables Next, and the change reaches the command.
            a.SetCanNavigate(false, true);
            Assert.True(changes > 0);
            Assert.False(navigator.NextCommand.CanExecute(null));
            // Executing a disabled Next calls no hook; the first A.Next in the log comes from the
            // refused attempt that follows.
            navigator.NextCommand.Execute(null);

            // OnNavigateNext false keeps the page and skips OnExit.
            a.SetCanNavigate(true, true);
            a.AllowNext = false;
            navigator.NextCommand.Execute(null);
            Assert.Same(a, navigator.CurrentPage);

            a.AllowNext = true;
            navigator.NextCommand.Execute(null);
            b.SetCanNavigate(true, false);
            Assert.False(navigator.PreviousCommand.CanExecute(null));
            b.SetCanNavigate(true, true);
            b.AllowPrevious = false;
            // B refuses Previous, so B stays current and no B.Exit is logged.
            navigator.PreviousCommand.Execute(null);
            Assert.Same(b, navigator.CurrentPage);

            // A page that refuses closing is not left.
            b.AllowClosing = false;
            // Close returns false after B.Closing, and B.Exit is never called.
            Assert.False(navigator.Close());
            Assert.Equal(new[] { "A.Enter", "A.Next", "A.Next", "A.Exit", "B.Enter",
                                 "B.Previous", "B.Closing" }, log);
        }
    }
}
