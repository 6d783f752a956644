/*
 * Runs test steps on one long-lived STA thread with its own message loop, and meanwhile answers
 * message boxes by polling. Run queues the steps through BeginInvoke on a hidden control owned by
 * that thread, waits for them and rethrows any failure on the test thread. While Run waits, a
 * timer scans the open forms every 300 ms, records each message box's text in Messages and closes
 * the box with the chosen answer. Tests run one at a time because they share this thread and the
 * Messages list. Reflection helpers reach private fields, methods and event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RDMExport.Tests
{
    /// <summary>
    /// Runs a test's steps on a thread of their own, as the program's UI thread, and answers each
    /// message box that opens meanwhile, on any thread, recording its text.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Timer callbacks and the test thread both write this list, so every access locks it.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Reads the private text field of the framework's internal message box form; it is null if
        /// that type or field does not exist.
        /// </summary>
        private static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            ?.GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);

        private static Control thread;

        /// <summary>
        /// The one UI thread of the tests, as the program has one: it runs a message loop, again
        /// after the program's own Application.Exit.
        /// </summary>
        private static Control UiThread()
        {
            if (thread == null)
            {
                var ready = new ManualResetEventSlim();
                var ui = new Thread(() =>
                {
                    // Lets an await inside the steps resume on this thread.
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    thread = new Control();
                    // BeginInvoke needs a created handle, and the handle ties the control to this
                    // thread.
                    thread.CreateControl();
                    ready.Set();
                    while (true)
                        Application.Run();
                }) { IsBackground = true };
                // Windows Forms expects a single-threaded apartment.
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                // Blocks until the field is set, so the method never returns null.
                ready.Wait();
            }
            return thread;
        }

        public static void Run(Action steps, DialogResult answer = DialogResult.OK, int seconds = 120)
        {
            lock (Messages) Messages.Clear();
            Exception failure = null;
            var done = new ManualResetEventSlim();
            using (AnswerMessageBoxes(answer))
            {
                UiThread().BeginInvoke((Action)(() =>
                {
                    try { steps(); }
                    catch (Exception ex) { failure = ex; }
                    finally { done.Set(); }
                }));
                // On timeout the assertion fails, but the steps keep running on the UI thread.
                Assert.True(done.Wait(TimeSpan.FromSeconds(seconds)), "the steps did not finish in time");
            }
            // The exception was caught on the UI thread, so it is wrapped and rethrown here for
            // the test to see.
            if (failure != null)
                throw new Exception("The steps failed: " + failure.Message, failure);
        }

        /// <summary>Answers every message box that opens until the returned timer is disposed.</summary>
        public static IDisposable AnswerMessageBoxes(DialogResult answer)
        {
            var answered = new HashSet<Form>();
            // The first check comes after 300 ms, and later checks follow every 300 ms on pool
            // threads.
            return new System.Threading.Timer(_ => Answer(answered, answer), null, 300, 300);
        }

        private static void Answer(HashSet<Form> answered, DialogResult answer)
        {
            Form[] forms;
            // Another thread can change the collection while it is copied; that tick is skipped
            // and the next one retries.
            try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return; }
            foreach (Form box in forms.Where(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated))
            {
                // Closing is asynchronous, so a later tick can still see this box; the set keeps
                // it from being recorded twice.
                if (!answered.Add(box))
                    continue;
                lock (Messages) Messages.Add((string)MessageText.GetValue(box));
                box.BeginInvoke((Action)(() => { box.DialogResult = answer; box.Close(); }));
            }
        }

        /// <summary>Lets the UI thread handle its messages until the condition holds.</summary>
        public static void PumpUntil(Func<bool> condition, int seconds = 90)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "the condition was not met in time");
                // Only handles messages of the calling thread, so this is meant to be called from
                // the steps.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static string[] TakeMessages()
        {
            lock (Messages) { var all = Messages.ToArray(); Messages.Clear(); return all; }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            Type type = owner as Type ?? owner.GetType();
            MethodInfo method = type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            // Passes null as the target for a static method; unwrapping gives the test the
            // method's own exception.
            try { return method.Invoke(owner is Type ? null : owner, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public static void Click(object form, string handler)
        {
            // Calls the handler as the event would, with the form as sender.
            Call(form, handler, form, EventArgs.Empty);
        }
    }
}
