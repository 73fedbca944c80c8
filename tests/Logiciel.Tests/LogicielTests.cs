/*
 * xUnit tests drive both forms without a user. Private handlers are called by reflection, modal
 * dialogs are answered by Answer's polling timer, and the static modified flag is read by
 * reflection. Parallel runs are disabled for the assembly because Form1's static fields and
 * Application.OpenForms are shared by every test. Each test builds a fresh Form1, mostly through
 * Doc, and checks row sync, totals, columns, sizing, printing, the file round trip and closing.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logiciel.Tests
{
    public class LogicielTests
    {
        /// <summary>
        /// Covers private and static members, so the tests reach controls, handlers and the static
        /// flag.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        static object Get(object o, string field) { return o.GetType().GetField(field, Any).GetValue(o); }
        static bool Modified() { return (bool)typeof(Form1).GetField("m_Modification", Any).GetValue(null); }

        // un clic : le gestionnaire du bouton, comme l'appelle le formulaire
        static void Click(object form, string handler) { form.GetType().GetMethod(handler, Any).Invoke(form, new object[] { null, EventArgs.Empty }); }

        // répond r[0], r[1]... aux fenêtres modales que l'action ouvre l'une après l'autre ; rend le nombre de réponses données
        static int Answer(Action action, params DialogResult[] r)
        {
            int n = 0;
            Form last = null;
            Timer t = new Timer();
            t.Interval = 50;
            t.Tick += (s, e) =>
            {
                // Runs on the UI message loop, which keeps pumping while a modal form is shown.
                // The first modal form not yet answered gets the next result, which closes it, and
                // the timer stops after the last result. last keeps a form that is still closing
                // from being answered twice.
                foreach (Form f in Application.OpenForms)
                    if (f.Modal && f != last) { last = f; f.DialogResult = r[n++]; if (n == r.Length) t.Stop(); return; }
            };
            t.Start();
            action();
            // Also stops the timer when fewer dialogs opened than answers were given, so n tells
            // how many actually appeared.
            t.Stop();
            return n;
        }

        /// <summary>
        /// Two contracts; the grid also holds its new-row line, so RowCount is 3.
        /// </summary>
        static Form1 Doc()
        {
            Form1 f = new Form1();
            f.m_LC.Rows.Add("1", "Nettoyage", "1000");
            f.m_LC.Rows.Add("2", "Gardiennage", "500");
            return f;
        }

        static Actualisation OpenAR(Form1 f)
        {
            // Exactly one modal window, the A/R dialog, must open; Cancel closes it.
            Assert.Equal(1, Answer(() => Click(f, "button1_Click"), DialogResult.Cancel));
            return f.m_Actualisation;
        }

        static string Cell(Actualisation a, int c, int r) { return Convert.ToString(a.dataGridView1[c, r].Value); }

        [Fact]
        public void Start_ShowsContractListAndCompanyName()
        {
            Form1 f = new Form1();
            TabPage p = (TabPage)f.m_LC.Parent;
            Assert.Equal("Contrats", p.Text);
            Assert.Equal(new[] { "N°", "Intitulé", "Montant" }, new[] { f.m_LC.Columns[0].HeaderText, f.m_LC.Columns[1].HeaderText, f.m_LC.Columns[2].HeaderText });
            ((TextBox)Get(f, "textBox1")).Text = "ACME";
            Assert.Equal("ACME", Form1.GetCompanyName());
        }

        [Fact]
        public void ARWindow_RowsFollowContractsAndKeepValues()
        {
            Form1 f = Doc();
            foreach (DataGridViewColumn c in f.m_LC.Columns)
                Assert.Equal(DataGridViewColumnSortMode.NotSortable, c.SortMode);
            Actualisation a = OpenAR(f);
            Assert.Equal("Contrats - Actualisations / Révisions", a.Text);
            // Two contracts plus TOTAL; each row header joins N° and Intitulé.
            Assert.Equal(3, a.dataGridView1.RowCount);
            Assert.Equal("1 - Nettoyage", a.dataGridView1.Rows[0].HeaderCell.Value);
            Assert.Equal("TOTAL", a.dataGridView1.Rows[2].HeaderCell.Value);
            Assert.Equal("A/R 1", a.dataGridView1.Columns[0].HeaderText);
            Assert.Equal("0", Cell(a, 0, 1));
            a.dataGridView1[0, 1].Value = "50";

            f.m_LC.Rows.Add("3", "Entretien", "200");
            f.m_LC.Rows.RemoveAt(0);
            Assert.Same(a, OpenAR(f));
            Assert.Equal(3, a.dataGridView1.RowCount);
            Assert.Equal("2 - Gardiennage", a.dataGridView1.Rows[0].HeaderCell.Value);
            // The 50 entered for Gardiennage moves up with its contract to row 0. With one A/R
            // column, column 1 is the TOTAL column, so the TOTAL row reads 50 there.
            Assert.Equal("50", Cell(a, 0, 0));
            Assert.Equal("3 - Entretien", a.dataGridView1.Rows[1].HeaderCell.Value);
            Assert.Equal("0", Cell(a, 0, 1));
            Assert.Equal("50", Cell(a, 1, 2));
        }

        [Fact]
        public void EnterAmounts_TotalsRowsAndColumns_NonNumericBecomesZero()
        {
            Form1 f = Doc();
            Actualisation a = OpenAR(f);
            Click(a, "button1_Click_1");
            f.SaveFile(Path.GetTempFileName());
            // Saving clears the flag; the A/R edits below must set it again.
            Assert.False(Modified());
            a.dataGridView1[0, 0].Value = "100";
            a.dataGridView1[1, 0].Value = "7.5";
            a.dataGridView1[0, 1].Value = "20";
            Assert.True(Modified());
            // Row total 100 + 7.5 = 107.5, column total 100 + 20 = 120, grand total 127.5.
            Assert.Equal("107.5", Cell(a, 2, 0));
            Assert.Equal("120", Cell(a, 0, 2));
            Assert.Equal("127.5", Cell(a, 2, 2));
            a.Show();
            a.dataGridView1.CurrentCell = a.dataGridView1[1, 1];
            a.dataGridView1.BeginEdit(true);
            a.dataGridView1.EditingControl.Text = "abc";
            Assert.True(a.dataGridView1.EndEdit());
            // Non-numeric text, whether typed in the editor or set directly, ends up as "0", and
            // so does null; only 7.5 is left in the grand total.
            Assert.Equal("0", Cell(a, 1, 1));
            a.dataGridView1[0, 1].Value = "abc";
            Assert.Equal("0", Cell(a, 0, 1));
            a.dataGridView1[0, 0].Value = null;
            Assert.Equal("0", Cell(a, 0, 0));
            Assert.Equal("7.5", Cell(a, 2, 2));
            Assert.False(Form1.IsNumericF(""));
        }

        [Fact]
        public void AddAndRemoveColumns_AskBeforeRemovingAndNeverRemoveFirst()
        {
            Actualisation a = OpenAR(Doc());
            // With only A/R 1 present, no question is asked and no column is removed.
            Assert.Equal(0, Answer(() => Click(a, "button2_Click"), DialogResult.Yes));
            Assert.Equal(2, a.dataGridView1.ColumnCount);

            Click(a, "button1_Click_1");
            Assert.Equal("A/R 2", a.dataGridView1.Columns[1].HeaderText);
            Assert.Equal("TOTAL", a.dataGridView1.Columns[2].HeaderText);
            Assert.Equal("0", Cell(a, 1, 1));
            a.dataGridView1[1, 0].Value = "5";

            // No keeps all three columns. Yes removes A/R 2, so the 5 entered there drops out of
            // row 0's total.
            Assert.Equal(1, Answer(() => Click(a, "button2_Click"), DialogResult.No));
            Assert.Equal(3, a.dataGridView1.ColumnCount);
            Assert.Equal(1, Answer(() => Click(a, "button2_Click"), DialogResult.Yes));
            Assert.Equal(2, a.dataGridView1.ColumnCount);
            Assert.Equal("TOTAL", a.dataGridView1.Columns[1].HeaderText);
            Assert.Equal("0", Cell(a, 1, 0));
        }

        [Fact]
        public void WindowSize_GridFollowsAndManyColumnsOpenWider()
        {
            Form1 f = Doc();
            f.SaveFile(Path.GetTempFileName());
            Actualisation a = f.m_Actualisation;
            for (int i = 0; i < 6; i++)
                Click(a, "button1_Click_1");
            a.Show();
            // Six added columns make eight, and the window opens 845 wide for an 800-wide grid.
            // After resizing to 500 x 300, the grid keeps its 45-pixel horizontal and 100-pixel
            // vertical margins: 455 x 200.
            Assert.Equal(800, a.dataGridView1.Width);
            Assert.Equal(845, a.Width);
            a.Size = new Size(500, 300);
            Assert.Equal(455, a.dataGridView1.Width);
            Assert.Equal(200, a.dataGridView1.Height);
            a.Close();
        }

        static Rectangle Drawn(Actualisation a)
        {
            PreviewPrintController c = new PreviewPrintController();
            a.printDocument1.PrintController = c;
            a.printDocument1.Print();
            Bitmap b = (Bitmap)c.GetPreviewPageInfo()[0].Image;
            // Scans every second pixel and returns the box from the origin to the furthest dark
            // pixel, a measure of how large the page was drawn.
            int w = 0, h = 0;
            for (int x = 0; x < b.Width; x += 2)
                for (int y = 0; y < b.Height; y += 2)
                    if (b.GetPixel(x, y).GetBrightness() < 0.5f) { w = Math.Max(w, x); h = Math.Max(h, y); }
            return new Rectangle(0, 0, w, h);
        }

        [Fact]
        public void Print_FormatChoiceSetsPaperAndScale()
        {
            Form1 f = Doc();
            f.m_LC[0, 1].Value = null;
            Actualisation a = OpenAR(f);
            Format2 d = new Format2(a);
            Assert.True(((RadioButton)Get(d, "radioButton3")).Checked);
            Rectangle free = Drawn(a);
            Assert.True(free.Width > 100);

            ((RadioButton)Get(d, "radioButton1")).Checked = true;
            Click(d, "button1_Click");
            Assert.True(a.m_A4 && !a.m_A3 && !a.m_Free);
            Assert.Equal("A4", a.printDocument1.DefaultPageSettings.PaperSize.PaperName);
            Assert.True(a.printDocument1.DefaultPageSettings.Landscape);
            // A4 landscape draws the table more than half again wider; choosing Free again
            // restores portrait and exactly the first drawing.
            Assert.True(Drawn(a).Width > free.Width * 3 / 2);

            d = new Format2(a);
            ((RadioButton)Get(d, "radioButton3")).Checked = true;
            Click(d, "button1_Click");
            Assert.True(a.m_Free && !a.m_A3 && !a.m_A4);
            Assert.False(a.printDocument1.DefaultPageSettings.Landscape);
            Assert.Equal(free, Drawn(a));
        }

        [Fact]
        public void SaveAndOpen_RoundTripWithEmptyCell()
        {
            Form1 f = Doc();
            ((TextBox)Get(f, "textBox1")).Text = "ACME";
            f.m_LC[2, 1].Value = null;
            Actualisation a = OpenAR(f);
            Click(a, "button1_Click_1");
            a.dataGridView1[0, 0].Value = "100";
            a.dataGridView1[1, 1].Value = "7.5";
            string path = Path.GetTempFileName();
            f.SaveFile(path);
            // The empty amount of contract 2 is written as the line N.
            Assert.Contains("\r\nN\r\n", File.ReadAllText(path));

            Form1 g = new Form1();
            g.OpenFile(path);
            // GetCompanyName now reads g, the last form created.
            Assert.Equal("ACME", Form1.GetCompanyName());
            // Two contracts plus the new-row line; the N comes back as null.
            Assert.Equal(3, g.m_LC.RowCount);
            Assert.Equal("Gardiennage", g.m_LC[1, 1].Value);
            Assert.Null(g.m_LC[2, 1].Value);
            Actualisation b = OpenAR(g);
            Assert.Equal("A/R 2", b.dataGridView1.Columns[1].HeaderText);
            Assert.Equal(DataGridViewColumnSortMode.NotSortable, b.dataGridView1.Columns[1].SortMode);
            Assert.Equal("100", Cell(b, 0, 0));
            Assert.Equal("107.5", Cell(b, 2, 2));
            Assert.False(Modified());

            File.WriteAllText(path, "ACME\r\n2\r\n1");
            // A file that stops inside the contract cells fails to open; the file is then emptied.
            Assert.ThrowsAny<Exception>(() => g.OpenFile(path));
            File.WriteAllText(path, "");
        }

        [Fact]
        public void Closing_AsksToSaveOnlyAfterAChange()
        {
            Form1 f = Doc();
            f.Show();
            // Doc's rows set the flag, so closing asks. Yes opens the save dialog, whose Cancel
            // keeps the form open; the next close, answered No, disposes it.
            Assert.Equal(2, Answer(() => f.Close(), DialogResult.Yes, DialogResult.Cancel));
            Assert.False(f.IsDisposed);
            Assert.Equal(1, Answer(() => f.Close(), DialogResult.No));
            Assert.True(f.IsDisposed);

            f = Doc();
            f.SaveFile(Path.GetTempFileName());
            f.Show();
            // After saving, the flag is clear, so no question appears and the form closes.
            Assert.Equal(0, Answer(() => f.Close(), DialogResult.No));
            Assert.True(f.IsDisposed);
        }
    }
}
