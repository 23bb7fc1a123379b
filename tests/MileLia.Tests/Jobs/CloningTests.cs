/*
 * Drives the app from a fresh start, through the host and against the simulated tool, to check
 * Cloning backup and restore, the tool-log CSV save and share, and the audit-log export. Every
 * test opens the app with App.Home; most then plug the tool in with Connect and move between
 * screens by drawer items and control ids. They check the screen text, the files under the app's
 * sdcard folder, and the simulated tool's pages and request log. Restore cases change the tool
 * while it is unplugged through Reconnect, then compare the requests after a remembered request
 * index with pages captured at backup time.
 */
using Newtonsoft.Json;

namespace MileLia.Tests.Jobs
{
    /// <summary>
    /// Backup and restore (Cloning), the tool's cycle logs (save to CSV, share) and the audit log, from the
    /// app's start with the simulated tool attached.
    /// </summary>
    public class CloningTests
    {
        /// <summary>
        /// Pages 50 and 60, then Range(100, 80), which gives 100..179, so 82 pages in order; 179 is
        /// config 7's page h+9 when its header h is 100+10·7.
        /// </summary>
        static readonly int[] BackupPages = new[] { 50, 60 }.Concat(Enumerable.Range(100, 80)).ToArray();
        /// <summary>
        /// Built once when the class loads, with the current date as two-digit month, day and year,
        /// so it matches the app's default only while both use the same day.
        /// </summary>
        static readonly string DefaultName = "QXX-00000000123-" + DateTime.Now.ToString("MMddyy");

        /// <summary>From Cloning: unplugs the tool, changes it, plugs it in on Tool settings and comes back.</summary>
        static void Reconnect(App app, Action change)
        {
            // The tool is detached from Tool settings, not from Cloning, and the test comes back
            // to Cloning only after Connect has waited for the reads to end.
            Drawer(app, "tool_settings");
            app.Detach();
            change();
            app.Connect();
            Drawer(app, "cloning");
        }

        /// <summary>
        /// Goes through home first, so an item is opened from a known screen whatever screen is
        /// showing.
        /// </summary>
        static void Drawer(App app, string item)
        {
            app.Menu("home");
            app.Menu(item);
        }

        /// <summary>
        /// Saves under the default name and returns to the Cloning list, leaving the tool's pages
        /// as they were backed up.
        /// </summary>
        static void Backup(App app)
        {
            Drawer(app, "cloning");
            app.Item("lstCloneFeatures", 0);
            app.Tap("btnSaveFile");
            app.WaitFor("Backup file created");
            app.Tap("dialog_blue_btn_ok");
            app.Back();
        }

        /// <summary>From Cloning: picks the first backup and restores it, entering the passcode when asked.</summary>
        static void Restore(App app)
        {
            app.Item("lstCloneFeatures", 1);
            app.Item("lst_files", 0);
            app.Tap("btn_restore");
            // Looks at the screen only once, right after the tap, so the passcode is typed only if
            // its dialog is already up.
            if (app.Screen().Contains("pin_hidden_edittext")) app.Passcode();
        }

        /// <summary>Waits for the result dialog, closes it and goes back to Cloning.</summary>
        static void Result(App app, string text)
        {
            app.WaitFor(text);
            app.Tap("dialog_blue_btn_ok");
            app.Back();
        }

        /// <summary>
        /// The pages of the requests with command 0x86 made since index from, in the order they
        /// were sent.
        /// </summary>
        static List<int> Writes(App app, int from) =>
            app.Tool.Requests.Skip(from).Where(r => r.Command == 0x86).Select(r => r.Page).ToList();

        [Fact]
        public void BackupWritesEveryConfigurationAndSettingsPageAndRefusesABlankOrExistingName()
        {
            using var app = App.Home();
            app.Connect();
            Drawer(app, "cloning");
            app.Item("lstCloneFeatures", 0);
            // The name field is expected to hold DefaultName in quotes before anything is typed.
            Assert.Contains("\"" + DefaultName + "\"", app.Screen());
            app.Tap("btnSaveFile");
            app.WaitFor("Backup file created: sdcard>MileLia>Backup>" + DefaultName + ".bac");
            app.Tap("dialog_blue_btn_ok");

            var file = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(app.Sdcard("MileLia/Backup"), DefaultName + ".bac")));
            // ActualData holds a second JSON object as a string, keyed "Page n". Assert.Equal on
            // the keys also checks that they are in BackupPages order.
            var pages = JsonConvert.DeserializeObject<Dictionary<string, string>>(file["ActualData"]);
            Assert.Equal(BackupPages.Select(n => "Page " + n), pages.Keys);

