using System;
using System.IO;
using System.IO.Ports;
using Xunit;
using CS2_Lights;

namespace CS2_Lights.Tests
{
    public class LightBoxTests
    {
        static readonly string lastKnownPortPath = AppDomain.CurrentDomain.BaseDirectory + "\\LastKnownPort.txt";

        [Fact]
        public void ConnectFindsTheBoxAndChecksItsDriverVersion()
        {
            // THE PROGRAM TRIES NO PORT, NOT EVEN THE LAST KNOWN ONE, WHERE THE MACHINE LISTS NONE
            bool portsListed = SerialPort.GetPortNames().Length > 0;
            using LightBoxStandIn box = new LightBoxStandIn();
            try
            {
                File.WriteAllText(lastKnownPortPath, box.PortName + "\n");
                // CLEARED SO THE CALL STARTS FROM THE NOT-CONNECTED STATE.
                UsbTransmitter.isConnectedFlag = 0;
                // 1 MEANS CONNECTED WITH A MATCHING DRIVER VERSION, AND 0 MEANS NO BOX FOUND.
                Assert.Equal(portsListed ? 1 : 0, UsbTransmitter.InitUsbConnectionPort());
                // ON SUCCESS THE PROGRAM REWRITES THE FILE WITHOUT THE TRAILING NEWLINE. WITH NO
                // PORTS LISTED THE FILE KEEPS WHAT WAS WRITTEN ABOVE.
                Assert.Equal(portsListed ? box.PortName : box.PortName + "\n", File.ReadAllText(lastKnownPortPath));

                // ANOTHER DRIVER VERSION ON THE BOX -> DRIVER UPDATE
                UsbTransmitter.mySerialPort.Close();
                box.Version = "1000";
                // 1000 DIFFERS FROM THE EXPECTED VERSION, WHICH GIVES 2.
                Assert.Equal(portsListed ? 2 : 0, UsbTransmitter.InitUsbConnectionPort());
            }
            finally
            {
                // CLOSED IN FINALLY SO THE NEXT TEST CAN OPEN ITS OWN BOX.
                UsbTransmitter.mySerialPort.Close();
            }
        }

        [Fact]
        public void UploadSendsTheSettingsAndWaitsForTheKey()
        {
            using LightBoxStandIn box = new LightBoxStandIn();
            try
            {
                File.WriteAllText(lastKnownPortPath, box.PortName);
                UsbTransmitter.isConnectedFlag = 0;
                if (UsbTransmitter.InitUsbConnectionPort() == 0) //NO PORT LISTED ON THIS MACHINE -> OPEN THE BOX AS CONNECT WOULD
                {
                    UsbTransmitter.mySerialPort.PortName = box.PortName;
                    UsbTransmitter.mySerialPort.Open();
                    // NO SEED FRAME WAS SENT, SO THE BOX IS GIVEN THE KEY THE PROGRAM WAITS FOR.
                    box.Key = UsbTransmitter.expectedReultString;
                }

                // HIGH, MID, LOW, OFF, IDLE RGB, MAIN LIGHT FEATURE, REACT FEATURE, AS Setup1 LAYS THEM OUT
                byte[] settings = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 0x04, 0x81 };
                // FALSE MEANS THE BOX ANSWERED WITH THE KEY.
                Assert.False(UsbTransmitter.SendProgramming(settings));
                // THE MID TRIPLE 4,5,6 IS NOT SENT: 2 HEADER BYTES, 14 SETTINGS AND 2 TRAILER
                // BYTES MAKE 18.
                Assert.Equal(new byte[] { 0xFF, 0xCC, 1, 2, 3, 7, 8, 9, 10, 11, 12, 13, 14, 15, 0x04, 0x81, 0x77, 0xFF }, box.Frames[^1]);

                box.AckProgramming = false;
                // A SILENT BOX GIVES TRUE.
                Assert.True(UsbTransmitter.SendProgramming(settings));
            }
            finally
            {
                UsbTransmitter.mySerialPort.Close();
            }
        }
    }
}
