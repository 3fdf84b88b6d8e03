/*
 * Main window code-behind; WindowManager pairs it with ShellViewModel and sets its DataContext.
 */
using System.Windows;

namespace SMART.GeometryExtractor.Views
{
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
