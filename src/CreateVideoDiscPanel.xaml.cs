/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Cyrofen.FensaVik.DeviceIOWrapper;
namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class CreateVideoDiscPanel : UserControl
    {
        public CreateVideoDiscPanel()
        {
            InitializeComponent();

        }
    }
}
