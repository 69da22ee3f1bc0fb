using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VWChecker;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VWChecker.Tests
{
    static class Dialogs
    {
        /// <summary>
        /// Runs the call, answers each message box it shows with No (or OK), and returns "caption: text" of each
        /// </summary>
        public static List<string> Answer(Action call)
        {
            List<string> shown = new List<string>();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.DialogResult == DialogResult.None).ToList())
                {
                    shown.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = DialogResult.No;
                }
            };
            timer.Start();
            try
            {
                call();
            }
            finally
            {
                timer.Stop();
            }
            return shown;
        }

        /// <summary>
        /// The library's one instance, given a product that has no record yet
        /// </summary>
        public static VWLicense NewProduct()
        {
            VWLicense license = VWLicense.License("VWCheckerTests", "Product");
            license.ProductName = Guid.NewGuid().ToString("N");
            return license;
        }
    }
}
