using System.Drawing;
using System.Windows.Forms;

namespace Tracker_UC
{
    /// <summary>
    /// A modal message window: the constructor shows it and returns once it is closed.
    /// </summary>
    public class NewMessageBox : Form
    {
        public NewMessageBox(string text, string caption, bool showCancel)
        {
            this.Text = caption;
            this.ClientSize = new Size(480, 240);
            this.StartPosition = FormStartPosition.CenterScreen;

            // A read-only text box, so a long message with its stack trace can be scrolled.
            TextBox body = new TextBox();
            body.Multiline = true;
            body.ReadOnly = true;
            body.ScrollBars = ScrollBars.Vertical;
            body.Dock = DockStyle.Fill;
            body.Text = text;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;

            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Visible = showCancel;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            this.Controls.Add(body);
            this.Controls.Add(buttons);
            this.AcceptButton = ok;
            this.ShowDialog();
        }
    }
}
