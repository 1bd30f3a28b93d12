using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace WelnoRia.Tests
{
    /// <summary>
    /// Runs Launcher.Execute in its own AppDomain whose base folder is bin/ with the trailing
    /// separator that a real start gives, answering each message box with the given result
    /// and keeping its text.
    /// </summary>
    public class LauncherHarness : MarshalByRefObject
    {
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        public static LauncherHarness Create()
        {
            AppDomainSetup setup = new AppDomainSetup
            {
                ApplicationBase = BinDir,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
            };
            AppDomain domain = AppDomain.CreateDomain("Launcher" + Guid.NewGuid(), null, setup);
            return (LauncherHarness)domain.CreateInstanceAndUnwrap(
                typeof(LauncherHarness).Assembly.FullName, typeof(LauncherHarness).FullName);
        }

        /// <summary>Runs Execute; returns the texts of the message boxes shown, and the error thrown, if any.</summary>
        public string[] Execute(string[] args, DialogResult answer, out string error)
        {
            // Mono reads application settings from the entry assembly's config, which a domain made
            // here has not: the tests' values (port 18080, short retries) are set directly.
            System.Configuration.ApplicationSettingsBase settings = (System.Configuration.ApplicationSettingsBase)
                typeof(WelnoRia.Launcher.Launcher).Assembly.GetType("WelnoRia.Launcher.Properties.Settings")
                .GetProperty("Default").GetValue(null);
            settings["VersionFileUrl"] = "http://127.0.0.1:18080/welnoria/WelnoRiaVersion.xml";
            settings["RetryCount"] = 2;
            settings["RetryInterval"] = 100;
            settings["Timeout"] = 1000;
            List<string> texts = new List<string>();
            Exception thrown = null;
            Thread run = new Thread(() =>
            {
                try { new WelnoRia.Launcher.Launcher().Execute(args); }
                catch (Exception ex) { thrown = ex; }
            });
            run.SetApartmentState(ApartmentState.STA);
            run.Start();
            FieldInfo textField = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            List<Form> answered = new List<Form>();
            while (!run.Join(50))
            {
                foreach (Form form in new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms)))
                {
                    if (answered.Contains(form) || !form.IsHandleCreated || !form.Visible) continue;
                    answered.Add(form);
                    texts.Add((string)textField.GetValue(form));
                    form.BeginInvoke(new MethodInvoker(() => form.DialogResult = answer));
                }
            }
            error = thrown == null ? null : thrown.GetType().Name + ": " + thrown.Message;
            return texts.ToArray();
        }
    }
}
