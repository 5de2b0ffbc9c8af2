using System.Windows.Controls;

namespace iSMP3Configurator.View
{
    /// <summary>
    /// Interaction logic for TCPCommandsView.xaml
    /// </summary>
    public partial class TCPCommandsView : UserControl
    {
        public TCPCommandsView()
        {
            InitializeComponent();
        }
    }
}
