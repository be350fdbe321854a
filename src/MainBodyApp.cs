/*
 * Drives the app's periodic loop: a System.Threading.Timer calls ExtractAndStoreGameData.Execute
 * every 100 ms, starting at once, and StopCyclicMain halts and disposes that timer.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace CS2_Lights
{
    class MainBodyApp
    {
        public const Int32 Infinite = -1;
        public static Timer myTimer;

        public static void StartCyclicMain()
        {
            myTimer = new Timer(MyCyclicMainFunction, null, 0, 100);
            // The timer is already running here, so early ticks can find no data file yet; GetFile
            // absorbs that.
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\CS2_Lights_Extractor_ToFile.exe");
        }

        public static void StopCyclicMain()
        {
            myTimer.Change(Infinite, Infinite);
            myTimer.Dispose();
        }

        static void MyCyclicMainFunction(Object state)
        {
            ExtractAndStoreGameData.Execute();
        }
    }
}
