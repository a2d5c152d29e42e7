using System.Windows.Forms;

namespace J2kViewer.NET
{
    public partial class ImagePropertiesForm : Form
    {
        public ImagePropertiesForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The two-column list of image properties
        /// </summary>
        public ListView List
        {
            get { return listViewProperties; }
        }
    }
}
