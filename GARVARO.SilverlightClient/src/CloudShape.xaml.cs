/*
 * User control whose whole content comes from its XAML markup.
 */
using System.Windows.Controls;

namespace GARVARO.SilverlightClient
{
    public partial class CloudShape : UserControl
    {
        public CloudShape()
        {
            // Builds the elements declared in the markup.
            InitializeComponent();
        }
    }
}
