using System.Windows.Forms;

namespace RenvaNor
{
    /// <summary>
    /// The main window, captioned with the tool's name and version; closing it ends
    /// Application.Run in Program.Main.
    /// </summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            this.Text = Program.mt_name;
        }
    }
}
