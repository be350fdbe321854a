/*
 * Keeps the light-box programming in one static store and turns it into a 17-byte packet: fifteen
 * colour bytes (high, mid, low, off and idle, each as R, G, B), then a main-feature bit mask and a
 * reaction bit mask. InitializeProgrammingSetting fills the store from a file in the application
 * directory, or from defaults, and sends it. The constructor paints the colour buttons and sets
 * the controls from that store. The colour pickers edit the store and re-enable Upload, and
 * changing high or low recomputes mid. Upload rebuilds the masks from the controls, raises
 * StartProgrammigSequence with a hex string, writes the file and sends the bytes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ColorPickerWPF;
using ColorPickerWPF.Code;
using System.Windows.Media;
using System.Windows.Threading;

namespace CS2_Lights.NVVM.View
{
    public partial class Setup1 : UserControl
    {
        /// <summary>
        /// The store is static, so its values outlive instances of the view and the static loader
        /// can fill it before any instance exists. Fields that are never set stay zero, which gives
        /// black buttons and cleared boxes.
        /// </summary>
        private static class myAllStats
        { 
            public static byte high_R;
            public static byte high_G;
            public static byte high_B;

            public static byte mid_R;
            public static byte mid_G;
            public static byte mid_B;

            public static byte low_R;
            public static byte low_G;
            public static byte low_B;

            public static byte off_R;
            public static byte off_G;
            public static byte off_B;

            public static byte idle_R;
            public static byte idle_G;
            public static byte idle_B;

            /// <summary>
            /// Bit 0 is health, bit 1 is armor and bit 2 is ammo clip, matching the radio buttons
            /// read in the constructor and written in Upload.
            /// </summary>
            public static byte mainLightFeature;
            /// <summary>
            /// Bits 0 to 7 map, in order, to ck_flash, ck_fire, ck_smoke, ck_kill, ck_hskill,
            /// ck_bomb, ck_timeout and ck_tbd.
            /// </summary>
            public static byte reactFeature;
        }

        /// <summary>
        /// Event is rised when programming of light box has been started.
        /// </summary>
        public static event EventHandler<string> StartProgrammigSequence;

        public Setup1()
        {
            InitializeComponent();

            //SET DEFAULT COLOUR FOR BACKGROUND COLLOR BUTTON BASED ON CURRENT PROGRAM CONFIGURATION
            bt_HighColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromRgb(myAllStats.high_R, myAllStats.high_G, myAllStats.high_B));
            // Unlike the other buttons, mid is drawn with alpha 127 (about half opaque), and
            // CalculateMidColor keeps that same alpha.
            bt_MidColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromArgb(127,myAllStats.mid_R, myAllStats.mid_G, myAllStats.mid_B));
            bt_LowColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromRgb(myAllStats.low_R, myAllStats.low_G, myAllStats.low_B));

            //SET WHAT RADIO BUTTON TO CHEKED BASED ON MAIN LIGH FEATURE CONFIGURATION
            bt_HealthButton.IsChecked = Convert.ToBoolean((myAllStats.mainLightFeature >> 0) & 0x01);
            // Example: a mainLightFeature of 0x05 (binary 101) checks health and ammo clip and
            // leaves armor unchecked.
            bt_ArmorButton.IsChecked = Convert.ToBoolean((myAllStats.mainLightFeature >> 1) & 0x01);
            bt_AmoClipButton.IsChecked = Convert.ToBoolean((myAllStats.mainLightFeature >> 2) & 0x01);
            
            //SET WHAT PROGRAMMING OF REACT FEATURE CONFIGURATION
            ck_flash.IsChecked =    Convert.ToBoolean((myAllStats.reactFeature>> 0) & 0x01);
            ck_fire.IsChecked =     Convert.ToBoolean((myAllStats.reactFeature >> 1) & 0x01);
            ck_smoke.IsChecked =    Convert.ToBoolean((myAllStats.reactFeature >> 2) & 0x01);
            ck_kill.IsChecked =     Convert.ToBoolean((myAllStats.reactFeature >> 3) & 0x01);
            ck_hskill.IsChecked =   Convert.ToBoolean((myAllStats.reactFeature >> 4) & 0x01);
            ck_bomb.IsChecked =     Convert.ToBoolean((myAllStats.reactFeature >> 5) & 0x01);
            ck_timeout.IsChecked =  Convert.ToBoolean((myAllStats.reactFeature >> 6) & 0x01);
            ck_tbd.IsChecked =      Convert.ToBoolean((myAllStats.reactFeature >> 7) & 0x01);

            //SET DEFAULT COLOUR FOR BACKGROUND COLLOR BUTTON BASED ON CURRENT PROGRAM CONFIGURATION
            bt_OffColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromRgb(myAllStats.off_R, myAllStats.off_G, myAllStats.off_B));
            bt_IdleColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromRgb(myAllStats.idle_R, myAllStats.idle_G, myAllStats.idle_B));
        }

        /// <summary>
        /// Method hanel/ custom setup 1 colors eand features setup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bt_HighColor_Click(object sender, RoutedEventArgs e)
        {
            //INITIAL HIGH COLOR BUYTTON
            System.Windows.Media.Color resultColor;
            if (!ColorPickerWindow.ShowDialog(out resultColor, ColorPickerDialogOptions.None)) return; //dialog cancelled -> keep the colour
            myAllStats.high_R = resultColor.R;
            myAllStats.high_G = resultColor.G;
            myAllStats.high_B = resultColor.B;
            // High and low are the two ends of the range, so mid is recomputed every time either
            // end changes.
            CalculateMidColor();
            bt_HighColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(myAllStats.high_R, myAllStats.high_G, myAllStats.high_B));
            // Any change re-arms Upload, which a successful send disables.
            bt_Upload.Content = "UPLOAD";
            bt_Upload.IsEnabled = true;
        }

        private void bt_LowColor_Click(object sender, RoutedEventArgs e)
        {
            //INITIAL LOW COLOR BUYTTON
            System.Windows.Media.Color resultColor;
            if (!ColorPickerWindow.ShowDialog(out resultColor, ColorPickerDialogOptions.None)) return; //dialog cancelled -> keep the colour
            myAllStats.low_R = resultColor.R;
            myAllStats.low_G = resultColor.G;
            myAllStats.low_B = resultColor.B;
            CalculateMidColor();
            bt_LowColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(myAllStats.low_R, myAllStats.low_G, myAllStats.low_B));
            bt_Upload.Content = "UPLOAD";
            bt_Upload.IsEnabled = true;
        }

        /// <summary>
        /// For each channel, takes the larger of high and low and subtracts half their difference
        /// using integer division, so an odd gap rounds the midpoint up. Example: high_R 0 and
        /// low_R 255 take the else branch, temp is 255 and mid_R is 255 - 127 = 128. Equal values
        /// give temp 0 and a mid equal to both. Subtracting from the larger value keeps every
        /// intermediate result in 0 to 255, so the byte casts never wrap.
        /// </summary>
        private void CalculateMidColor()
        {
            //INITINALIZE VARIABLES
            byte temp;

            //MID RED
            if (myAllStats.high_R > myAllStats.low_R)
            {
                temp = (byte)(myAllStats.high_R - myAllStats.low_R);
                myAllStats.mid_R = (byte)(myAllStats.high_R - (temp / 2));
            }
            else
            {
                temp = (byte)(myAllStats.low_R - myAllStats.high_R);
                myAllStats.mid_R = (byte)(myAllStats.low_R - (temp / 2));
            }

            //MID GREEN
            if (myAllStats.high_G > myAllStats.low_G)
            {
                temp = (byte)(myAllStats.high_G - myAllStats.low_G);
                myAllStats.mid_G = (byte)(myAllStats.high_G - (temp / 2));
            }
            else
            {
                temp = (byte)(myAllStats.low_G - myAllStats.high_G);
                myAllStats.mid_G = (byte)(myAllStats.low_G - (temp / 2));
            }

            //MID BLUE
            if (myAllStats.high_B > myAllStats.low_B)
            {
                temp = (byte)(myAllStats.high_B - myAllStats.low_B);
                myAllStats.mid_B = (byte)(myAllStats.high_B - (temp / 2));
            }
            else
            {
                temp = (byte)(myAllStats.low_B - myAllStats.high_B);
                myAllStats.mid_B = (byte)(myAllStats.low_B - (temp / 2));
            }

            //SET COLOUR FOR BACKGROUND COLLOR BUTTON
            bt_MidColor.Background = new SolidColorBrush(
                System.Windows.Media.Color.FromArgb(127, myAllStats.mid_R, myAllStats.mid_G, myAllStats.mid_B));
        }

        /// <summary>
        /// The masks are rebuilt from the controls here, so ticking a box changes the store only
        /// when Upload is pressed.
        /// </summary>
        private void bt_Upload_Click(object sender, RoutedEventArgs e)
        {
            //DISABLE THE BUYTTON WHEN PROGRAMMING
            bt_Upload.Content = "UPLOADING";
            bt_Upload.IsEnabled = false;
            AllowUIToUpdate();

            //PREPARTE MAIN LIGHT FEATURE DATA
            byte mainFeature_1 = Convert.ToByte(bt_HealthButton.IsChecked.Value);
            byte mainFeature_2 = Convert.ToByte(bt_ArmorButton.IsChecked.Value);
            byte mainFeature_3 = Convert.ToByte(bt_AmoClipButton.IsChecked.Value);
            // Example: with only armor checked, the mask is 0 | 1<<1 | 0 = 0x02.
            myAllStats.mainLightFeature = (byte)(mainFeature_1 | (mainFeature_2<<1) | (mainFeature_3<<2));

            //PREPARE REACT FEATURE DATA
            byte reactFeature_0 = Convert.ToByte(ck_flash.IsChecked.Value);
            byte reactFeature_1 = Convert.ToByte(ck_fire.IsChecked.Value);
            byte reactFeature_2 = Convert.ToByte(ck_smoke.IsChecked.Value);
            byte reactFeature_3 = Convert.ToByte(ck_kill.IsChecked.Value);
            byte reactFeature_4 = Convert.ToByte(ck_hskill.IsChecked.Value);
            byte reactFeature_5 = Convert.ToByte(ck_bomb.IsChecked.Value);
            byte reactFeature_6 = Convert.ToByte(ck_timeout.IsChecked.Value);
            byte reactFeature_7 = Convert.ToByte(ck_tbd.IsChecked.Value);
            // Example: with flash and kill checked, the mask is 1 | 1<<3 = 0x09.
            myAllStats.reactFeature = (byte)(reactFeature_0 | (reactFeature_1 << 1) | (reactFeature_2 << 2) | (reactFeature_3 << 3)|
                (reactFeature_4 << 4) | (reactFeature_5 << 5)| (reactFeature_6 << 6)| (reactFeature_7 << 7));

            //SORT PROGRAMING DATA AND SEND TO DRIVER
            byte[] bytes_to_send =
            {
                myAllStats.high_R, myAllStats.high_G, myAllStats.high_B,
                myAllStats.mid_R, myAllStats.mid_G, myAllStats.mid_B,
                myAllStats.low_R, myAllStats.low_G, myAllStats.low_B,
                myAllStats.off_R, myAllStats.off_G, myAllStats.off_B,
                myAllStats.idle_R, myAllStats.idle_G, myAllStats.idle_B,
                myAllStats.mainLightFeature,
                myAllStats.reactFeature
            };
            // BitConverter.ToString gives uppercase hex pairs joined by hyphens, such as
            // 00-FF-00-..., and subscribers get this string before the file is written or the
            // bytes are sent.
            string programmingDataHex = BitConverter.ToString(bytes_to_send);
            //EVENT FOR PROGRAMMING SEQUENCE
            StartProgrammigSequence?.Invoke(this, programmingDataHex);
            // The file holds the raw 17 bytes, not text. InitializeProgrammingSetting reads them
            // back at the same offsets, so the field order in this array and in the loader must
            // stay identical.
            File.WriteAllBytes(AppDomain.CurrentDomain.BaseDirectory + @"\ProgrammingData.txt", bytes_to_send); //save data locally on hard disl 
            bool noAckReceivedFlag = UsbTransmitter.SendProgramming(bytes_to_send); //send data

            //MARK THE BUTTON WHEN PROGRAMMING DONE, ELSE LET THE USER UPLOAD AGAIN
            bt_Upload.Content = noAckReceivedFlag ? "UPLOAD" : "UPLOADED";
            bt_Upload.IsEnabled = noAckReceivedFlag;
        }

        /// <summary>
        /// This is the same dispatcher flush as in HomeView, and it lets UPLOADING and the disabled
        /// button render before the synchronous work that follows.
        /// </summary>
        private void AllowUIToUpdate()
        {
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
        /// Static, so HomeView can call it before any Setup1 exists. Any read failure goes to the
        /// catch, including a missing file or one shorter than 17 bytes (index out of range). The
        /// catch overwrites every field, so partly read values never mix with the defaults. The
        /// bytes are sent whether they came from the file or from the defaults, and the send result
        /// is ignored here.
        /// </summary>
        public static void InitializeProgrammingSetting()
        {
            //INITIALISE DEFAULT VALUE
            try
            {
                byte[] init_array = File.ReadAllBytes(AppDomain.CurrentDomain.BaseDirectory + @"\ProgrammingData.txt");
                myAllStats.high_R = init_array[0];
                myAllStats.high_G = init_array[1];
                myAllStats.high_B = init_array[2];

                myAllStats.mid_R = init_array[3];
                myAllStats.mid_G = init_array[4];
                myAllStats.mid_B = init_array[5];

                myAllStats.low_R = init_array[6];
                myAllStats.low_G = init_array[7];
                myAllStats.low_B = init_array[8];

                myAllStats.off_R = init_array[9];
                myAllStats.off_G = init_array[10];
                myAllStats.off_B = init_array[11];

                myAllStats.idle_R = init_array[12];
                myAllStats.idle_G = init_array[13];
                myAllStats.idle_B = init_array[14];

                myAllStats.mainLightFeature = init_array[15];
                myAllStats.reactFeature = init_array[16];
            }
            catch //main programming as initiali
            {
                //INITIAL VALUE -> ONLY IF READING FROM HDD WAS THIS
                myAllStats.high_R = 0x00;
                myAllStats.high_G = 0xFF;
                myAllStats.high_B = 0x00;

                // 0x7F per channel sits between the default high (green) and low (red), the same
                // rounding CalculateMidColor would give from those ends only if rounded down.
                myAllStats.mid_R = 0x7F;
                myAllStats.mid_G = 0x7F;
                myAllStats.mid_B = 0x00;

                myAllStats.low_R = 0xFF;
                myAllStats.low_G = 0x00;
                myAllStats.low_B = 0x00;

                // Off defaults to white and idle to mid grey.
                myAllStats.off_R = 0xFF;
                myAllStats.off_G = 0xFF;
                myAllStats.off_B = 0xFF;

                myAllStats.idle_R = 0x7F;
                myAllStats.idle_G = 0x7F;
                myAllStats.idle_B = 0x7F;

                // 0x01 sets only bit 0, the health radio button, and no reaction bits are set.
                myAllStats.mainLightFeature = 0x01;
                myAllStats.reactFeature = 0x00;
            }

            //SEND DATA TO DRIVER
            byte[] bytes_to_send =
            {
                myAllStats.high_R, myAllStats.high_G, myAllStats.high_B,
                myAllStats.mid_R, myAllStats.mid_G, myAllStats.mid_B,
                myAllStats.low_R, myAllStats.low_G, myAllStats.low_B,
                myAllStats.off_R, myAllStats.off_G, myAllStats.off_B,
                myAllStats.idle_R, myAllStats.idle_G, myAllStats.idle_B,
                myAllStats.mainLightFeature,
                myAllStats.reactFeature
            };
            UsbTransmitter.SendProgramming(bytes_to_send);
        }

        /// <summary>
        /// Re-arms Upload without touching the store; the masks are read from the controls when
        /// Upload runs.
        /// </summary>
        private void bt_Setup1_Universal_Click(object sender, RoutedEventArgs e)
        {
            //ENABLE THE PROGRAMING
            bt_Upload.Content = "UPLOAD";
            bt_Upload.IsEnabled = true;
        }

        private void bt_OffColor_Click(object sender, RoutedEventArgs e)
        {
            //INITIAL OFF COLOR BUYTTON
            System.Windows.Media.Color resultColor;
            if (!ColorPickerWindow.ShowDialog(out resultColor, ColorPickerDialogOptions.None)) return; //dialog cancelled -> keep the colour
            myAllStats.off_R = resultColor.R;
            myAllStats.off_G = resultColor.G;
            myAllStats.off_B = resultColor.B;
            // Off is independent of the high/low pair, so mid is not recalculated here.
            bt_OffColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(myAllStats.off_R, myAllStats.off_G, myAllStats.off_B));
            bt_Upload.Content = "UPLOAD";
            bt_Upload.IsEnabled = true;
        }

        private void bt_IdleColor_Click(object sender, RoutedEventArgs e)
        {
            //INITIAL IDLE COLOR BUYTTON
            System.Windows.Media.Color resultColor;
            if (!ColorPickerWindow.ShowDialog(out resultColor, ColorPickerDialogOptions.None)) return; //dialog cancelled -> keep the colour
            myAllStats.idle_R = resultColor.R;
            myAllStats.idle_G = resultColor.G;
            myAllStats.idle_B = resultColor.B;
            // Idle is also outside the high/low range, so mid stays unchanged.
            bt_IdleColor.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(myAllStats.idle_R, myAllStats.idle_G, myAllStats.idle_B));
            bt_Upload.Content = "UPLOAD";
            bt_Upload.IsEnabled = true;
        }
    }
}
