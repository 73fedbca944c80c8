/*
 * Main window with a company name box and a contracts grid, plus an Actualisation window whose
 * rows follow the contracts and end with a TOTAL row. Editing the name or a cell sets a static
 * modified flag; SaveFile and OpenFile clear it, and closing checks it. SaveFile writes the
 * company, the contract count and every cell one per line, then appends Actualisation.Save().
 * OpenFile reads them back in that order and hands the rest of the stream to Actualisation.Open.
 * SynchronizeActualisation runs before the A/R window is shown, saved or loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Logiciel
{
    public class Form1 : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        public System.Windows.Forms.DataGridView m_LC;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        /// <summary>
        /// Set by every constructor, so GetCompanyName reads the most recently created form.
        /// </summary>
        static Form1 m_Main;
        /// <summary>
        /// Static, so shared by all Form1 instances: set by edits, cleared by SaveFile and
        /// OpenFile, read in Form1_FormClosing.
        /// </summary>
        static bool m_Modification;
        /// <summary>
        /// Created on first need by SynchronizeActualisation and then kept, so values typed in the
        /// A/R window survive between openings; OpenFile disposes and replaces it.
        /// </summary>
        public Actualisation m_Actualisation;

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
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.m_LC = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.m_LC)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Text = "Société :";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(70, 15);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(200, 20);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(290, 10);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(90, 28);
            this.button3.TabIndex = 1;
            this.button3.Text = "Ouvrir";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(386, 10);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(90, 28);
            this.button2.TabIndex = 2;
            this.button2.Text = "Enregistrer";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(482, 10);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(166, 28);
            this.button1.TabIndex = 3;
            this.button1.Text = "Actualisations / Révisions";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(12, 46);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(636, 392);
            this.tabControl1.TabIndex = 4;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.m_LC);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "Contrats";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // m_LC
            // 
            this.m_LC.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_LC.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.m_LC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_LC.Name = "m_LC";
            this.m_LC.TabIndex = 0;
            this.m_LC.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_LC_CellValueChanged);
            this.m_LC.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.m_LC_RowsRemoved);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "N°";
            this.Column1.Name = "Column1";
            this.Column1.Width = 60;
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Intitulé";
            this.Column2.Name = "Column2";
            this.Column2.Width = 250;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Montant";
            this.Column3.Name = "Column3";
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "Contrats (*.txt)|*.txt";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Contrats (*.txt)|*.txt";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 450);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Name = "Form1";
            this.Text = "Logiciel";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.m_LC)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Form1()
        {
            InitializeComponent();
            m_Main = this;
            m_Modification = false;
        }

        public static string GetCompanyName()
        {
            return m_Main.textBox1.Text;
        }

        /// <summary>
        /// Empty text and null give false, and both calls read the current culture.
        /// </summary>
        public static bool IsNumericF(string s)//même lecture que float.Parse
        {
            float f;
            return float.TryParse(s, out f);
        }

        public static void SetModification()
        {
            m_Modification = true;
        }

        private void SynchronizeActualisation()//la fenêtre A/R suit la liste : une ligne de 0 par contrat, puis la ligne TOTAL
        {
            if (m_Actualisation == null)
                m_Actualisation = new Actualisation(m_LC, tabPage1.Text);
            m_Actualisation.m_Ready = false;
            // Only adds rows. m_LC.RowCount also counts the grid's new-row line, so the target is
            // one row per contract plus TOTAL. Each row goes in at m_Rows - 1, just above the
            // current last row, so TOTAL stays last. For example, m_Rows 2 (one contract, TOTAL)
            // against RowCount 3 inserts one row of zeros at index 1.
            while (m_Actualisation.m_Rows < m_LC.RowCount)
            {
                int i = Math.Max(m_Actualisation.m_Rows - 1, 0);
                m_Actualisation.dataGridView1.Rows.Insert(i, 1);
                for (int j = 0; j < m_Actualisation.dataGridView1.ColumnCount; j++)
                    m_Actualisation.dataGridView1[j, i].Value = "0";
                m_Actualisation.m_Rows++;
            }
            // Set on every call, since the last row may be one the loop just inserted.
            m_Actualisation.dataGridView1.Rows[m_Actualisation.m_Rows - 1].HeaderCell.Value = "TOTAL";
            m_Actualisation.ShowHeader();
        }

        private void button1_Click(object sender, EventArgs e)//actualisations / révisions
        {
            SynchronizeActualisation();
            m_Actualisation.dataGridView1.AutoResizeRowHeadersWidth(DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders);
            m_Actualisation.ShowDialog();
        }

        private void m_LC_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            SetModification();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            SetModification();
        }

        private void m_LC_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)//contrat supprimé : sa ligne A/R aussi
        {
            if (e.RowIndex < m_LC.RowCount)//pas la ligne des nouveaux contrats, que Mono retire à l'affichage
                SetModification();
            if (m_Actualisation == null || e.RowIndex + e.RowCount >= m_Actualisation.m_Rows)//seuls les contrats déjà dans la fenêtre A/R, avant la ligne TOTAL
                return;
            // Later rows shift up after each removal, so removing at e.RowIndex e.RowCount times
            // drops the whole removed range.
            for (int i = 0; i < e.RowCount; i++)
                m_Actualisation.dataGridView1.Rows.RemoveAt(e.RowIndex);
            m_Actualisation.m_Rows -= e.RowCount;
            // Adds any missing rows, then calls Actualize on the updated window.
            SynchronizeActualisation();
            m_Actualisation.Actualize();
        }

        private void button2_Click(object sender, EventArgs e)//enregistrer
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                SaveFile(saveFileDialog1.FileName);
        }

        public void SaveFile(string path)//société, contrats ("N" pour une cellule vide), puis les A/R
        {
            // Run first so m_Actualisation is not null when Save is called below, and its rows
            // match the list.
            SynchronizeActualisation();
            string total = textBox1.Text;
            // RowCount - 1 leaves out the new-row line. For example, two contracts and three
            // columns write the company, "2", then six cell lines. Convert.ToString gives "" for
            // null, so null and empty cells both become "N".
            total += "\r\n" + (m_LC.RowCount - 1).ToString();
            for (int i = 0; i < m_LC.RowCount - 1; i++)
            {
                for (int j = 0; j < m_LC.ColumnCount; j++)
                {
                    string u = Convert.ToString(m_LC[j, i].Value);
                    total += "\r\n" + (u == "" ? "N" : u);
                }
            }
            total += m_Actualisation.Save();
            System.IO.File.WriteAllText(path, total);
            // Cleared only after the write returns, so a failed write leaves the form marked as
            // modified.
            m_Modification = false;
        }

        private void button3_Click(object sender, EventArgs e)//ouvrir
        {
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
                OpenFile(openFileDialog1.FileName);
        }

        public void OpenFile(string path)
        {
            using (System.IO.StreamReader File = new System.IO.StreamReader(path))
            {
                if (m_Actualisation != null)
                    m_Actualisation.Dispose();
                // Nulled before the grid is cleared so RowsRemoved leaves the disposed window
                // alone; SynchronizeActualisation below builds a new one.
                m_Actualisation = null;
                textBox1.Text = File.ReadLine();
                m_LC.Rows.Clear();
                int ro = int.Parse(File.ReadLine());
                for (int i = 0; i < ro; i++)
                {
                    m_LC.Rows.Add();
                    for (int j = 0; j < m_LC.ColumnCount; j++)
                    {
                        string u = File.ReadLine();
                        m_LC[j, i].Value = (u == "N" ? null : u);
                    }
                }
                SynchronizeActualisation();
                m_Actualisation.Open(File);
            }
            // Filling the box and the cells raises the handlers that set the flag, so it is
            // cleared after loading.
            m_Modification = false;
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_Modification && MessageBox.Show("Enregistrer les modifications ?", "Enregistrer", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                button2_Click(sender, e);
                e.Cancel = m_Modification;//enregistrement annulé : la fenêtre reste ouverte
            }
        }
    }
}
