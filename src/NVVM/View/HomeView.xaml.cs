/*
 * Runs the home screen's connect button: it asks the USB transmitter to open a port and branches
 * on the code it returns. Code 1 sets a shared static flag, enables the first setup button on the
 * main window, sends the saved programming to the box and starts the cyclic loop. Code 2 flashes a
 * hex file onto a Nano R3 board over the port the transmitter holds. Any other code resets the
 * button for another try. The static flag lets later instances of this view open in the connected
 * state.
 */
using System;
using System.Linq;
using System.Windows;
using ArduinoUploader;
using ArduinoUploader.Hardware;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CS2_Lights.NVVM.View
{
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
            // A new instance created after a successful connect reads the static flag and shows
            // the connected state instead of an active connect button.
            if (HomeViewFlags.afterConnectionFlag) AfterConnectionMainView();
        }

        private void bt_Connect_Click(object sender, RoutedEventArgs e)
        {
            lb_Home.Content = "Please wait! This can take up to 1 minute!";
            bt_Connect.IsEnabled = false;
            // Flushes the dispatcher so the wait message and the disabled button are drawn before
            // the call below runs on the UI thread.
            AllowUIToUpdate();

            int connectionState = UsbTransmitter.InitUsbConnectionPort();

            // CASE CONNECTION OK
            if (connectionState == 1)
            {
                bt_Connect.Content = "CONNECTED";
                lb_Home.Content = "Connection successfull!\n              GLHF!";
                HomeViewFlags.afterConnectionFlag = true;
                MainWindow pMainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                pMainWindow.bt_HM_Setup1.IsEnabled = true; //Enable the first setups button
                pMainWindow.bt_HM_Setup1.ToolTip = "Setup the main light feature";
                // Loads the saved settings into Setup1's static fields and sends them before
                // StartCyclicMain is called; Setup1's constructor later reads those same fields.
                CS2_Lights.NVVM.View.Setup1.InitializeProgrammingSetting(); //Read programming setting from hard disk and send it to driver box
                MainBodyApp.StartCyclicMain(); //start adruino app comunication
            }
            // CASE CONNECTION FAILD DUE TO OLD DRIVER -> UPDATE DRIVER
            else if (connectionState == 2)
            {
                // Flashes the file in the Driver folder of the application directory, using the
                // port name the transmitter already resolved.
                var uploader = new ArduinoSketchUploader(
                    new ArduinoSketchUploaderOptions()
                    {
                        FileName = AppDomain.CurrentDomain.BaseDirectory + @"Driver\Driver_CS2.ino.hex",
                        PortName = UsbTransmitter.mySerialPort.PortName,
                        ArduinoModel = ArduinoModel.NanoR3
                    });

                //DRIVER UPDATE
                lb_Home.Content = "CS 2 Lights box driver is updating\n            Please wait!";
                bt_Connect.IsEnabled = false;
                AllowUIToUpdate();
                try
                {
                    uploader.UploadSketch();
                    lb_Home.Content = "All drivers are updated!\n You can connect now!";
                }
                catch //port busy or box unplugged -> let the user try again
                {
                    lb_Home.Content = "Driver update failed\nPlease try again!";
                }
                // The button is re-enabled on both success and failure, so pressing it again
                // reruns the whole connection check.
                bt_Connect.IsEnabled = true;
            }
            // CASE CONNECTION FAILD DUE TO OTHER REASONS -> TRY AGAIN
            else
            {
                bt_Connect.Content = "CONNECT";
                lb_Home.Content = "Couldn't connect\nPlease try again!";
                bt_Connect.IsEnabled = true;
            }
        }
        private void AllowUIToUpdate()
        {
            // Pushes a nested dispatcher frame that ends once a Render-priority callback runs, so
            // queued layout and render work ahead of it is processed. The Background-priority
            // Invoke then drains lower-priority items as well. Without this, content set just
            // before a long synchronous call would not appear until the handler returns.
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, new DispatcherOperationCallback(delegate (object parameter)
            {
                frame.Continue = false;
                return null;
            }), null);
            Dispatcher.PushFrame(frame);

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        /// <summary>
        /// Shows the same connected state as a code 1 result, without reconnecting.
        /// </summary>
        private void AfterConnectionMainView()
        {
            bt_Connect.IsEnabled = false; //disable the connect button
            bt_Connect.Content = "CONNECTED";
            lb_Home.Content = "Connection successfull!\n              GLHF!";
        }
    }
}
