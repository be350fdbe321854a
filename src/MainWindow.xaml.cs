/*
 * Code-behind for the main window. Checking a menu button swaps the view shown in cc_View,
 * pressing the left button on the border drags the window, and both exit paths kill every process
 * named CS2_Lights_Extractor_ToFile before ending the app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace CS2_Lights
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            NVVM.View.Setup1.StartProgrammigSequence += Setup1_StartProgrammigSequence;
        }

        private void Setup1_StartProgrammigSequence(object sender, string Data)
        {

        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void bt_HM_Home_Checked(object sender, RoutedEventArgs e)
        {
            cc_View.Content = new NVVM.View.HomeView();
        }

        private void bt_HM_Setup1_Checked(object sender, RoutedEventArgs e)
        {
            cc_View.Content = new NVVM.View.Setup1();
        }

        private void bt_exit_Click(object sender, RoutedEventArgs e)
        {
            Process[] cs2LightsExtractProcess = Process.GetProcessesByName("CS2_Lights_Extractor_ToFile");

            foreach (Process process in cs2LightsExtractProcess)
            {
                process.Kill();
            }

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Static so UsbTransmitter can call it when a serial write fails. Environment.Exit ends
        /// the process at once, while the exit button uses the WPF Shutdown path.
        /// </summary>
        public static void AutoExit_Click()
        {
            Process[] cs2LightsExtractProcess = Process.GetProcessesByName("CS2_Lights_Extractor_ToFile");

            foreach (Process process in cs2LightsExtractProcess)
            {
                process.Kill();
            }

            Environment.Exit(0);
        }
    }
}
