/*
 * Gives each test a MainForm running in its own temporary folder, seeded with the Chip.json from
 * the test output. All forms run on one shared STA thread that takes work from a blocking queue;
 * Run posts a work item to it, blocks until that item finishes, and rethrows any failure on the
 * caller's thread. While a form is open, a UI timer polls the open forms every 50 ms and records
 * and dismisses every modal dialog. Get and Call reach the form's private fields and methods
 * through reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarvoBex.Tests
{
    /// <summary>
    /// Runs a MainForm on its own UI thread in a fresh working folder that holds Chip.json, and
    /// answers every message box itself, keeping what it said.
    /// </summary>
    public class WindowHarness
    {
        public readonly string Folder;
        /// <summary>
        /// Entries take the form "caption: text"; the text is empty when the dialog has no
        /// msgbox_text field.
        /// </summary>
        public readonly List<string> Dialogs = new List<string>();
        /// <summary>
        /// The result given to each dismissed dialog; a test can change it before Run.
        /// </summary>
        public DialogResult Answer = DialogResult.OK;
        public MainForm Form;

        static WindowHarness()
        {
            // the test runner's threads and the window's workers must not wait for pool threads
            ThreadPool.SetMinThreads(32, 32);
        }

        public WindowHarness()
        {
            // A new GUID per harness keeps each test's settings apart; the folder is not removed
            // afterwards.
            Folder = Path.Combine(Path.GetTempPath(), "garvobex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // Throws if the output folder has no Chip.json.
            File.Copy(Path.Combine(OutputFolder, "Chip.json"), Path.Combine(Folder, "Chip.json"));
        }

        public static string OutputFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// Opens the window, runs the body on the UI thread, then closes it. All windows share one
        /// UI thread, as Mono's WindowsFormsSynchronizationContext posts to the first one.
        /// </summary>
        public void Run(Action<WindowHarness> body)
        {
            Exception failure = null;
            ManualResetEvent done = new ManualResetEvent(false);
            UiQueue.Add(() =>
            {
                try
                {
                    // The form's Settings.json lands in this folder, as the tests check, so the
                    // folder is set before the form is built.
                    Environment.CurrentDirectory = Folder;
                    // The timer starts before the form exists, so dialogs raised by the
                    // constructor or by Show are answered, since a message box's modal loop still
                    // handles this thread's timer ticks.
                    using (System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer())
                    {
                        answerer.Interval = 50;
                        answerer.Tick += (sender, e) => AnswerDialogs();
                        answerer.Start();
                        Form = new MainForm();
                        Form.Show();
                        // Gives start-up work 200 ms of message pumping before the body runs.
                        Pump(200);
                        try
                        {
                            body(this);
                        }
                        finally
                        {
                            // Closing runs the form's close handling, which the save test relies
                            // on to write Settings.json.
                            Form.Close();
                            Form.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Caught here so the UI thread keeps running; done.Set below then always
                    // releases the waiting caller.
                    failure = ex;
                }
                done.Set();
            });
            done.WaitOne();
            if (failure != null)
            {
                // The original exception stays as the inner exception.
                throw new Exception("UI thread failed", failure);
            }
        }

        /// <summary>
        /// The UI thread starts when the class is first used and serves every harness after that.
        /// </summary>
        private static readonly BlockingCollection<Action> UiQueue = StartUiThread();

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> queue = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                // Work that code on this thread posts through SynchronizationContext.Current comes
                // back to this same thread.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    action();
                }
            });
            // A background thread lets the test process exit while this thread still waits on the
            // queue.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return queue;
        }

        private void AnswerDialogs()
        {
            // Copied first, because setting DialogResult closes a form and changes OpenForms
            // during the loop.
            foreach (Form open in new List<Form>(EnumerateForms()))
            {
                if (open != Form && open.Visible && open.Modal)
                {
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Dialogs.Add(open.Text + ": " + (text != null ? text.GetValue(open) : ""));
                    // Setting DialogResult on a modal form ends its modal loop with that result.
                    open.DialogResult = Answer;
                }
            }
        }

        private static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form open in Application.OpenForms)
            {
                yield return open;
            }
        }

        public static void Pump(int milliseconds)
        {
            // The condition is always false, so this pumps for the full time and then returns.
            WaitFor(() => false, milliseconds);
        }

        /// <summary>
        /// Pumps the UI thread until the condition holds; false when the time ran out.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // The condition is checked before any pumping, so a condition that already holds
            // returns true at once.
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                // Processes queued messages, timer ticks included, so the form can react while the
                // caller waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public T Get<T>(string name)
        {
            // Throws a NullReferenceException when no such field exists, and an
            // InvalidCastException when the field has another type.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        public object Call(string name, params object[] args)
        {
            // Exceptions thrown inside the method come back wrapped in a
            // TargetInvocationException.
            return typeof(MainForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        public string Log
        {
            get { return Get<RichTextBox>("richTextBox").Text; }
        }

        /// <summary>
        /// Starts from a default RtSettings and must be called before Run, so that the form reads
        /// the file at start.
        /// </summary>
        public void WriteSettings(Action<RtSettings> change)
        {
            RtSettings settings = new RtSettings();
            change(settings);
            JsonUtils.SaveToFile(Path.Combine(Folder, "Settings.json"), settings);
        }
    }
}
