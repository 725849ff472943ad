using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Renvaren.Controls.SmartGrid;

namespace SmartGridExample
{
    // A form with a SmartGrid showing a DataTable: a text, a number and a bool column, all
    // editable (click a text or number cell and type, Return ends the edit; click a check box
    // to toggle it). The headers use the Vista style. Edits are written into the DataTable and
    // printed.
    static class Program
    {
        [STAThread]
        static void Main()
        {
            DataTable table = new DataTable("Stock");
            table.Columns.Add("Item", typeof(string));
            table.Columns.Add("Quantity", typeof(int));
            table.Columns.Add("Ordered", typeof(bool));
            table.Rows.Add("Apples", 12, true);
            table.Rows.Add("Pears", 7, false);
            table.Rows.Add("Plums", 30, false);
            table.Rows.Add("Cherries, a long name that does not fit", 4, true);
            table.Rows.Add("Oranges", 0, false);
            table.ColumnChanged += (s, e) =>
                Console.WriteLine("{0}[{1}] = {2}", e.Row["Item"], e.Column.ColumnName, e.ProposedValue);

            SmartGrid grid = new SmartGrid();
            grid.Dock = DockStyle.Fill;
            grid.HeaderVistaStyle = true;
            grid.ShowToolTips = true;
            grid.KeyNavigation = true;
            grid.Columns.Add(new Column { Width = 140, HeaderText = "Item", DataMember = "Item", CellEdit = CellEditType.TextBox, EditMode = EditMode.OnEnter });
            grid.Columns.Add(new Column { Width = 70, HeaderText = "Quantity", DataMember = "Quantity", CellEdit = CellEditType.TextBox, EditMode = EditMode.OnEnter, Alignment = Alignment.TopRight });
            grid.Columns.Add(new Column { Width = 60, HeaderText = "Ordered", DataMember = "Ordered", CellEdit = CellEditType.CheckBox, EditMode = EditMode.OnEnter, Alignment = Alignment.MiddleCenter });

            Form form = new Form();
            form.Text = "SmartGrid example";
            form.ClientSize = new Size(300, 160);
            form.Controls.Add(grid);
            grid.DataSource = table;
            Application.Run(form);
        }
    }
}
