/*
 * Manages the serial link to the light device. InitUsbConnectionPort finds the device with a
 * challenge: it sends an 8-byte seed frame and accepts a port whose reply line is the key derived
 * from that seed followed by SW_VERSION, trying the port saved in LastKnownPort.txt first.
 * ExportDataToUsb then writes a 15-byte status frame on every tick, and SendProgramming writes an
 * 18-byte frame and waits for the same key as acknowledgement. The port, seed frame, key and
 * isConnectedFlag are static and shared by all of these methods.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Ports;

namespace CS2_Lights
{
    class UsbTransmitter
    {
        public static string randomSeedString;
        public static string expectedReultString;
        public static SerialPort mySerialPort = new SerialPort();
        public static byte[] byteArrSeed = new byte[8];
        /// <summary>
        /// 0 means no device, 1 means key and version matched, and 2 means the key matched but the
        /// version differed; the value is never reset to 0 here.
        /// </summary>
        public static int isConnectedFlag = 0;

        public static string SW_VERSION = "1001";

        /// <summary>
        /// Returns isConnectedFlag. The key is regenerated on each call, so SendProgramming
        /// afterwards accepts only the new one.
        /// </summary>
        public static int InitUsbConnectionPort()
        {
            mySerialPort.BaudRate = 9600;
            mySerialPort.Parity = Parity.None;
            mySerialPort.Handshake = Handshake.None;
            mySerialPort.ReadTimeout = 300;
            mySerialPort.WriteTimeout = 300;
            GenerateSeedAndKey();

            string[] ports = SerialPort.GetPortNames();
            if (ports.Length > 0)
            {
                try
                {
                    StreamReader myFileReader = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "\\LastKnownPort.txt");
                    string tempString = myFileReader.ReadLine();
                    myFileReader.Close();

                    // A missing file or an invalid port name throws, and the catch below moves on
                    // to the full scan.
                    mySerialPort.PortName = tempString;
                    CheckCurrentPort();
                }
                catch
                {


                }
                // Only a flag still at 0 triggers the scan, so a 2 from the last known port ends
                // the search there.
                if (isConnectedFlag == 0)
                {
                    // Closed first because PortName cannot be changed while the port is open.
                    mySerialPort.Dispose();
                    mySerialPort.Close();

                    // Stops at the first port that yields 1. A port that yields 2 has closed
                    // itself and the scan goes on, so 2 is returned only when no later port
                    // matches fully.
                    foreach (string port in ports)
                    {
                        mySerialPort.PortName = port;
                        CheckCurrentPort();

                        if (isConnectedFlag == 1)
                        {
                            break;
                        }

                        mySerialPort.Dispose();
                        mySerialPort.Close();
                    }
                }
            }
            else
            {

            }

            return isConnectedFlag;
        }

        static void GenerateSeedAndKey()
        {
            Random myRandomNumGenerator = new Random();
            int intSeed;
            byte[] intSeedByteArr;
            uint expectedReult;
            int rotLevel;

            // Next excludes its upper bound, so the seed runs from 0 to Int32.MaxValue - 1. Its
            // four bytes enter the frame in BitConverter's machine byte order.
            intSeed = myRandomNumGenerator.Next(0, Int32.MaxValue);
            intSeedByteArr = BitConverter.GetBytes(intSeed);

            byteArrSeed[0] = 0xFF;
            byteArrSeed[1] = 0xBB;
            byteArrSeed[2] = intSeedByteArr[0];
            byteArrSeed[3] = intSeedByteArr[1];
            byteArrSeed[4] = intSeedByteArr[2];
            byteArrSeed[5] = intSeedByteArr[3];
            byteArrSeed[6] = 0x66;
            byteArrSeed[7] = 0xFF;

            randomSeedString = intSeed.ToString();

            // Traced for seed 0: the mask gives 0, adding 7777 gives 7777, and its low four bits
            // are 1, so rotLevel is 2 and 7777 >> 2 = 1944, expected back as the text "1944".
            expectedReult = (uint)(intSeed & 0x0EDADCEF);
            expectedReult += 7777;
            rotLevel = (int)((expectedReult & 0x0F) + 1);
            expectedReult = expectedReult >> rotLevel;

            expectedReultString = expectedReult.ToString();
        }

        /// <summary>
        /// Tries up to three reads with a 300 ms timeout each. A reply such as "19441001", for key
        /// 1944 and version 1001, is split into its last four characters and the rest.
        /// </summary>
        static void CheckCurrentPort()
        {
            string tempString;
            string receivedDataGCID;
            string receivedVersionID;
            int retryCntr = 0;

            // Failure to open the port or to write the first challenge is swallowed and leaves the
            // flag unchanged.
            try
            {
                if (!mySerialPort.IsOpen)
                {
                    mySerialPort.Open();
                }

                mySerialPort.Write(byteArrSeed, 0, byteArrSeed.Length);

                while (retryCntr < 3)
                {
                    try
                    {
                        tempString = mySerialPort.ReadLine();

                        // A line shorter than four characters makes Substring throw. Like a
                        // timeout, this reaches the inner catch, which resends the challenge and
                        // uses up a try. A wrong key also uses up a try, but without a resend.
                        receivedDataGCID = tempString.Substring(0, tempString.Length - 4);
                        receivedVersionID = tempString.Substring(tempString.Length - 4, 4);

                        if (tempString.Length > 0)
                        {
                            if (String.Compare(expectedReultString, receivedDataGCID) == 0)
                            {
                                if (String.Compare(SW_VERSION, receivedVersionID) == 0)
                                {
                                    isConnectedFlag = 1;
                                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\LastKnownPort.txt", mySerialPort.PortName);
                                }
                                else
                                {
                                    // The key matches but the version differs: the port is still
                                    // saved as last known, the flag ends at 2, and the port is
                                    // closed.
                                    isConnectedFlag = 1;
                                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "\\LastKnownPort.txt", mySerialPort.PortName);
                                    isConnectedFlag = 2;
                                    mySerialPort.Dispose();
                                    mySerialPort.Close();
                                }

                                break;
                            }
                        }
                    }
                    catch
                    {
                        mySerialPort.Write(byteArrSeed, 0, byteArrSeed.Length);
                    }

                    retryCntr++;
                }

            }
            catch
            {


            }
        }

        /// <summary>
        /// Returns true when no acknowledgement came and false on success. inputArray needs at
        /// least 17 elements; bytes 3 to 5 are skipped, leaving 14 data bytes between the FF CC
        /// header and the 77 FF trailer. The first write is outside any try, so a failure there
        /// reaches the caller.
        /// </summary>
        public static bool SendProgramming(byte[] inputArray)
        {
            bool noAckReceivedFlag = true;
            byte[] byteArrProgramming = new byte[18];
            int retryCntr = 0;
            string tempString;

            byteArrProgramming[0] = 0xFF;
            byteArrProgramming[1] = 0xCC;
            byteArrProgramming[2] = inputArray[0];
            byteArrProgramming[3] = inputArray[1];
            byteArrProgramming[4] = inputArray[2];
            byteArrProgramming[5] = inputArray[6];
            byteArrProgramming[6] = inputArray[7];
            byteArrProgramming[7] = inputArray[8];
            byteArrProgramming[8] = inputArray[9];
            byteArrProgramming[9] = inputArray[10];
            byteArrProgramming[10] = inputArray[11];
            byteArrProgramming[11] = inputArray[12];
            byteArrProgramming[12] = inputArray[13];
            byteArrProgramming[13] = inputArray[14];
            byteArrProgramming[14] = inputArray[15];
            byteArrProgramming[15] = inputArray[16];
            byteArrProgramming[16] = 0x77;
            byteArrProgramming[17] = 0xFF;

            mySerialPort.Write(byteArrProgramming, 0, byteArrProgramming.Length);
            while (retryCntr < 10)
            {
                try
                {
                    tempString = mySerialPort.ReadLine();

                    if (tempString.Length > 0)
                    {
                        if (String.Compare(expectedReultString, tempString) == 0)
                        {
                            noAckReceivedFlag = false;
                            break;
                        }
                    }
                }
                catch
                {
                    // After a read timeout the frame is resent only on odd retry counts, so ten
                    // tries allow at most five resends.
                    if (1 == (retryCntr % 2))
                    {
                        mySerialPort.Write(byteArrProgramming, 0, byteArrProgramming.Length);
                    }
                }

                retryCntr++;
            }

            return noAckReceivedFlag;
        }

        public static void ExportDataToUsb()
        {
            byte[] AssembledData = new byte[15];
            byte FwOperatingMode = 0;

            // Bit 0 marks game running, bit 1 warmup, bit 2 new player, and bit 3 round live; a
            // live round outside warmup gives 1 | 8 = 9.
            FwOperatingMode = (byte)(ExtractAndStoreGameData.myNormalizedInputData.GameOnGoing |
                              (ExtractAndStoreGameData.myNormalizedInputData.GameWarmup << 1) |
                              (ExtractAndStoreGameData.myNormalizedInputData.SpectateNewPlayer << 2) |
                              (ExtractAndStoreGameData.myNormalizedInputData.RoundLive << 3));
            
            AssembledData[0] = 0xFF;
            AssembledData[1] = 0xAA;

            AssembledData[2] = FwOperatingMode;

            AssembledData[3] = ExtractAndStoreGameData.myNormalizedInputData.HealthLevel;

            AssembledData[4] = ExtractAndStoreGameData.myNormalizedInputData.ArmorLevel;

            AssembledData[5] = ExtractAndStoreGameData.myNormalizedInputData.AmmoLevel;

            AssembledData[6] = ExtractAndStoreGameData.myNormalizedInputData.TotalKills;

            AssembledData[7] = ExtractAndStoreGameData.myNormalizedInputData.HsKills;

            AssembledData[8] = ExtractAndStoreGameData.myNormalizedInputData.RoundNr;

            AssembledData[9] = ExtractAndStoreGameData.myNormalizedInputData.BombInfo;

            AssembledData[10] = ExtractAndStoreGameData.myNormalizedInputData.Smoke;

            AssembledData[11] = ExtractAndStoreGameData.myNormalizedInputData.Flash;

            AssembledData[12] = ExtractAndStoreGameData.myNormalizedInputData.Fire;

            AssembledData[13] = 0x55;
            AssembledData[14] = 0xFF;

            try
            {
                mySerialPort.Write(AssembledData, 0, AssembledData.Length);
            }
            catch (Exception)
            {
                // A failed write, for instance to a port that is not open, kills the extractor and
                // ends the whole process.
                MainWindow.AutoExit_Click();
            }
        }
    }
}
