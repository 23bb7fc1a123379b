// Stand-in for the tool (a device): a simulated cordless tightening tool on the USB-serial line. It
// frames the bytes the app writes, answers one reply frame per request computed from its 64-byte
// pages, and sends end-of-run reports on command.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static MileLia.Host.Tool.ToolImage;

namespace MileLia.Host.Tool
{
    /// <summary>A request the tool received: command byte, page (-1 if none), execute op and value.</summary>
    public sealed record ToolRequest(byte Command, int Page, int Op, int Value);

    /// <summary>The tool's answer to an execute that installs firmware; Reason says why it refused.</summary>
    public sealed record FirmwareVerdict(string Kind, bool Accepted, string Reason);

    public sealed class SimulatedTool : IDisposable
    {
        static readonly Dictionary<byte, int> RequestLength = new Dictionary<byte, int>
            { { 0x85, 8 }, { 0x86, 72 }, { 0x87, 9 }, { 0x8A, 10 }, { 0x91, 14 }, { 0x08, 10 } };
        // Image ids as they arrive in the page-3000 check packet (the app reverses "523\x04" etc.).
        static readonly byte[] DisplayImageId = { 0x04, 0x33, 0x32, 0x35 }, BootloaderImageId = { 0x06, 0x33, 0x32, 0x35 }, MceImageId = { 0x00, 0x33, 0x32, 0x35 };
        const int ImagePage = 3000, FirstRow = 3001, LastRow = 4504, MceJumpPage = 3062, McePage = 1;

        readonly object gate = new object();
        readonly Dictionary<int, byte[]> pages;
        readonly List<byte> input = new List<byte>();
        readonly List<ToolRequest> requests = new List<ToolRequest>();
        readonly List<FirmwareVerdict> verdicts = new List<FirmwareVerdict>();
        readonly HashSet<int> rows = new HashSet<int>();
        readonly BlockingCollection<(long Due, byte[] Frame)> outbox = new BlockingCollection<(long, byte[])>();
        byte[] toolId = { 0x78, 0x56, 0x34, 0x12 };
        TimeSpan clockOffset;
        bool imageStarted, mceJump, mceMode, mceComplete, eorAcknowledged;
        int mcePages;
        uint lastEorLifetime;

        /// <summary>Raised once per whole frame the tool sends, on the tool's own thread, in order.</summary>
        public event Action<byte[]> Send;

        /// <summary>Time from a request to its reply (the line and the tool's work).</summary>
        public int ReplyDelayMs { get; set; } = 2;

        public SimulatedTool()
        {
            pages = Default(toolId);
            // The three cycles run before the app connects leave logs 1000..1002 and the counters.
            float[] torques = { 10.0f, 10.2f, 9.8f };
            int[] angles = { 720, 735, 710 };
            for (int i = 0; i < 3; i++)
            {
                clockOffset = TimeSpan.FromMinutes(10 * (i - 3));
                Cycle(torques[i], angles[i]);
            }
            clockOffset = TimeSpan.Zero;
            new Thread(Deliver) { IsBackground = true, Name = "SimulatedTool" }.Start();
        }

        #region Wire
        /// <summary>Bytes the app writes; they may hold several requests or part of one.</summary>
        public void Write(byte[] data)
        {
            if (data == null) return;
            lock (gate)
            {
                input.AddRange(data);
                while (input.Count >= 5)
                {
                    byte command = input[4];
                    if (!RequestLength.TryGetValue(command, out int length))
                    {
                        // Unknown command: resynchronise by dropping what is buffered; no reply.
                        requests.Add(new ToolRequest(command, -1, -1, -1));
                        input.Clear();
                        break;
                    }
                    if (input.Count < length) break;
                    byte[] frame = input.GetRange(0, length).ToArray();
                    input.RemoveRange(0, length);
                    Handle(frame);
                }
            }
        }

