/*
 * A form whose constructor does nothing but call InitializeComponent.
 */
using System.Windows.Forms;

namespace sytevik
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
