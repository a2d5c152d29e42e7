namespace J2kViewer.NET
{
    partial class GMLForm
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
            this.textBoxGML = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxGML
            // 
            this.textBoxGML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxGML.Font = new System.Drawing.Font("Courier New", 9F);
            this.textBoxGML.Location = new System.Drawing.Point(0, 0);
            this.textBoxGML.Multiline = true;
            this.textBoxGML.Name = "textBoxGML";
            this.textBoxGML.ReadOnly = true;
            this.textBoxGML.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxGML.Size = new System.Drawing.Size(684, 461);
            this.textBoxGML.TabIndex = 0;
            this.textBoxGML.WordWrap = false;
            // 
            // GMLForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 461);
            this.Controls.Add(this.textBoxGML);
            this.Name = "GMLForm";
            this.Text = "GML info";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBoxGML;
    }
}
