// STAND-IN FOR THE CS2 LIGHTS BOX (AN ARDUINO NANO RUNNING THE CS2 LIGHTS DRIVER), FOR THE TESTS.
// It opens a pseudo-terminal whose slave path (PortName) a SerialPort opens as the box's port, and answers
// as UsbTransmitter expects the box to: the key and the driver version on a seed frame (FF BB .. 66 FF),
// the key on a programming frame (FF CC .. 77 FF). It keeps the frames it received.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CS2_Lights.Tests
{
    public sealed class LightBoxStandIn : IDisposable
    {
        [DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc")] static extern nint read(int fd, byte[] buf, nint count);
        [DllImport("libc")] static extern nint write(int fd, byte[] buf, nint count);
        [DllImport("libc")] static extern int close(int fd);

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        const int O_RDWR = 2;
        const int O_NOCTTY = 0x100;
        const short POLLIN = 1;

        public readonly string PortName;
        public string Version = "1001";
        public bool AckProgramming = true;
        public string Key;
        public readonly List<byte[]> Frames = new List<byte[]>();

        private readonly int myMaster;
        private readonly Thread myThread;
        private volatile bool myStop;

        public LightBoxStandIn()
        {
            myMaster = posix_openpt(O_RDWR | O_NOCTTY);
            if (myMaster < 0 || grantpt(myMaster) != 0 || unlockpt(myMaster) != 0)
            {
                throw new InvalidOperationException("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(myMaster));
            myThread = new Thread(Run) { IsBackground = true };
            myThread.Start();
        }

        private void Run()
        {
            List<byte> received = new List<byte>();
            byte[] chunk = new byte[256];
            PollFd myPoll = new PollFd { fd = myMaster, events = POLLIN };

            while (!myStop)
            {
                // READ WHAT THE PROGRAM WROTE (NOTHING WHILE NO ONE HOLDS THE PORT OPEN)
                nint count = poll(ref myPoll, 1, 50) > 0 ? read(myMaster, chunk, chunk.Length) : 0;
                if (count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                for (int i = 0; i < count; i++) received.Add(chunk[i]);

                // CUT THE FRAMES: FF BB = SEED (8 BYTES), FF CC = PROGRAMMING (18)
                while (received.Count >= 2)
                {
                    int length = received[0] != 0xFF ? 0 : received[1] == 0xBB ? 8 : received[1] == 0xCC ? 18 : 0;
                    if (length == 0)
                    {
                        received.RemoveAt(0);
                        continue;
                    }
                    if (received.Count < length) break;

                    byte[] frame = received.GetRange(0, length).ToArray();
                    received.RemoveRange(0, length);
                    Frames.Add(frame);

                    if (frame[1] == 0xBB)
                    {
                        // THE KEY OF THE SEED, AS THE DRIVER COMPUTES IT
                        uint key = (uint)(BitConverter.ToInt32(frame, 2) & 0x0EDADCEF) + 7777;
                        key >>= (int)(key & 0x0F) + 1;
                        Key = key.ToString();
                        Answer(Key + Version + "\n");
                    }
                    else if (frame[1] == 0xCC && AckProgramming)
                    {
                        Answer(Key + "\n");
                    }
                }
            }
        }

        private void Answer(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            write(myMaster, bytes, bytes.Length);
        }

        public void Dispose()
        {
            myStop = true;
            myThread.Join();
            close(myMaster);
        }
    }
}
