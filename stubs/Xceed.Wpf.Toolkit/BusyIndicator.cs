// Stand-in for the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which no registry serves: a busy
// indicator and a message box that hands on to WPF's own.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// While busy, shows BusyContent over its content and blocks input to it.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
        private const string TemplateXaml =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' " +
            "xmlns:t='clr-namespace:Xceed.Wpf.Toolkit;assembly=Xceed.Wpf.Toolkit' TargetType='t:BusyIndicator'>" +
            "<Grid><ContentPresenter x:Name='content'/>" +
            "<Border x:Name='overlay' Background='#80FFFFFF' Visibility='Collapsed'>" +
            "<Border Background='White' BorderBrush='Gray' BorderThickness='1' Padding='16' HorizontalAlignment='Center' VerticalAlignment='Center'>" +
            "<ContentPresenter Content='{TemplateBinding BusyContent}'/></Border></Border></Grid>" +
            "<ControlTemplate.Triggers><Trigger Property='IsBusy' Value='True'>" +
            "<Setter TargetName='overlay' Property='Visibility' Value='Visible'/>" +
            "<Setter TargetName='content' Property='IsEnabled' Value='False'/>" +
            "</Trigger></ControlTemplate.Triggers></ControlTemplate>";

        /// <summary>
        /// The toolkit's control waits a DisplayAfter delay, a tenth of a second by default, before
        /// showing its busy content; here the trigger shows it as soon as IsBusy is true.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata("Please wait..."));

        public BusyIndicator()
        {
            Template = (ControlTemplate)XamlReader.Parse(TemplateXaml);
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Shows WPF's system message box, not the toolkit's styled window.
        /// </summary>
        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }
    }
}
