using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives the desktop forms in this process (Windows Forms needs an X display: DISPLAY). The
    /// forms' tests share one collection, so one form is open at a time.
    /// </summary>
    public static class FormDriver
    {
        public static T Find<T>(Control pForm, string pName) where T : Control
        {
            return (T)pForm.Controls.Find(pName, true).Single();
        }

        /// <summary>
        /// A click on a grid cell, as the grid raises it.
        /// </summary>
        public static void ClickCell(DataGridView pGrid, int pCol, int pRow)
        {
            pGrid.CurrentCell = pGrid.Rows[pRow].Cells[pCol];
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pGrid, new object[] { new DataGridViewCellEventArgs(pCol, pRow) });
        }

        /// <summary>
        /// A left mouse click in the middle of a grid cell, as the mouse sends it to the grid: the
        /// button down (WM_LBUTTONDOWN) and up (WM_LBUTTONUP).
        /// </summary>
        public static void MouseClickCell(DataGridView pGrid, int pCol, int pRow)
        {
            Rectangle lCell = pGrid.GetCellDisplayRectangle(pCol, pRow, false);
            IntPtr lAt = (IntPtr)((lCell.Y + lCell.Height / 2) << 16 | (lCell.X + lCell.Width / 2));
            foreach (int lMessage in new[] { 0x201, 0x202 })
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pGrid, new object[] { Message.Create(pGrid.Handle, lMessage, (IntPtr)(lMessage == 0x201 ? 1 : 0), lAt) });
        }

        /// <summary>
        /// Clicks pButton; each message box it opens meanwhile is answered by its button pAnswers[i].
        /// </summary>
        public static void Click(Button pButton, params DialogResult[] pAnswers)
        {
            Do(pButton.PerformClick, pAnswers);
        }

        /// <summary>
        /// Runs pAction; each message box it opens meanwhile is answered by its button pAnswers[i].
        /// </summary>
        public static void Do(Action pAction, params DialogResult[] pAnswers)
        {
            int lAnswered = 0;
            using (Timer lTimer = new Timer { Interval = 100 })
            {
                lTimer.Tick += (s, e) =>
                {
                    Form lBox = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (lBox != null && lAnswered < pAnswers.Length)
                        lBox.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == pAnswers[lAnswered++].ToString()).PerformClick();
                };
                lTimer.Start();
                pAction();
                Application.DoEvents();
            }
            if (lAnswered != pAnswers.Length)
                throw new Exception(lAnswered + " of " + pAnswers.Length + " message boxes came");
        }

        /// <summary>
        /// Clicks pButton and gives the workbook that it saved, as the console says ("Workbook saved to …").
        /// </summary>
        public static string ClickForWorkbook(Button pButton)
        {
            TextWriter lOut = Console.Out;
            StringWriter lCapture = new StringWriter();
            Console.SetOut(lCapture);
            try
            {
                Click(pButton);
            }
            finally
            {
                Console.SetOut(lOut);
            }
            return lCapture.ToString().Split('\n').Single(l => l.StartsWith("Workbook saved to ")).Substring("Workbook saved to ".Length).Trim();
        }
    }
}
