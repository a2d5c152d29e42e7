/*
 * Empty form titled Log, set up only by its designer layout.
 */
using System.Windows.Forms;

namespace J2kViewer.NET
{
    public partial class LogForm : Form
    {
        public LogForm()
        {
            InitializeComponent();
        }
    }
}
