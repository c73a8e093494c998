using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brarivik.ServiceTool;
using Brarivik.ServiceTool.Properties;
using Xunit;

namespace ServiceTool.Tests
{
    /// <summary>
    /// Runs the main window as Program.Main does, on its own UI thread, and lets a test use it
    /// and answer the dialogs it opens.
    /// </summary>
    internal sealed class UiHost : IDisposable
    {
        private readonly Thread _thread;
        private readonly List<Form> _dialogs = new List<Form>();

        public UiHost(Action beforeStart = null)
        {
            // The windows of earlier tests are finalized first, not while this one is built.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var shown = new ManualResetEventSlim();
            _thread = new Thread(() =>
            {
                beforeStart?.Invoke();
                Ui = new ServiceToolUi();
                Ui.Shown += (s, e) => shown.Set();
                Application.Run(Ui);
            });
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            if (!shown.Wait(20000))
            {
                throw new TimeoutException("The main window did not open.");
            }
            // DCP is set up by a task of the start; a user searches once the window is ready.
            WaitUntil(() => Field<bool>("_dcpAvailable"), 10000, "DCP was not set up");
        }

        private UiHost()
        {
        }

        public ServiceToolUi Ui { get; private set; }

        /// <summary>
        /// The window that the program's own Main opened in this AppDomain (see ProgramRun).
        /// </summary>
        public static UiHost OfProgram()
        {
            var host = new UiHost();
            WaitUntil(() => (host.Ui = Application.OpenForms.OfType<ServiceToolUi>().FirstOrDefault(f => f.Visible)) != null, 20000, "the program's window");
            WaitUntil(() => host.Field<bool>("_dcpAvailable"), 10000, "DCP was not set up");
            return host;
        }

        /// <summary>
        /// The settings as a fresh installation has them.
        /// </summary>
        public static void ResetSettings()
        {
            // Mono resets only the values it has loaded, so one is read first.
            Assert.True(Settings.Default.LanguageId > 0);
            Settings.Default.Reset();
        }

        public T Get<T>(Func<ServiceToolUi, T> read)
        {
            return (T)Ui.Invoke(new Func<T>(() => read(Ui)));
        }

        public void Do(Action<ServiceToolUi> action)
        {
            Ui.Invoke(new MethodInvoker(() => action(Ui)));
        }

        /// <summary>
        /// Starts an action that opens a modal dialog, without waiting for it.
        /// </summary>
        public void Start(Action<ServiceToolUi> action)
        {
            Ui.BeginInvoke(new MethodInvoker(() => action(Ui)));
        }

        public void Key(Keys keys)
        {
            Start(ui => ui.IpAddressToolUiKeyDown(new KeyEventArgs(keys)));
        }

        public T Field<T>(string name)
        {
            return (T)typeof(ServiceToolUi).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Ui);
        }

        public ToolStripItem Item(string name)
        {
            return Get(ui => AllItems(ui.toolStripMenu.Items).First(i => i.Name == name));
        }

        public void Click(string itemName)
        {
            var item = Item(itemName);
            Start(ui => item.PerformClick());
        }

        /// <summary>
        /// Clicks an item whose action opens no dialog, and waits until it is done.
        /// </summary>
        public void ClickAndWait(string itemName)
        {
            var item = Item(itemName);
            Do(ui => item.PerformClick());
        }

        private static IEnumerable<ToolStripItem> AllItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                yield return item;
                if (item is ToolStripDropDownItem dropDown)
                {
                    foreach (var child in AllItems(dropDown.DropDownItems))
                    {
                        yield return child;
                    }
                }
            }
        }

        /// <summary>
        /// The rows of the device list as their cell texts.
        /// </summary>
        public List<string[]> Rows()
        {
            return Get(ui => ui._listView.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList());
        }

        public string[] Row(string mac)
        {
            return Rows().FirstOrDefault(r => r[1] == mac);
        }

        public void Select(params string[] macs)
        {
            Do(ui =>
            {
                foreach (ListViewItem item in ui._listView.Items)
                {
                    item.Selected = macs.Contains(item.SubItems[1].Text);
                }
            });
            Thread.Sleep(100);
        }

        /// <summary>
        /// Searches with F5 and waits until the scan has ended by its timer.
        /// </summary>
        public void Search()
        {
            Do(ui => ui.IpAddressToolUiKeyDown(new KeyEventArgs(Keys.F5)));
            WaitUntil(() => !Field<bool>("_isScanning"), 30000, "the scan did not end");
            Thread.Sleep(300);
        }

        /// <summary>
        /// Waits for an open form other than the main window that fits, and returns it.
        /// </summary>
        public Form WaitForForm(Func<Form, bool> fits, int timeoutMs = 20000)
        {
            Form found = null;
            WaitUntil(() => (found = Get(ui => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != ui && f.Visible && fits(f)))) != null, timeoutMs, "no dialog opened");
            _dialogs.Add(found);
            return found;
        }

        /// <summary>
        /// Waits for a message box, returns its text and answers it.
        /// </summary>
        public string AnswerMessageBox(DialogResult answer, int timeoutMs = 10000)
        {
            var box = WaitForForm(f => f.GetType().Name == "MessageBoxForm", timeoutMs);
            var text = Get(ui => (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
            Do(ui => box.DialogResult = answer);
            Thread.Sleep(200);
            return text;
        }

        public static void WaitUntil(Func<bool> condition, int timeoutMs, string what)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                if (stopwatch.ElapsedMilliseconds > timeoutMs)
                {
                    throw new TimeoutException("Waited in vain: " + what);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The lines the device stand-in printed so far.
        /// </summary>
        public static string[] StandInLines()
        {
            var path = Environment.GetEnvironmentVariable("STANDIN_LOG") ?? "/tmp/device-standin.log";
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd().Split('\n');
            }
        }

        public void Dispose()
        {
            // A closed dialog's loop still runs what was posted before it ends. Mono posts no quit
            // message for a window closed inside that loop, so Application.Run would wait for ever.
            SpinWait.SpinUntil(() => !_dialogs.Any(f => f.Modal), 5000);
            if (_thread == null && !Ui.IsDisposed)
            {
                Start(ui => ui.Close());
                WaitUntil(() => Ui.IsDisposed, 20000, "the program to close");
            }
            else if (_thread != null && _thread.IsAlive)
            {
                Start(ui => ui.Close());
                _thread.Join(20000);
            }
        }
    }
}
