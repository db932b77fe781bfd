/*
 * Routes the wizard's button clicks to navigation and to the Cancel, Finish and Help events. The
 * Cancel button also acts as Finish, decided by the DialogResult that ActivateFunction assigns to
 * it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Sony.Utilities.VPM.SPMDeviceWizard
{
    public partial class CustomWizard : System.Windows.Forms.UserControl
    {
        private void buttonNext_Click(object sender, EventArgs e)
        {
            Next();
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            Back();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // ActivateFunction sets OK only when the last function is shown, and Cancel otherwise;
            // any other value raises neither event.
            if (this.buttonCancel.DialogResult == DialogResult.Cancel)
            {
                OnCancel(new CancelEventArgs());
            }
            else if (this.buttonCancel.DialogResult == DialogResult.OK)
            {
                OnFinish(EventArgs.Empty);
            }
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            OnHelp(EventArgs.Empty); 
        }
    }
}
