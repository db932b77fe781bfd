/*
 * A button that always draws its focus cue when it has focus.
 */
using System.Windows.Forms;

namespace Sony.Utilities.VPM.SPMPanel
{
    public class ButtonEx : Button
    {
        protected override bool ShowFocusCues
        {
            get { return true; }
        }
    }
}