        void Handle(byte[] f)
        {
            byte command = f[4];
            int page = U16(f, 5);
            switch (command)
            {
                case 0x85:
                case 0x8A:
                    // A multi-page read is answered with its first page only.
                    requests.Add(new ToolRequest(command, page, -1, command == 0x8A ? U16(f, 7) : -1));
                    Reply(0x05, new[] { f[5], f[6] }.Concat(Read(page)).ToArray());
                    break;
                case 0x86:
                    requests.Add(new ToolRequest(command, page, -1, -1));
                    Store(page, f.Skip(7).Take(PageSize).ToArray());
                    Reply(0x06, new[] { f[5], f[6] });
                    break;
                case 0x87:
                    requests.Add(new ToolRequest(command, -1, f[5], U16(f, 6)));
                    Reply(0x07, new[] { Execute(f[5], U16(f, 6)) });
                    break;
                case 0x91:
                    requests.Add(new ToolRequest(command, -1, -1, -1));
                    byte[] date = f.Skip(5).Take(8).ToArray();
                    if (TryDate(date, 0, out DateTime t)) clockOffset = t - DateTime.Now;
                    else date = Date(Clock);
                    Reply(0x11, date);
                    break;
                case 0x08:
                    // End-of-run acknowledgement: no reply; it echoes the report's lifetime count.
                    requests.Add(new ToolRequest(command, -1, -1, (int)U32(f, 5)));
                    eorAcknowledged = U32(f, 5) == lastEorLifetime;
                    break;
            }
        }

        void Reply(byte type, byte[] body)
        {
            byte[] frame = new byte[6 + body.Length];
            toolId.CopyTo(frame, 0);
            frame[4] = type;
            body.CopyTo(frame, 5);
            frame[frame.Length - 1] = Checksum(body, 0, body.Length);
            if (!outbox.IsAddingCompleted) outbox.Add((Environment.TickCount64 + ReplyDelayMs, frame));
        }

        void Deliver()
        {
            foreach (var (due, frame) in outbox.GetConsumingEnumerable())
            {
                long wait = due - Environment.TickCount64;
                if (wait > 0) Thread.Sleep((int)wait);
                try { Send?.Invoke(frame); }
                catch (Exception) { } // the device never learns what the app did with a frame
            }
        }

        static byte Checksum(byte[] b, int offset, int count)
        {
            int sum = 0;
            for (int i = offset; i < offset + count; i++) sum += b[i];
            return (byte)-sum;
        }

        public void Dispose() => outbox.CompleteAdding();
        #endregion

        #region Pages
        byte[] P(int n) => pages.TryGetValue(n, out byte[] p) ? p : pages[n] = new byte[PageSize];

        byte[] Read(int n) => pages.TryGetValue(n, out byte[] p) ? (byte[])p.Clone() : new byte[PageSize];

        void Store(int page, byte[] data)
        {
            pages[page] = data;
            if (page == 50) pages[3] = (byte[])data.Clone();
            else if (page == 60) toolId = data.Skip(15).Take(4).ToArray();
            else if (page == ImagePage && data.All(b => b == 0xFF)) { imageStarted = true; rows.Clear(); }
            else if (page >= FirstRow && page <= LastRow && imageStarted) rows.Add(page);
            if (page == MceJumpPage && !imageStarted && data[0] == 1) { mceJump = true; mceMode = mceComplete = false; mcePages = 0; }
            else if (page == McePage && mceMode && !mceComplete) mcePages++;
        }

        DateTime Clock => DateTime.Now + clockOffset;

        bool LargeMap => DisplayVersion.Contains("100.") || DisplayVersion.StartsWith("12");
        #endregion

        #region Execute
        byte Execute(byte op, int value)
        {
            switch (op)
            {
                case 0x9A: // set active configuration, 1-based
                    if (value < 1 || value > (LargeMap ? 32 : 8)) return 1;
                    P(0)[51] = (byte)(value - 1);
                    return 0;
                case 0xA6: // FAC1 reset: the usage counters the Tool usage screen shows
                    Put(P(0), 29, 0u); Put(P(0), 47, 0u); Put16(P(0), 55, 0);
                    return 0;
                case 0x8B: return Install("Display", DisplayImageId) ? (byte)0 : (byte)1;
                // The app's MCE sequence: page 3062 [0]=1 (jump), 87 8A 0 (MCE mode), the image pages
                // written as page 1, 87 8A 1 (image complete), 87 25 (to the boot loader), then the
                // 87 8A 0 the user confirms installs it.
                case 0x25: return mceComplete ? (byte)0 : Install("Bootloader", BootloaderImageId) ? (byte)0 : (byte)1;
                case 0x8A:
                    if (value == 1) return (mceComplete = mceMode && mcePages > 0) ? (byte)0 : (byte)1;
                    if (mceJump && !mceMode) { mceMode = true; return 0; }
                    return InstallMce() ? (byte)0 : (byte)1;
                default: return 0; // wireless setup/commit, reverse, and the rest: acknowledged
            }
        }

