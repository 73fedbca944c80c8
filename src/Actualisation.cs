/*
 * Keeps a grid of numeric revision amounts for each row of another grid (m_LC), with a TOTAL
 * column on the right and a totals row at the bottom, both recomputed by Actualize. m_Column
 * counts the editable A/R columns, and the TOTAL column always sits at that index. The m_Ready
 * flag gates edit handling and recalculation, so code that writes cells itself does not re-enter
 * Actualize. Save writes the column count, the row count, then every cell row by row, and Open
 * reads the same layout back. Printing first shows Format2, then DrawAll paints the m_LC labels
 * and this grid, scaled to the chosen page size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Logiciel
{
    public class Actualisation : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        public System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.PrintDialog printDialog1;
        public System.Drawing.Printing.PrintDocument printDocument1;

        /// <summary>
        /// Row count used by every loop here, the last row being the totals row; nothing in this
        /// file sets it.
        /// </summary>
        public int m_Rows;
        /// <summary>
        /// Number of A/R columns, which is also the index of the TOTAL column, since columns 0 to
        /// m_Column-1 are A/R.
        /// </summary>
        public int m_Column = 1;
        /// <summary>
        /// While false, edits are neither flagged nor sanitized and Actualize does nothing; it is
        /// cleared around writes done by code.
        /// </summary>
        public bool m_Ready;
        /// <summary>
        /// Grid whose columns 0 and 1 give the row labels and the left part of the printed table.
        /// </summary>
        public DataGridView m_LC;
        string m_OngletName;
        string m_CompanyName;
        /// <summary>
        /// Page format flags read by DrawAll; when neither A3 nor A4 is set, no scaling is applied.
        /// </summary>
        public bool m_A4, m_A3, m_Free;
        /// <summary>
        /// Table size in grid pixels, filled by TableSize for print scaling.
        /// </summary>
        int m_Height, m_Width;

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
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeColumns = false;
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView1.Location = new System.Drawing.Point(12, 50);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.ShowRowErrors = false;
            this.dataGridView1.Size = new System.Drawing.Size(760, 512);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValueChanged);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "A/R 1";
            this.Column1.Name = "Column1";
            this.Column1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "TOTAL";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(146, 12);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(128, 32);
            this.button2.TabIndex = 4;
            this.button2.Text = "Supprimer A / R";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(12, 12);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(128, 32);
            this.button1.TabIndex = 3;
            this.button1.Text = "Ajouter A / R";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(333, 12);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(128, 32);
            this.button3.TabIndex = 6;
            this.button3.Text = "Imprimer";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // Actualisation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(794, 574);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.dataGridView1);
            this.Name = "Actualisation";
            this.ShowIcon = false;
            this.Text = " - Actualisations / Révisions";
            this.Load += new System.EventHandler(this.Actualisation_Load);
            this.Resize += new System.EventHandler(this.Actualisation_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        public Actualisation(DataGridView lc, string n)
        {
            m_LC = lc;
            InitializeComponent();
            this.Text = n + this.Text;
            m_Free = true;
            m_OngletName = n;
            m_CompanyName = Form1.GetCompanyName();
        }

        private void Actualisation_Resize(object sender, EventArgs e)
        {
            // Keeps the grid filling the form, with fixed margins for the buttons and border.
            this.dataGridView1.Width = (this.Width - 45);
            this.dataGridView1.Height = (this.Height - 100);
        }

        private void button1_Click_1(object sender, EventArgs e)//ajouter une révision
        {
            // Cleared so that filling the new cells with "0" does not mark the document modified
            // or recalculate half-built data.
            m_Ready = false;
            DataGridViewTextBoxColumn n = new DataGridViewTextBoxColumn();
            // Inserting at m_Column places the new column just before TOTAL; e.g. with one A/R
            // column it goes at index 1, m_Column becomes 2 and the header reads "A/R 2".
            this.dataGridView1.Columns.Insert(m_Column, n);
            m_Column++;
            this.dataGridView1.Columns[m_Column - 1].HeaderText = "A/R " + (m_Column).ToString();
            this.dataGridView1.Columns[m_Column - 1].Name = "A/R" + (m_Column).ToString();
            this.dataGridView1.Columns[m_Column - 1].SortMode = DataGridViewColumnSortMode.NotSortable;
            // Every row, totals row included, gets "0" so that float.Parse in Actualize finds a
            // number; the totals stay correct without a recalculation.
            for (int i = 0; i < m_Rows; i++)
            {
                this.dataGridView1[m_Column - 1, i].Value = "0";
            }
            m_Ready = true;
            this.dataGridView1.Invalidate();
        }

        private void button2_Click(object sender, EventArgs e)//remove a révision
        {
            // At least one A/R column always remains; the one removed is the last A/R column, just
            // before TOTAL.
            if (m_Column > 1 && MessageBox.Show("Voulez-vous vraiment supprimer cette colonne ? Toutes les données rentrées à l'intérieur seront perdues","Confirmation",MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
            {
                m_Column--;
                this.dataGridView1.Columns.RemoveAt(m_Column);
                Actualize();
                this.dataGridView1.Invalidate();
            }
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (m_Ready)
                Form1.SetModification();

            // Each replacement below raises this handler again, which then finds "0" and passes;
            // when m_Ready is false, the short-circuit skips the ToString on a possibly null
            // value.
            if (m_Ready && dataGridView1[e.ColumnIndex, e.RowIndex].Value == null)
                dataGridView1[e.ColumnIndex, e.RowIndex].Value = "0";

            if (m_Ready && !Form1.IsNumericF(dataGridView1[e.ColumnIndex, e.RowIndex].Value.ToString()))
                dataGridView1[e.ColumnIndex, e.RowIndex].Value = "0";
            Actualize();
        }

        /// <summary>
        /// Sums columns 0 to m_Column-1 of each row except the last into the TOTAL column, then
        /// sums rows 0 to m_Rows-2 of every column, TOTAL included, into the last row. With A/R
        /// values 1 and 2 in a row, its TOTAL is 3. Every summed cell must hold text that
        /// float.Parse accepts in the current culture.
        /// </summary>
        public void Actualize()
        {
            if (m_Ready)
            {
                // Writing the totals raises CellValueChanged; clearing the flag stops that from
                // recursing into Actualize.
                m_Ready = false;
                for (int i = 0; i < m_Rows - 1; i++)
                {
                    float t = 0;
                    for (int j = 0; j < m_Column; j++)
                    {
                        t += float.Parse(dataGridView1[j, i].Value.ToString());
                    }
                    dataGridView1[m_Column, i].Value = t;
                }
                for (int j = 0; j < m_Column + 1; j++)
                {
                    float t = 0;
                    for (int i = 0; i < m_Rows - 1; i++)
                    {
                        t += float.Parse(dataGridView1[j, i].Value.ToString());
                    }
                    dataGridView1[j, m_Rows - 1].Value = t;
                }
                m_Ready = true;
            }
        }

        public void ShowHeader()
        {
            m_Ready = false;
            // Stops one row short of m_LC.RowCount, so m_LC's last row gives no label.
            for (int i = 0; i < m_LC.RowCount - 1; i++)
            {
                this.dataGridView1.Rows[i].HeaderCell.Value = (m_LC[0, i].Value) + " - " + (m_LC[1, i].Value);
            }
            m_Ready = true;
        }

        /// <summary>
        /// Each value is preceded by a line break, so the text starts with one. Then come m_Column,
        /// m_Rows, and m_Rows times (m_Column+1) values, row-major, including the TOTAL column and
        /// the totals row. Every cell must be non-null.
        /// </summary>
        public string Save()
        {
            string total = "";
            total += "\r\n" + m_Column.ToString();
            total += "\r\n" + m_Rows.ToString();
            for (int i = 0; i < m_Rows; i++)
            {
                for (int j = 0; j < m_Column + 1; j++)
                {
                    total += "\r\n" + dataGridView1[j, i].Value.ToString();
                }
            }
            return total;
        }

        /// <summary>
        /// Reads the layout Save writes, starting from the column count. It adds col-1 columns on
        /// top of the form's initial single A/R column, so col 3 adds A/R 2 and A/R 3. Values are
        /// then read row by row, m_Column+1 per row, and a line "N" becomes an empty cell. No
        /// recalculation is run.
        /// </summary>
        public void Open(System.IO.StreamReader File)
        {
            m_Ready = false;
            int col = int.Parse(File.ReadLine());
            int ro = int.Parse(File.ReadLine());
            for (int i = 1; i < col; i++)
            {
                DataGridViewTextBoxColumn n = new DataGridViewTextBoxColumn();
                this.dataGridView1.Columns.Insert(m_Column, n);
                m_Column++;
                this.dataGridView1.Columns[m_Column - 1].HeaderText = "A/R " + (m_Column).ToString();
                this.dataGridView1.Columns[m_Column - 1].Name = "A/R" + (m_Column).ToString();
                this.dataGridView1.Columns[m_Column - 1].SortMode = DataGridViewColumnSortMode.NotSortable;
                for (int k = 0; k < ro; k++)
                {
                    this.dataGridView1[m_Column - 1, k].Value = "0";
                }
            }
            for (int j = 0; j < ro; j++)
            {
                for (int z = 0; z < m_Column + 1; z++)
                {
                    string u = File.ReadLine();
                    if (u == "N")
                        dataGridView1[z, j].Value = "";
                    else
                        dataGridView1[z, j].Value = u;
                }
            }
            m_Ready = true;
        }

        private void button3_Click(object sender, EventArgs e)//print
        {
            // The format dialog gets this form and is shown modally before the print dialog;
            // printing happens only when the user confirms with OK.
            Format2 T = new Format2(this);
            T.ShowDialog();
            T.Dispose();
            printDialog1.Document = printDocument1;
            DialogResult result = printDialog1.ShowDialog();
            if (result == DialogResult.OK)
                printDocument1.Print();
        }

        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            e.Graphics.PageUnit = GraphicsUnit.Point;//sous Mono le texte est placé en points : on dessine en points,
            e.Graphics.ScaleTransform(0.72f, 0.72f);//à l'échelle du 1/100 de pouce
            DrawAll(e.Graphics);

        }

        private void TableSize()//calcul de la longeur et de la largeur du tableau à imprimer
        {
            // Width is m_LC's label column plus all columns here; height is every row plus the
            // 50-pixel header band.
            int w = m_LC.Columns[1].Width;
            int h = 0;
            for (int i = 0; i < dataGridView1.RowCount; i++)
                h += dataGridView1.Rows[i].Height;
            for (int i = 0; i < dataGridView1.ColumnCount; i++)
                w += dataGridView1.Columns[i].Width;
            h += 50;
            m_Height = h;
            m_Width = w;
        }

        private void DrawAll(Graphics g)
        {
            TableSize();
            // coef is the larger of the width and height ratios, so the table fits the page on
            // both axes. For example, on A4 with width 2360 and height 420, coefW is 2 and coefH
            // is 0.5, so coef is 2, every size is halved and the font is 5. A coef below 1
            // enlarges the table.
            float coefW = 1, coefH = 1, coef = 1;
            if (m_A3)
            {
                coefW = m_Width / 1680.0f;
                coefH = m_Height / 1180.0f;
            }
            else if (m_A4)
            {
                coefW = m_Width / 1180.0f;
                coefH = m_Height / 840.0f;
            }
            if (coefW > coefH)
                coef = coefW;
            else
                coef = coefH;
            Font T = new Font("Arial", 10 / coef);
            int a = 0;//abscisse de la cellule
            int b = 0;//ordonnée de la cellule
            // Header band, 50 units high before scaling, starting with the m_LC label cell.
            g.FillRectangle(new SolidBrush(Color.LightGray), new Rectangle(new Point(a, b), new Size((int)(m_LC.Columns[1].Width / coef), (int)(50 / coef))));
            g.DrawString((m_LC.Columns[0].HeaderText + " - " + m_LC.Columns[1].HeaderText), T, Brushes.Black, a + (int)(5 / coef), b + (int)(3 / coef), new StringFormat());
            a += (int)(m_LC.Columns[1].Width / coef);
            for (int i = 0; i < dataGridView1.ColumnCount; i++)
            {
                g.FillRectangle(new SolidBrush(Color.LightGray), new Rectangle(new Point(a, b), new Size((int)(dataGridView1.Columns[i].Width / coef), (int)(50 / coef))));
                g.DrawString(dataGridView1.Columns[i].HeaderText, T, Brushes.Black, a + (int)(5 / coef), b + (int)(3 / coef), new StringFormat());
                a += (int)(dataGridView1.Columns[i].Width / coef);
            }
            b += (int)(50 / coef);
            g.DrawLine(new Pen(Color.Black, 1), 0, b, a, b);

            int temp = b;
            // Three fills per cell, in row, cell and column style order; each later fill paints
            // over the earlier one.
            for (int i = 0; i < m_LC.RowCount; i++)//première partie du tableau dont les données sont dans l'onglet contrats
            {
                a = 0;
                g.FillRectangle(new SolidBrush(m_LC.Rows[i].DefaultCellStyle.BackColor), new Rectangle(new Point(a, b), new Size((int)(m_LC.Columns[1].Width / coef), (int)(m_LC.Rows[i].Height / coef))));
                g.FillRectangle(new SolidBrush(m_LC[1, i].Style.BackColor), new Rectangle(new Point(a, b), new Size((int)(m_LC.Columns[1].Width / coef), (int)(m_LC.Rows[i].Height / coef))));
                g.FillRectangle(new SolidBrush(m_LC.Columns[1].DefaultCellStyle.BackColor), new Rectangle(new Point(a, b), new Size((int)(m_LC.Columns[1].Width / coef), (int)(m_LC.Rows[i].Height / coef))));
                if (m_LC[1, i].Value != null)
                {
                    g.DrawString(m_LC[0, i].Value + " - " + m_LC[1, i].Value, T, Brushes.Black, a + (int)(10 / coef), b + (int)((m_LC.Rows[i].Height / 2 - 6) / coef), new StringFormat());
                }
                a += (int)(m_LC.Columns[1].Width / coef);
                b += (int)(m_LC.Rows[i].Height / coef);
                g.DrawLine(new Pen(Color.Black, 1), 0, b, a, b);
            }
            // temp2 is where the right part starts, and b goes back to the top of the body so that
            // its rows line up with the labels.
            int temp2 = a;
            b = temp;
            for (int j = 0; j < dataGridView1.RowCount; j++)///deuxième partie du tablean dont les données sont dans la grde actualisation
            {
                a = temp2;
                for (int i = 0; i < dataGridView1.ColumnCount; i++)
                {
                    g.FillRectangle(new SolidBrush(dataGridView1.Rows[j].DefaultCellStyle.BackColor), new Rectangle(new Point(a, b), new Size((int)(dataGridView1.Columns[i].Width / coef), (int)(dataGridView1.Rows[j].Height / coef))));
                    g.FillRectangle(new SolidBrush(dataGridView1[i, j].Style.BackColor), new Rectangle(new Point(a, b), new Size((int)(dataGridView1.Columns[i].Width / coef), (int)(dataGridView1.Rows[j].Height / coef))));
                    g.FillRectangle(new SolidBrush(dataGridView1.Columns[i].DefaultCellStyle.BackColor), new Rectangle(new Point(a, b), new Size((int)(dataGridView1.Columns[i].Width / coef), (int)(dataGridView1.Rows[j].Height / coef))));

                    if (dataGridView1[i, j].Value != null)
                    {
                        g.DrawString(dataGridView1[i, j].Value.ToString(), T, Brushes.Black, a + (int)(10 / coef), b + (int)((dataGridView1.Rows[j].Height / 2 - 6) / coef), new StringFormat());
                    }
                    a += (int)(dataGridView1.Columns[i].Width / coef);
                }
                b += (int)(dataGridView1.Rows[j].Height / coef);
                g.DrawLine(new Pen(Color.Black, 1), 0, b, a, b);
            }
            a = 0;//on dessine les traits verticaux
            for (int i = 1; i < m_LC.ColumnCount - 1; i++)
            {
                a += (int)(m_LC.Columns[i].Width / coef);
                g.DrawLine(new Pen(Color.Black, 1), a, 0, a, b);
            }
            // A vertical line at the right edge of each column of this grid, running from the top
            // down to the bottom of the last row.
            for (int i = 0; i < dataGridView1.ColumnCount; i++)
            {
                a += (int)(dataGridView1.Columns[i].Width / coef);
                g.DrawLine(new Pen(Color.Black, 1), a, 0, a, b);
            }
            // Footer under the table with the tab name, the company and today's date.
            string T2 = m_OngletName + " - Par \"" + m_CompanyName + "\" le " + DateTime.Today.ToShortDateString();
            g.DrawString(T2, T, Brushes.Black, 10, b + (int)(6 / coef), new StringFormat());//on dessine le pied de page

        }

        private void Actualisation_Load(object sender, EventArgs e)
        {
            // Beyond 7 columns, the grid gets 100 pixels per column and the form keeps the same 45
            // margin as Resize; 9 columns give a 900 grid and a 945 form.
            if (this.dataGridView1.Columns.Count > 7)
            {
                this.dataGridView1.Width = this.dataGridView1.Columns.Count * 100;
                this.Width = this.dataGridView1.Width + 45;
            }
        }

    }
}
