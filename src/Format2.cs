/*
 * Dialog that picks the A/R window's print format: A4, A3 or free. The constructor copies the
 * three flags of the Actualisation into the radio buttons. OK writes them back and replaces
 * printDocument1's default page settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Logiciel
{
    public class Format2 : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton3;
        private System.Windows.Forms.Button button1;

        Actualisation m_Actualisation;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(20, 15);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabIndex = 0;
            this.radioButton1.Text = "A4";
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(20, 40);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "A3";
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(20, 65);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabIndex = 2;
            this.radioButton3.Text = "Libre";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(20, 95);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 28);
            this.button1.TabIndex = 3;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Format2
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(200, 135);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Format2";
            this.ShowIcon = false;
            this.Text = "Format";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Format2(Actualisation a)
        {
            m_Actualisation = a;
            InitializeComponent();
            radioButton1.Checked = a.m_A4;
            radioButton2.Checked = a.m_A3;
            radioButton3.Checked = a.m_Free;
        }

        private void button1_Click(object sender, EventArgs e)//A4 et A3 en paysage, Libre sans mise à l'échelle
        {
            m_Actualisation.m_A4 = radioButton1.Checked;
            m_Actualisation.m_A3 = radioButton2.Checked;
            m_Actualisation.m_Free = radioButton3.Checked;
            // Starts from the printer's defaults. For A4 or A3, the loop keeps the last paper size
            // matching by kind or by name; if none matches, the default size stays.
            PageSettings p = new PageSettings(m_Actualisation.printDocument1.PrinterSettings);
            if (!m_Actualisation.m_Free)
            {
                PaperKind k = m_Actualisation.m_A4 ? PaperKind.A4 : PaperKind.A3;
                foreach (PaperSize s in p.PrinterSettings.PaperSizes)
                {
                    if (s.Kind == k || s.PaperName == k.ToString())
                        p.PaperSize = s;
                }
                p.Landscape = true;
            }
            // With Free, the paper and orientation stay as the printer gives them, so the page is
            // not forced to landscape.
            m_Actualisation.printDocument1.DefaultPageSettings = p;
            this.Close();
        }
    }
}
