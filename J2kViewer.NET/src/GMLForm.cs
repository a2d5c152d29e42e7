using System.Windows.Forms;

namespace J2kViewer.NET
{
    public partial class GMLForm : Form
    {
        public GMLForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The GML text shown in the window
        /// </summary>
        public string Content
        {
            get { return textBoxGML.Text; }
            set
            {
                textBoxGML.Text = value;
                textBoxGML.Select(0, 0);
            }
        }
    }
}
