// Stand-in for the tool (a device): the simulated tool's memory pages — the default image it starts
// with and the byte layouts it reads and writes.
using System;
using System.Collections.Generic;
using System.Text;

namespace MileLia.Host.Tool
{
    /// <summary>Little-endian page fields, dates and version strings as the tool stores them.</summary>
    internal static class ToolImage
    {
        internal const int PageSize = 64;
        internal const int LogStart = 1000, LogMax = 1200;

        internal static uint U32(byte[] p, int o) => BitConverter.ToUInt32(p, o);
        internal static int I32(byte[] p, int o) => BitConverter.ToInt32(p, o);
        internal static float F32(byte[] p, int o) => BitConverter.ToSingle(p, o);
        internal static int U16(byte[] p, int o) => p[o] | p[o + 1] << 8;
        internal static void Put(byte[] p, int o, uint v) => Array.Copy(BitConverter.GetBytes(v), 0, p, o, 4);
        internal static void Put(byte[] p, int o, int v) => Array.Copy(BitConverter.GetBytes(v), 0, p, o, 4);
        internal static void Put(byte[] p, int o, float v) => Array.Copy(BitConverter.GetBytes(v), 0, p, o, 4);
        internal static void Put16(byte[] p, int o, int v) { p[o] = (byte)v; p[o + 1] = (byte)(v >> 8); }
        internal static void PutText(byte[] p, int o, string s) => Encoding.ASCII.GetBytes(s).CopyTo(p, o);

        /// <summary>[yearLo, yearHi, hour, minute, second, day, month, 0xFF].</summary>
        internal static byte[] Date(DateTime t) =>
            new byte[] { (byte)t.Year, (byte)(t.Year >> 8), (byte)t.Hour, (byte)t.Minute, (byte)t.Second, (byte)t.Day, (byte)t.Month, 0xFF };

        internal static bool TryDate(byte[] b, int o, out DateTime t)
        {
            t = default;
            try { t = new DateTime(b[o] | b[o + 1] << 8, b[o + 6], b[o + 5], b[o + 2], b[o + 3], b[o + 4]); return true; }
            catch (ArgumentOutOfRangeException) { return false; }
        }

        /// <summary>4 version bytes b0..b3 read as "b3.b2.b1.b0".</summary>
        internal static Version GetVersion(byte[] p, int o) => new Version(p[o + 3], p[o + 2], p[o + 1], p[o]);

        internal static void PutVersion(byte[] p, int o, Version v)
        {
            p[o] = (byte)Math.Max(v.Revision, 0); p[o + 1] = (byte)Math.Max(v.Build, 0); p[o + 2] = (byte)v.Minor; p[o + 3] = (byte)v.Major;
        }

        /// <summary>Configuration k (0-based) header page: 100+10k, then 2200+10(k-10) on the large map.</summary>
        internal static int ConfigPage(int k) => k < 10 ? 100 + 10 * k : 2200 + 10 * (k - 10);

        /// <summary>The default image.</summary>
        internal static Dictionary<int, byte[]> Default(byte[] toolId)
        {
            var pages = new Dictionary<int, byte[]>();
            byte[] New(int n) => pages[n] = new byte[PageSize];

            byte[] p0 = New(0);
            Put(p0, 4, 0);                                  // CycleLogRef (the tool's first cycles add logs 1000..)
            PutVersion(p0, 9, new Version(3, 1, 0, 0));     // display (small map, direct display flash)
            PutVersion(p0, 13, new Version(1, 2, 0, 0));    // motor
            PutVersion(p0, 17, new Version(1, 0, 3, 0));    // RF
            Put(p0, 21, 20.0f);                             // max torque
            Put(p0, 25, 30000u);                            // max motor speed
            Put(p0, 29, 1231u);                             // lifetime cycles before the first logged cycle
            p0[33] = 1;                                     // wireless present
            Put(p0, 47, 53u);                               // cycle count before the first logged cycle
            p0[51] = 0;                                     // active configuration (0-based)
            p0[52] = 1; p0[53] = 0xFF;                      // tool enabled, valid config map
            Put16(p0, 55, 1231 * 6);                        // DebugCounter1 = pulse count
            p0[63] = 0x01;                                  // feature byte: ETS

            byte[] p50 = New(50);
            new byte[] { 0x00, 0x12, 0x4B, 0x00, 0x01, 0xA2, 0xB3, 0xC4 }.CopyTo(p50, 0);
            Put16(p50, 8, 0x1234); p50[10] = 4; p50[11] = 2; p50[20] = 1;
            pages[3] = (byte[])p50.Clone();

            byte[] p10 = New(10);
            int[] map = { 3000, 20, 30, 40, 0, 100, 1000, 60, 0, 50 };
            for (int i = 0; i < map.Length; i++) Put16(p10, 2 * i, map[i]);

            byte[] p20 = New(20);
            PutText(p20, 0, "QXXAP1020E01"); PutText(p20, 32, "QXSN000000000123"); PutText(p20, 48, "TX000456");

            New(21)[42] = 6;                                // motor poles

            Calibration(New(30), new DateTime(2023, 6, 1, 9, 0, 0));
            Calibration(New(40), new DateTime(2024, 1, 15, 10, 30, 0));

            byte[] p60 = New(60);
            p60[0] = 0x34; p60[1] = 0x12;                   // passcode "1234"
            p60[4] = 1;                                     // head light on
            Put(p60, 5, 30000); Put(p60, 9, 300000);        // head-light and sleep timeouts (ms)
            p60[14] = 1;                                    // EOR on
            toolId.CopyTo(p60, 15);                         // location id = tool id
            Put16(p60, 20, 10);                             // EOR buffer count
            p60[28] = 0x08;                                 // ETS enabled

            for (int k = 0; k < 8; k++)
            {
                int h = ConfigPage(k);
                byte[] header = New(h);
                header[0] = (byte)(k + 1); header[1] = 0; header[2] = 1; header[3] = 1; header[25] = 1;
                byte[] step = New(h + 1);
                step[0] = 1;                                // step 1, torque strategy, clockwise
                Put16(step, 4, 15000);                      // step timeout ms
                Put(step, 6, 5.0f); Put(step, 10, 2.5f);    // threshold, shift-down point
                Put(step, 15, 10.0f); Put(step, 19, 12.0f); Put(step, 23, 8.0f); // target, high, low
                Put(step, 27, 35200); Put(step, 31, 0);     // angle high / low
                Put16(step, 35, 30000); Put16(step, 37, 6000); Put16(step, 39, 30000); // motor, shift-down, free speed
                Put(step, 41, 0.9f);                        // acceleration
                byte[] reverse = (byte[])step.Clone();
                reverse[0] = 9;
                pages[h + 9] = reverse;
            }
            return pages;
        }

        static void Calibration(byte[] p, DateTime t)
        {
            Date(t).CopyTo(p, 0); Put(p, 8, 1.0f);          // TR date and value
            Date(t).CopyTo(p, 12); Put(p, 20, 0.05f);       // ASC date and angle scale constant
            Put(p, 24, 1.0f);                               // Kt
        }
    }
}
