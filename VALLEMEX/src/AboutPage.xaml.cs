/*
 * A page that only loads its XAML markup and adds no logic.
 */
using Windows.UI.Xaml.Controls;

namespace VALLEMEX
{
    public sealed partial class AboutPage : Page
    {
        public AboutPage()
        {
            this.InitializeComponent();
        }
    }
}
