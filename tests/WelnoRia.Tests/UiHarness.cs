using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace WelnoRia.Tests
{
    /// <summary>
    /// Runs a UI test body in an AppDomain set up as ELNENO.exe's own (base folder bin/, its config with the
    /// server URLs on the test port 18082), so each test gets a fresh program.
    /// </summary>
    public static class UiDomain
    {
        public const int Port = 18082;

        /// <param name="serverCongested">the program's own debug switch SrvConfusion: the download manager answers "congested"</param>
        public static void Run(CrossAppDomainDelegate body, bool serverCongested = false)
        {
            string config = Path.Combine(Path.GetTempPath(), "ELNENO" + Guid.NewGuid().ToString("N") + ".config");
            string text = File.ReadAllText(LauncherHarness.BinDir + "ELNENO.exe.config").Replace(":8080/", ":" + Port + "/");
            if (serverCongested) text = text.Replace("key=\"SrvConfusion\" value=\"false\"", "key=\"SrvConfusion\" value=\"true\"");
            File.WriteAllText(config, text);
            AppDomain domain = AppDomain.CreateDomain("ELNENO" + Guid.NewGuid(), null,
                new AppDomainSetup { ApplicationBase = LauncherHarness.BinDir, ConfigurationFile = config });
            try { ((Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName)).Run(body); }
            finally
            {
                // A program whose message loop did not end would block the unload: it is given a while, then left.
                Thread unload = new Thread(() => { try { AppDomain.Unload(domain); } catch (Exception) { } }) { IsBackground = true };
                unload.Start();
                unload.Join(TimeSpan.FromSeconds(20));
                File.Delete(config);
            }
        }
    }

    /// <summary>Runs the body in its domain; a failure comes back as an exception the test's domain can read.</summary>
    public class Runner : MarshalByRefObject
    {
        public void Run(CrossAppDomainDelegate body)
        {
            try { body(); }
            catch (Exception ex)
            {
                string open = string.Join(", ", Ui.OpenForms().Select(f => f.GetType().Name + ":" + f.Text + (f.Visible ? "" : "(hidden)")));
                Ui.Exit();
                throw new Exception(ex + Environment.NewLine + "messages: " + string.Join(" | ", Ui.Messages()) + Environment.NewLine + "open: " + open);
            }
        }
    }

    /// <summary>
    /// Inside that domain: starts the program's main window on its own UI thread, answers each message box
    /// (OK, or the answer set) and keeps its text, and runs actions on the UI thread.
    /// </summary>
    public static class Ui
    {
        private static readonly FieldInfo TextField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
            .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly List<string> Dialogs = new List<string>();
        private static Thread _ui;
        private static volatile bool _watching;

        public static DialogResult Answer = DialogResult.OK;
        public static Form Main;

        /// <summary>Starts the program: through Program.Main with the arguments, or as Program joins it (Init, then the main window).</summary>
        public static void Start(string[] programArgs)
        {
            _ui = new Thread(() =>
            {
                Assembly elneno = typeof(WelnoRia.ELNENO.UI.MainForm).Assembly;
                if (programArgs != null)
                {
                    elneno.GetType("WelnoRia.ELNENO.UI.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                        .Invoke(null, new object[] { programArgs });
                }
                else
                {
                    elneno.GetType("WelnoRia.ELNENO.UI.NmuiCtlAcesr").GetMethod("Init").Invoke(null, null);
                    Application.Run(new WelnoRia.ELNENO.UI.MainForm());
                }
            });
            _ui.IsBackground = true;
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            _watching = true;
            new Thread(Watch) { IsBackground = true }.Start();
        }

        private static void Watch()
        {
            List<Form> answered = new List<Form>();
            while (_watching)
            {
                foreach (Form form in OpenForms())
                {
                    if (form is WelnoRia.ELNENO.UI.MainForm) { if (Ready(form)) Main = form; continue; }
                    if (answered.Contains(form) || !form.IsHandleCreated || !form.Visible || form.GetType() != TextField.DeclaringType) continue;
                    answered.Add(form);
                    lock (Dialogs) Dialogs.Add((string)TextField.GetValue(form));
                    DialogResult answer = Answer;
                    form.BeginInvoke(new MethodInvoker(() => form.DialogResult = answer));
                }
                Thread.Sleep(50);
            }
        }

        public static Form[] OpenForms()
        {
            try { return Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }

        /// <summary>
        /// Whether the form's handle exists and Mono has recorded its UI thread: Mono records that thread only
        /// after the handle shows as created, and until then Invoke runs the action on the caller's thread,
        /// beside the UI thread that is still loading the form.
        /// </summary>
        private static bool Ready(Form form)
        {
            return form.IsHandleCreated && form.InvokeRequired;
        }

        public static string[] Messages()
        {
            lock (Dialogs) return Dialogs.ToArray();
        }

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static bool WaitUntil(Func<bool> condition, int seconds = 30)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            {
                if (Main != null && Main.IsHandleCreated && Do(condition)) return true;
            }
            return false;
        }

        public static T Do<T>(Func<T> action)
        {
            return (T)Main.Invoke(action);
        }

        public static void Do(Action action)
        {
            Main.Invoke(action);
        }

        /// <summary>Waits for a dialog of the type to show.</summary>
        public static T WaitForm<T>() where T : Form
        {
            for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(100))
            {
                T form = OpenForms().OfType<T>().FirstOrDefault(f => Ready(f) && f.Visible);
                if (form != null) return form;
            }
            throw new TimeoutException(typeof(T).Name + " did not show");
        }

        /// <summary>Clicks a control of the form on the form's thread without waiting (the click may open a dialog).</summary>
        public static void ClickLater(Form form, string name)
        {
            form.BeginInvoke(new MethodInvoker(() => Click(Find<Control>(form, name))));
        }

        /// <summary>Clicks a calendar picture of the reservation pane on the cell of the date (its click handler reads the mouse position).</summary>
        public static bool ClickCell(Control pane, string picture, string cells, DateTime date)
        {
            foreach (object cell in (Array)pane.GetType().GetField(cells, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pane))
            {
                Type type = cell.GetType();
                object coord = type.GetProperty("Coord").GetValue(cell);
                if ((DateTime)type.GetProperty("Date_time").GetValue(cell) != date || !(bool)type.GetProperty("B_enable").GetValue(cell)) continue;
                int x = (int)coord.GetType().GetProperty("X").GetValue(coord), y = (int)coord.GetType().GetProperty("Y").GetValue(coord);
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Find<Control>(pane, picture), new object[] { new MouseEventArgs(MouseButtons.Left, 1, x + 2, y + 2, 0) });
                return true;
            }
            return false;
        }

        /// <summary>A control of the main window (or of a dialog) by its designer name.</summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).FirstOrDefault();
        }

        /// <summary>Clicks a control as the user does.</summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>After a failure: ends the program's message loops so that the domain can be unloaded.</summary>
        public static void Exit()
        {
            if (Main != null && !Main.IsDisposed) Main.BeginInvoke(new MethodInvoker(Application.Exit));
            if (_ui != null) _ui.Join(TimeSpan.FromSeconds(30));
            _watching = false;
        }

        /// <summary>Closes the main window (as its close box does) once its dialogs are gone; true when it closed.</summary>
        public static bool Close()
        {
            for (int i = 0; i < 100 && OpenForms().Any(f => !(f is WelnoRia.ELNENO.UI.MainForm)); i++) Thread.Sleep(100);
            Thread.Sleep(200);
            if (Main != null && !Main.IsDisposed) Main.Invoke(new MethodInvoker(() => Main.Close()));
            bool closed = Main == null || Main.IsDisposed;
            if (!_ui.Join(TimeSpan.FromSeconds(10))) Exit();
            _watching = false;
            return closed;
        }
    }
}
