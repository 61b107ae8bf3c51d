namespace NinjaPrinterInstaller
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buildingLabel = new System.Windows.Forms.Label();
            this.buildingBox = new System.Windows.Forms.ComboBox();
            this.printerList = new System.Windows.Forms.CheckedListBox();
            this.installButton = new System.Windows.Forms.Button();
            this.statusText = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buildingLabel
            // 
            this.buildingLabel.AutoSize = true;
            this.buildingLabel.Location = new System.Drawing.Point(12, 15);
            this.buildingLabel.Name = "buildingLabel";
            this.buildingLabel.Size = new System.Drawing.Size(47, 13);
            this.buildingLabel.TabIndex = 0;
            this.buildingLabel.Text = "Building:";
            // 
            // buildingBox
            // 
            this.buildingBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.buildingBox.FormattingEnabled = true;
            this.buildingBox.Location = new System.Drawing.Point(75, 12);
            this.buildingBox.Name = "buildingBox";
            this.buildingBox.Size = new System.Drawing.Size(297, 21);
            this.buildingBox.TabIndex = 1;
            this.buildingBox.SelectedIndexChanged += new System.EventHandler(this.buildingBox_SelectedIndexChanged);
            // 
            // printerList
            // 
            this.printerList.CheckOnClick = true;
            this.printerList.FormattingEnabled = true;
            this.printerList.Location = new System.Drawing.Point(12, 42);
            this.printerList.Name = "printerList";
            this.printerList.Size = new System.Drawing.Size(360, 124);
            this.printerList.TabIndex = 2;
            // 
            // installButton
            // 
            this.installButton.Location = new System.Drawing.Point(297, 175);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(75, 23);
            this.installButton.TabIndex = 3;
            this.installButton.Text = "Install";
            this.installButton.UseVisualStyleBackColor = true;
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // statusText
            // 
            this.statusText.Location = new System.Drawing.Point(12, 207);
            this.statusText.Multiline = true;
            this.statusText.Name = "statusText";
            this.statusText.ReadOnly = true;
            this.statusText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.statusText.Size = new System.Drawing.Size(360, 82);
            this.statusText.TabIndex = 4;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 301);
            this.Controls.Add(this.buildingLabel);
            this.Controls.Add(this.buildingBox);
            this.Controls.Add(this.printerList);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.statusText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Printer Installer";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label buildingLabel;
        private System.Windows.Forms.ComboBox buildingBox;
        private System.Windows.Forms.CheckedListBox printerList;
        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.TextBox statusText;
    }
}