        bool Install(string kind, byte[] id)
        {
            string refused = CheckImage(id, false);
            verdicts.Add(new FirmwareVerdict(kind, refused == null, refused));
            imageStarted = false;
            if (refused != null) return false;
            if (kind == "Display")
            {
                // A temp image brings an old display to 3.0.0.0, a display image brings it to
                // 3.1.0.0; a tool already there gets its revision bumped.
                Version v = GetVersion(P(0), 9), temp = new Version(3, 0, 0, 0), display = new Version(3, 1, 0, 0);
                PutVersion(P(0), 9, v < temp ? temp : v < display ? display : new Version(v.Major, v.Minor, v.Build, v.Revision + 1));
            }
            return true;
        }

        bool InstallMce()
        {
            string refused = null;
            if (imageStarted && Read(ImagePage).Take(4).SequenceEqual(MceImageId)) refused = CheckImage(MceImageId, true);
            // Otherwise it takes a closed image (page-3062 jump, 87 8A 0, its pages, 87 8A 1) unchecked: no frame carries its checksum.
            else if (!mceComplete) refused = "no closed MCE image after a page-3062 jump";
            verdicts.Add(new FirmwareVerdict("MCE", refused == null, refused));
            imageStarted = mceJump = mceMode = mceComplete = false;
            if (refused != null) return false;
            Version v = GetVersion(P(0), 13);
            PutVersion(P(0), 13, new Version(v.Major, v.Minor, v.Build, v.Revision + 1));
            return true;
        }

        /// <summary>Null when the page-3000 check packet matches the rows received since the start packet.</summary>
        string CheckImage(byte[] id, bool mce)
        {
            if (!imageStarted) return "no image transfer started (64×FF on page 3000)";
            byte[] check = Read(ImagePage);
            if (check.All(b => b == 0xFF)) return "no image-check packet on page 3000";
            if (!check.Take(4).SequenceEqual(id)) return "image id " + BitConverter.ToString(check, 0, 4) + " is not " + BitConverter.ToString(id);
            int n = U16(check, 20);
            if (n < 1 || FirstRow + n - 1 > LastRow) return "page count " + n + " out of range";
            for (int r = FirstRow; r < FirstRow + n; r++)
                if (!rows.Contains(r)) return "row page " + r + " not received";
            int sum = 0;
            for (int r = FirstRow; r < FirstRow + n; r++)
            {
                byte[] row = P(r);
                if (mce) for (int i = 0; i < PageSize; i += 2) sum += row[i] << 8 | row[i + 1];
                else sum += row.Sum(b => (int)b);
            }
            // Display/bootloader: the app sums from the fill byte before the image to the byte
            // before the last one. MCE: the sum of the big-endian words.
            if (!mce) sum += 0xFF - P(FirstRow + n - 1)[PageSize - 1];
            sum &= 0xFFFF;
            int sent = U16(check, 22);
            return sum == sent ? null : "checksum " + sent.ToString("X4") + " does not match the rows (" + sum.ToString("X4") + ")";
        }
        #endregion

        #region End of run
        /// <summary>
        /// Runs a tightening cycle with the given result: counters, gang and a cycle-log page are
        /// updated, and a 0x04 end-of-run report is sent when EOR is on (page 60 [14] bit 0).
        /// </summary>
        public void Eor(float torque, float angle)
        {
            lock (gate)
            {
                byte[] report = Cycle(torque, (int)Math.Round(angle));
                if ((P(60)[14] & 1) == 0) return;
                lastEorLifetime = U32(report, 4);
                eorAcknowledged = false;
                Reply(0x04, report);
            }
        }

