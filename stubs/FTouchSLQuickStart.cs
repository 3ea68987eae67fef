/*
 * Stand-in for the FTouchSL Quick Start Guide (FTouchSLQuickStart.exe), which the settings
 * program opens from its menu: a plain window that says what it stands in for.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

static class QuickStart
{
    [STAThread]
    static void Main()
    {
        Form form = new Form();
        form.Text = "FTouchSL Quick Start Guide";
        form.ClientSize = new Size(240, 160);

        Label label = new Label();
        label.Text = "This window stands in for the FTouchSL Quick Start Guide.";
        label.Dock = DockStyle.Fill;
        label.TextAlign = ContentAlignment.MiddleCenter;
        form.Controls.Add(label);

        Application.Run(form);
    }
}
