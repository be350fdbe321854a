// STAND-IN FOR THE ColorPickerWPF PACKAGE (NOT SERVED HERE): A SMALL MODAL WINDOW
// in which the user types a colour (#RRGGBB or a colour name) and confirms with OK.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ColorPickerWPF.Code;

namespace ColorPickerWPF.Code
{
    public enum ColorPickerDialogOptions
    {
        None
    }
}

namespace ColorPickerWPF
{
    public class ColorPickerWindow : Window
    {
        private readonly TextBox myColorText = new TextBox();
        private Color myColor;

        private ColorPickerWindow()
        {
            Title = "Colour: #RRGGBB or a name";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Button myOkButton = new Button { Content = "OK", IsDefault = true };
            myOkButton.Click += bt_Ok_Click;

            StackPanel myPanel = new StackPanel { Margin = new Thickness(10), MinWidth = 200 };
            myPanel.Children.Add(myColorText);
            myPanel.Children.Add(myOkButton);
            Content = myPanel;
        }

        private void bt_Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                myColor = (Color)ColorConverter.ConvertFromString(myColorText.Text);
                DialogResult = true;
            }
            catch (FormatException)
            {
                myColorText.SelectAll(); //NOT A COLOUR -> LET THE USER TYPE AGAIN
            }
        }

        public static bool ShowDialog(out Color color, ColorPickerDialogOptions options)
        {
            ColorPickerWindow myWindow = new ColorPickerWindow();
            bool myResult = myWindow.ShowDialog() == true;
            color = myWindow.myColor;
            return myResult;
        }
    }
}