            // A name of one space is refused like an empty one.
            app.Type("edtFileName", " ");
            app.Tap("btnSaveFile");
            app.WaitFor("Please enter a file name");
            app.Type("edtFileName", DefaultName);
            app.Tap("btnSaveFile");
            app.WaitFor("A file with this name already exists");
            app.Type("edtFileName", "line 4");
            app.Tap("btnSaveFile");
            app.WaitFor("Backup file created: sdcard>MileLia>Backup>line 4.bac");
            Assert.Equal(2, Directory.GetFiles(app.Sdcard("MileLia/Backup")).Length);
        }

        [Fact]
        public void RestoreWritesTheBackupOntoAnotherToolKeepingItsPasscodeAndMac()
        {
            using var app = App.Home();
            // Page 60's first two bytes are 0x78, 0x56, which ToolImage reads as the passcode
            // "5678".
            app.Patch(60, 0, 0x78, 0x56); // the backed-up tool's passcode is 5678
            app.Connect();
            Backup(app);
            var backup = BackupPages.ToDictionary(n => n, n => app.Tool.Page(n));

            // Another tool of the same model: its own MAC, passcode 1234, other settings and steps.
            byte[] mac = { 0x00, 0x12, 0x4B, 0x00, 0x01, 0xA2, 0xB3, 0xC9 };
            Reconnect(app, () =>
            {
                // The new MAC differs from the default only in its last byte. Byte 11 of page 50
                // goes from 2 to 3, page 60 offset 20 goes from 10 to 25, and config 0's step
                // target from 10.0 to 12.5.
                app.Patch(50, 0, mac); app.Patch(50, 11, 3);
                app.Patch(60, 0, 0x34, 0x12); app.Patch(60, 20, 25);
                app.Patch(101, 15, BitConverter.GetBytes(12.5f));
            });
            app.Item("lstCloneFeatures", 1);
            Assert.DoesNotContain("Please select a file", app.Screen());
            // Restore with no file picked shows an inline prompt and opens no dialog.
            app.Tap("btn_restore");
            Assert.Contains("Please select a file", app.Screen());
            Assert.DoesNotContain("Dialog:", app.Screen());
            app.Back();

            int from = app.Tool.Requests.Count;
            Restore(app);
            app.WaitFor("Restore completed successfully");
            // The written wireless settings are committed.
            Assert.Contains(app.Tool.Requests.Skip(from), r => r.Command == 0x87 && r.Op == 0x02 && r.Value == 1);
            var writes = Writes(app, from);
            // Page 50 and page 60 come first, then each config's header, step and page h+9 (100,
            // 101, 109, then 110 for config 1).
            Assert.Equal(new[] { 50, 60, 100, 101, 109, 110 }, writes.Take(6));
            Assert.Equal(179, writes.Last());
            foreach (int n in BackupPages.Where(n => n >= 100)) Assert.Equal(backup[n], app.Tool.Page(n));
            // The first 8 bytes of page 50 are the connected tool's MAC; the rest is the backup's.
            Assert.Equal(mac.Concat(backup[50].Skip(8)), app.Tool.Page(50));
            // The passcode bytes stay the connected tool's; the rest of page 60 is restored.
            Assert.Equal(new byte[] { 0x34, 0x12 }.Concat(backup[60].Skip(2)), app.Tool.Page(60));
            Assert.Equal("1234", app.Tool.Passcode);
        }

        [Fact]
        public void RestoreChecksTheToolAgainstTheBackupBeforeWriting()
        {
            using var app = App.Home();
            app.Connect();
            Backup(app);
            // Captured right after backup, so later cases can put these pages back.
            byte[] page0 = app.Tool.Page(0), page20 = app.Tool.Page(20), page50 = app.Tool.Page(50);
            int from = app.Tool.Requests.Count;

            // Another model (characters 3..7 of the model number differ): refused.
            Reconnect(app, () => app.Patch(20, 0, "QXXAA1020E01"u8.ToArray()));
            Restore(app);
            Result(app, "Unable to restore since the connected model is different from the backup model");

            // The same tool asks first; once confirmed, a backup for a higher max torque is refused.
            Reconnect(app, () => { app.Tool.SetPage(20, page20); app.Patch(0, 21, BitConverter.GetBytes(15f)); });
            // Page 20 is put back and max torque lowered to 15, under the backup's 20.
            Restore(app);
            app.WaitFor("Trying to restore to the same tool");
            app.Tap("dialog_blue_btn_ok");
            app.WaitFor("Unable to restore since max torque is higher");
            // from was taken before the model check, so this shows neither refusal wrote any page.
            Assert.Empty(Writes(app, from));
            app.Back();

            // Another tool whose radio software is a step lower: a note, then the wireless page's
            // transmit power is raised one step (a slower line keeps the note up while it writes).
            Reconnect(app, () => { app.Patch(0, 17, 0, 2, 0, 1); app.Patch(0, 21, BitConverter.GetBytes(20f)); app.Patch(50, 7, 0xC9); });
            app.Tool.ReplyDelayMs = 30;
            Restore(app);
            app.WaitFor("Trying to copy from anaren radio board to cel radio board");
            Result(app, "Restore completed successfully");
            app.Tool.ReplyDelayMs = 2;
            // Default byte 11 is 2, so 3 is expected after the raise.
            Assert.Equal(page50[11] + 1, app.Tool.Page(50)[11]);

            // A QXC keeps its own wireless page: the writes start at the general settings.
            Reconnect(app, () => { app.Tool.SetPage(0, page0); app.Patch(20, 0, "QXCAP1020E01"u8.ToArray()); });
            // Taken after reconnecting, so the reconnect's reads are left out.
            from = app.Tool.Requests.Count;
            Restore(app);
            Result(app, "Restore completed successfully");
            Assert.Equal(60, Writes(app, from).First());
            Assert.DoesNotContain(50, Writes(app, from));
        }

        [Fact]
        public void SaveToolLogsWritesOneRowPerLogPageAndShareHandsTheTickedFilesOn()
        {
            using var app = App.Home();
            app.Connect();
            Drawer(app, "tool_logs");
            app.Menu("action_save");
            app.Tap("btn_save");
            app.WaitFor("sdcard>MileLia>CycleLogs>" + DefaultName + ".csv");
            // The file name is the same DefaultName as the backup, with .csv.
            var rows = File.ReadAllLines(Path.Combine(app.Sdcard("MileLia/CycleLogs"), DefaultName + ".csv")).Select(l => l.Split(',')).ToList();
            // A header row and one row per cycle.
            Assert.Equal(4, rows.Count);
            var columns = rows[0].ToList();
            // Finds each column by its header text, so the order of the columns does not matter.
            string[] Cells(string column) => rows.Skip(1).Select(r => r[columns.IndexOf(column)]).ToArray();
            // The tool's three cycles, newest first: lifetime count, torque (Nm), angle as the log pages hold them.
            Assert.Equal(new[] { "1234", "1233", "1232" }, Cells("Life time cycle count"));
            Assert.Equal(new[] { "9.8", "10.2", "10" }, Cells("Final torque"));
            Assert.Equal(new[] { "710", "735", "720" }, Cells("Final angle"));
            Assert.Equal(new[] { "12", "12", "12" }, Cells("Torque high limit"));
            app.Tap("dialog_blue_btn_ok");
            app.Back();

            app.Menu("action_share");
            app.WaitFor("Please select a file");
            Assert.DoesNotContain("Opened outside the app", app.Screen());
            // Ticks the first saved file; share then hands it to something outside the app.
            app.Tap("selectedCheckBox");
            app.Menu("action_share");
            var screen = app.WaitFor("Opened outside the app");
            Assert.Contains(DefaultName + ".csv", screen);
        }

        [Fact]
        public void SaveToolLogsOfAToolWithoutLogsSaysSoAndTheScreenStaysUsable()
        {
            using var app = App.Home();
            // Sets the four bytes that ToolImage marks as CycleLogRef to zero.
            app.Patch(0, 4, 0, 0, 0, 0);
            app.Connect();
            Drawer(app, "tool_logs");
            app.Menu("action_save");
            app.Tap("btn_save");
            var screen = app.WaitFor("No Tool Logs Found");
            Assert.DoesNotContain("Dialog:", screen);
            Assert.Empty(Directory.GetFiles(app.Sdcard("MileLia/CycleLogs")));

            // After the message, the tool logs screen stays up and shows an empty list.
            app.Back();
            Assert.Contains("ToolLogsFragment", app.WaitFor("No records found"));
        }

        [Fact]
        public void AuditLogListsTheRecordsAndExportsThem()
        {
            using var app = App.Home();
            Drawer(app, "audit_logs");
            app.WaitFor("No records found");
            // With no records, export shows no dialog and writes no file.
            app.Menu("action_export");
            Assert.DoesNotContain("Dialog:", app.Screen());
            Assert.Empty(Directory.GetFiles(app.Sdcard("MileLia/AuditLogs")));

            // The audit log needs a connected tool and a backup to have records.
            Drawer(app, "tool_settings");
            app.Connect();
            Backup(app);
            Drawer(app, "audit_logs");
            var screen = app.WaitFor("Backup file saved");
            Assert.Contains("\"connected\"", screen);
            app.Menu("action_export");
            app.WaitFor("Audit logs exported to sdcard>MileLia>AuditLogs>AuditLogs_");
            var lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(app.Sdcard("MileLia/AuditLogs"))));
            // Newest first by the second-resolution time; the validation and the backup may share a second, so their order is free.
            var events = lines.Skip(1).Select(l => l.Split(',')[3]).ToArray();
            Assert.Equal(new[] { "Backup file saved", "Tool configuration file validated" }, events.Take(2).OrderBy(e => e));
            // The connect event comes before both of them in time, so it sits third.
            Assert.Equal("connected", events[2]);
            // Column 2 of every record is the tool's serial number from page 20.
            Assert.All(lines.Skip(1), l => Assert.Equal("QXSN000000000123", l.Split(',')[2]));
        }
    }
}
