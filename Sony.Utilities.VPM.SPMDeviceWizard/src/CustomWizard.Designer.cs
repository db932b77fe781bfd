using System.Windows.Forms;

namespace Sony.Utilities.VPM.SPMDeviceWizard
{
    public partial class CustomWizard
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonHelp;

        private ComboBox comboBoxPluggedIn;
        private ComboBox comboBoxBattery;
        private System.Windows.Forms.Label labelPluggedIn;
        private System.Windows.Forms.Label labelBattery;
        private GroupBox groupBoxFuncDesc;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomWizard));
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.comboBoxPluggedIn = new System.Windows.Forms.ComboBox();
            this.comboBoxBattery = new System.Windows.Forms.ComboBox();
            this.labelPluggedIn = new System.Windows.Forms.Label();
            this.labelBattery = new System.Windows.Forms.Label();
            this.groupBoxFuncDesc = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            this.buttonBack.TabIndex = 0;
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            this.buttonNext.TabIndex = 1;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.buttonCancel.TabIndex = 2;
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // comboBoxPluggedIn
            // 
            resources.ApplyResources(this.comboBoxPluggedIn, "comboBoxPluggedIn");
            this.comboBoxPluggedIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPluggedIn.FormattingEnabled = true;
            this.comboBoxPluggedIn.Name = "comboBoxPluggedIn";
            // 
            // comboBoxBattery
            // 
            resources.ApplyResources(this.comboBoxBattery, "comboBoxBattery");
            this.comboBoxBattery.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBattery.FormattingEnabled = true;
            this.comboBoxBattery.Name = "comboBoxBattery";
            // 
            // labelPluggedIn
            // 
            resources.ApplyResources(this.labelPluggedIn, "labelPluggedIn");
            this.labelPluggedIn.Name = "labelPluggedIn";
            // 
            // labelBattery
            // 
            resources.ApplyResources(this.labelBattery, "labelBattery");
            this.labelBattery.Name = "labelBattery";
            // 
            // groupBoxFuncDesc
            // 
            resources.ApplyResources(this.groupBoxFuncDesc, "groupBoxFuncDesc");
            this.groupBoxFuncDesc.Name = "groupBoxFuncDesc";
            this.groupBoxFuncDesc.TabStop = false;
            this.groupBoxFuncDesc.Paint += new System.Windows.Forms.PaintEventHandler(this.groupBoxFuncDesc_Paint);
            // 
            // CustomWizard
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBoxFuncDesc);
            this.Controls.Add(this.labelBattery);
            this.Controls.Add(this.labelPluggedIn);
            this.Controls.Add(this.comboBoxBattery);
            this.Controls.Add(this.comboBoxPluggedIn);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonBack);
            this.Name = "CustomWizard";
            this.Load += new System.EventHandler(this.CustomWizard_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