        /// <summary>One cycle judged against the last programmed step of the active configuration.</summary>
        byte[] Cycle(float torque, int angle)
        {
            byte[] p0 = P(0), h = P(ConfigPage(p0[51]));
            int steps = Math.Clamp((int)h[2], 1, 8);
            byte[] step = P(ConfigPage(p0[51]) + steps);
            float high = F32(step, 19), low = F32(step, 23);
            int angleHigh = I32(step, 27), angleLow = I32(step, 31);
            byte s20 = 0, s21 = 0;
            if (torque > high) s20 |= 0x10;
            if (torque < low) s20 |= 0x80;
            if (angle > angleHigh) s20 |= 0x20;
            if (angle < angleLow) s21 |= 0x01;
            bool pass = s20 == 0 && s21 == 0;
            if (pass && h[4] > 0) h[5] = (byte)(h[5] >= h[4] ? 1 : h[5] + 1); // gang count of total h[4]

            uint lifetime = U32(p0, 29) + 1, cycles = U32(p0, 47) + 1;
            Put(p0, 29, lifetime); Put(p0, 47, cycles);
            byte[] r = new byte[PageSize];
            Array.Copy(p0, 0, r, 0, 4);                             // location
            Put(r, 4, lifetime); Put(r, 8, cycles);
            r[12] = (byte)(pass ? 0 : 1);                           // status
            r[13] = h[5]; r[14] = h[4]; r[15] = h[1];               // gang, total gang, display unit
            r[17] = h[0]; r[18] = (byte)steps;                      // config id, step id
            r[20] = s20; r[21] = s21;                               // high/low torque and angle bits
            Put(r, 23, torque); Put(r, 27, angle);
            float kt = F32(P(30), 24);
            Put(r, 31, kt != 0 ? torque / kt : 0f);                 // motor current
            Put(r, 35, F32(step, 15)); Put(r, 39, high); Put(r, 43, low);
            Put(r, 47, angleHigh); Put(r, 51, angleLow);
            int ets = (P(60)[28] & 0x08) != 0 ? h[32] & 3 : 0;
            r[55] = (byte)((step[3] & 1) | ets << 6);               // strategy, ETS mode
            Date(Clock).CopyTo(r, 56);

            uint logRef = U32(p0, 4);
            pages[LogStart + (int)(logRef % LogMax)] = (byte[])r.Clone();
            if (++logRef >= LogMax) { logRef = 0; p0[8] |= 1; }    // roll over after 1200 logs
            Put(p0, 4, logRef);
            int poles = P(21)[42] > 0 ? P(21)[42] : 6;
            Put16(p0, 55, U16(p0, 55) + poles * Math.Max(1, (int)Math.Ceiling(Math.Abs(angle) / 360.0))); // pulse count
            return r;
        }
        #endregion

        #region For the host and tests
        /// <summary>A copy of page n (64 zero bytes if the tool never held it).</summary>
        public byte[] Page(int n) { lock (gate) return Read(n); }

        /// <summary>Puts page n (padded or cut to 64 bytes) as a write would, without a reply.</summary>
        public void SetPage(int n, byte[] data) { lock (gate) Store(n, data.Concat(new byte[PageSize]).Take(PageSize).ToArray()); }

        /// <summary>0-based active configuration (page 0 [51]).</summary>
        public int ActiveConfiguration { get { lock (gate) return P(0)[51]; } }

        /// <summary>The passcode as the app shows it: hex of page 60 [1], [0].</summary>
        public string Passcode { get { lock (gate) return P(60)[1].ToString("X2") + P(60)[0].ToString("X2"); } }

        public uint LifetimeCycles { get { lock (gate) return U32(P(0), 29); } }
        public uint CycleCount { get { lock (gate) return U32(P(0), 47); } }
        public int PulseCount { get { lock (gate) return U16(P(0), 55); } }

        public string DisplayVersion
        {
            get { lock (gate) return GetVersion(P(0), 9).ToString(); }
            set { lock (gate) PutVersion(P(0), 9, new Version(value)); }
        }

        public string MotorVersion
        {
            get { lock (gate) return GetVersion(P(0), 13).ToString(); }
            set { lock (gate) PutVersion(P(0), 13, new Version(value)); }
        }

        public bool EorAcknowledged { get { lock (gate) return eorAcknowledged; } }
        public IReadOnlyList<ToolRequest> Requests { get { lock (gate) return requests.ToArray(); } }
        public IReadOnlyList<FirmwareVerdict> FirmwareVerdicts { get { lock (gate) return verdicts.ToArray(); } }
        #endregion
    }
}
