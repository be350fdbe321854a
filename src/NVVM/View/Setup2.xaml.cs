using System.Windows;
using System.Windows.Controls;

namespace CS2_Lights.NVVM.View
{
    /// <summary>
    /// Interaction logic for setup2.xaml
    /// </summary>
    public partial class Setup2 : UserControl
    {
        /// <summary>
        /// No setup logic here; only the XAML content is loaded.
        /// </summary>
        public Setup2()
        {
            InitializeComponent();
        }
    }
}
