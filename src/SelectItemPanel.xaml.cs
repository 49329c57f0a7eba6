/*
 * Code-behind for the item selection panel. It ties the size slider's enabled state to the media
 * list's item count and turns slider moves into square child sizes for the list. It also lets
 * callers switch the select-all check box on or off.
 */
using Cyrofen.FensaVik.PluginCommon;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using Cyrofen.FensaVik.MediaImporter;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Interaction logic for SelectItemPanel.xaml
    /// SelectItemPanel View
    /// </summary>
    public partial class SelectItemPanel : UserControl
    {
        public SelectItemPanel()
        {
            InitializeComponent();
            // The source is the live Items collection, so IsEnabled follows Count as items are
            // added or removed.
            Binding binding = new Binding("Count");
            binding.Source = this.MediaListBox.Items;
            this.ResizeSlider.SetBinding(Slider.IsEnabledProperty, binding);

            ResizeSlider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ResizeSlider_ValueChanged);
        }

        void ResizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dWidth = e.NewValue;
            // Children are always square: a slider value of 120 gives a child size of 120 by 120.
            double dHeight = dWidth * 1.0;
            this.MediaListBox.ChildSize = new System.Windows.Size(dWidth, dHeight);
        }

        public void EnableControl(bool bIsEnable)
        {
            // Only the select-all check box is affected; the list and slider keep their state.
            SelectAllCheckBox.IsEnabled = bIsEnable;
        }
    }

}
