using System.Windows;

namespace Net.PelriNex {
    /// <summary>
    /// Interaction logic for App.xaml.
    /// </summary>
    public partial class App : Application {

    }
}
