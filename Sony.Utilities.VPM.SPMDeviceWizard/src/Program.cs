using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Sony.Utilities.VPM.SPMDeviceWizard
{
    /// <summary>
    /// Starts the wizard in a window of its own.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateWizardForm());
        }

        /// <summary>
        /// A fixed dialog window holding one CustomWizard, sized to it. The wizard closes it on
        /// Cancel and Finish.
        /// </summary>
        internal static Form CreateWizardForm()
        {
            Form form = new Form();
            CustomWizard wizard = new CustomWizard();
            form.ClientSize = wizard.Size;
            // The wizard scales itself to the screen's DPI when it loads.
            wizard.SizeChanged += delegate { form.ClientSize = wizard.Size; };
            form.Text = wizard.Title;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.Controls.Add(wizard);
            return form;
        }

        /// <summary>
        /// Multiplies two 32-bit values and divides the 64-bit result by a third, rounded.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int MulDiv(int x, int y, int z);
    }
}
