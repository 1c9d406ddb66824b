using System;
using System.IO;
using System.Web;
using System.Web.Security;
using Xunit;

namespace Tests
{
    /// <summary>RensaBex on the simulated terminal, and terminal activation, in-process.</summary>
    [Collection("site")]
    public class TerminalTests
    {
        private readonly Site site;
        private readonly MariaDb database;

        public TerminalTests(Site site, MariaDb database)
        {
            this.site = site;
            this.database = database;
        }

        [Fact]
        public void ConnectionAndDeviceInformation()
        {
            // Run takes the method by name. These methods are static, so whatever they need from
            // the fixtures is passed after the name.
            site.Run(GetType(), nameof(Connection));
        }

        private static void Connection()
        {
            // Serial_No, MAC, Vendor, Model and Device_No are static, so they are shared by every
            // RensaBex instance.
            RensaBex terminal = new RensaBex();
            Assert.True(terminal.Connect(1, "TCP/IP", "127.0.0.1", 0, 1234));
            Assert.Equal("SIM00001", RensaBex.Serial_No);
            Assert.StartsWith("00:0A:5D", RensaBex.MAC);
            Assert.Equal("RENSABEX", RensaBex.Vendor);
            Assert.Equal("R2", RensaBex.Model);
            Assert.Equal("127.0.0.1", terminal.GetDeviceIP());
            Assert.True(terminal.SetDeviceIP("127.0.0.2"));
            Assert.Equal("127.0.0.2", terminal.GetDeviceIP());
            Assert.NotEqual(string.Empty, terminal.GetSDKVersion());
            Assert.NotEqual(string.Empty, terminal.GetFirmwareVersion());
            Assert.True(terminal.SetDeviceInfo(5, 42));
            Assert.Equal(42, terminal.GetDeviceInfo(5));
            Assert.True(terminal.RestartDevice());
            Assert.Equal(0, terminal.GetTerminalType("TA100"));
            Assert.Equal(1, terminal.GetTerminalType("R2"));

            // A serial connection takes its device number from the first argument, and
            // GetDeviceInfo(2) reports that number.
            Assert.True(terminal.Connect(3, "COM1", string.Empty, 57600, 0));
            Assert.Equal(3, RensaBex.Device_No);
            Assert.Equal(3, terminal.GetDeviceInfo(2));

            // Once disconnected, every getter returns empty or 0 and every setter returns false.
            terminal.Disconnect();
            Assert.False(RensaBex.Connected);
            Assert.Equal(string.Empty, RensaBex.Serial_No + RensaBex.MAC + RensaBex.Model + RensaBex.Vendor);
            Assert.Equal(string.Empty, terminal.GetDeviceIP() + terminal.GetSDKVersion() + terminal.GetFirmwareVersion() + terminal.GetDeviceTime());
            Assert.Equal(0, terminal.GetDeviceStatus(2) + terminal.GetDeviceInfo(5));
            Assert.False(terminal.SetDeviceIP("127.0.0.3") || terminal.SetDeviceInfo(5, 1) || terminal.RestartDevice() || terminal.SetDeviceTime(string.Empty));
        }

        [Fact]
        public void DeviceTime()
        {
            site.Run(GetType(), nameof(Time));
        }

        private static void Time()
        {
            RensaBex terminal = new RensaBex();
            terminal.Connect(1, "TCP/IP", "127.0.0.1", 0, 0);
            // The set form is pipe-separated, and the read-back is unpadded: "2030/1/2 3:4:..".
            Assert.True(terminal.SetDeviceTime("2030|1|2|3|4|5"));
            Assert.StartsWith("2030/1/2 3:4:", terminal.GetDeviceTime());
            // An empty string sets the clock to now, so the read-back must fall within a minute of
            // the host clock.
            Assert.True(terminal.SetDeviceTime(string.Empty));
            DateTime now = DateTime.ParseExact(terminal.GetDeviceTime(), "yyyy/M/d H:m:s", null);
            Assert.True(Math.Abs((now - DateTime.Now).TotalSeconds) < 60);
        }

        [Fact]
        public void UsersAndTemplates()
        {
            site.Run(GetType(), nameof(Users));
        }

        private static void Users()
        {
            RensaBex terminal = new RensaBex();
            terminal.Connect(1, "TCP/IP", "127.0.0.1", 0, 0);
            Assert.True(terminal.ClearAllUser());
            Assert.True(terminal.SetUserInfo(1, "Ann", "11", 0, true, 12345, string.Empty));
            Assert.True(terminal.SetUserInfo(2, "Ben", string.Empty, 3, false, 0, "FP&PW"));
            Assert.True(terminal.SetUserInfo(3, "Cid", string.Empty, 0, true, 0, "no such type"));
            // Each user is one line with its fields joined by NUL. A 0 sixth argument reads back
            // empty, the flag reads back as 1 or 0, and the last argument is not listed. An
            // unknown last argument is still accepted.
            Assert.Equal("1\0Ann\011\00\012345\01\n2\0Ben\0\03\0\00\n3\0Cid\0\00\0\01\n", terminal.ReadAllUser());
            // Status 2 counts the three users just written.
            Assert.Equal(3, terminal.GetDeviceStatus(2));

            string tz = string.Empty;
            Assert.True(terminal.SetUserTz(1, "0001"));
            Assert.True(terminal.GetUserTz(1, ref tz));
            Assert.Equal("0001", tz);

            Assert.True(terminal.SetUserTemplate(1, 0, "TEMPLATE0"));
            Assert.True(terminal.SetUserTemplate(1, 3, "TEMPLATE3"));
            // A template for a user that does not exist is refused.
            Assert.False(terminal.SetUserTemplate(9, 0, "NOBODY"));
            // Templates are joined by "\n" in slot order.
            Assert.Equal("TEMPLATE0\nTEMPLATE3", terminal.ReadUserTemplate(1));
            Assert.True(terminal.DeleteUserTemplate(1, 0));
            Assert.Equal("TEMPLATE3", terminal.ReadUserTemplate(1));
            Assert.True(terminal.ClearUser(1));
            Assert.Equal(string.Empty, terminal.ReadUserTemplate(1));

            Assert.True(terminal.ClearAllUser());
            Assert.Equal(string.Empty, terminal.ReadAllUser());

            string template = string.Empty;
            int size = 0;
            // The data passes through unchanged, and size is its length: "FPDATA" gives 6.
            Assert.True(terminal.ConvertTemplate("FPDATA", ref template, ref size));
            Assert.Equal("FPDATA", template);
            Assert.Equal(6, size);
            Assert.False(terminal.ConvertTemplate(string.Empty, ref template, ref size));
        }

        [Fact]
        public void LogsBackupAndRestore()
        {
            // The backup file goes in the work folder, so it is kept apart from the site's data.
            site.Run(GetType(), nameof(Logs), Path.Combine(site.Work, "terminal.fpt"));
        }

        private static void Logs(string file)
        {
            RensaBex terminal = new RensaBex();
            terminal.Connect(1, "TCP/IP", "127.0.0.1", 0, 0);
            terminal.ClearAllUser();
            terminal.SetUserInfo(1, "Ann", "11", 0, true, 0, string.Empty);
            Assert.True(terminal.BackupData(file));
            // The appended "L" lines are restored as log records. For example, 2030 1 2 17 30 5
            // reads back as "2030/1/2 17:30:5".
            File.AppendAllText(file, "L\t1\t1\t1\t2030\t1\t2\t8\t0\t0\t0\nL\t1\t0\t0\t2030\t1\t2\t17\t30\t5\t105\n");

            terminal.ClearAllUser();
            Assert.True(terminal.RestoreData(file));
            Assert.StartsWith("1\0Ann\011", terminal.ReadAllUser());
            Assert.Equal("1\02030/1/2 8:0:0\01\n1\02030/1/2 17:30:5\05\n", terminal.ReadAllLog());
            Assert.True(terminal.ClearLog());
            Assert.Equal(string.Empty, terminal.ReadAllLog());

            // A missing file is refused, but any existing file counts as firmware.
            Assert.False(terminal.UpgradeFirmware(file + ".missing"));
            Assert.True(terminal.UpgradeFirmware(file));
            Assert.True(terminal.SetTZInfo(1, "08001000"));
        }

        [Fact]
        public void ActivationIsRefused()
        {
            site.Run(GetType(), nameof(Activation), database.Server);
        }

        private static void Activation(string server)
        {
            RensaBex terminal = new RensaBex();
            Assert.False(terminal.CheckPID0("SIM00001", "AB3D-EF5H", "ABCDEFGH"));
            Assert.False(terminal.CheckPID0("SIM00001", "AB3DXEF5HXJKLM", "ABCDEFGH"));
            Assert.False(terminal.CheckPID0("SIM00001", "ABCD-EFGH-JKLM", "ABCDEFGH"));
            Assert.False(terminal.CheckPID0("SIM00001", "AB3D-EF5H-JKLM", "ABCDEFGH"));

            // A refused web activation leaves Product_ID and Activation_Key empty.
            Assert.False(terminal.WebActivation("SIM00001", "org", "staff@example.com"));
            Assert.Equal(string.Empty, RensaBex.Product_ID + RensaBex.Activation_Key);

            ResourceDataTests.SignInTo(server);
            Assert.True(ResourceData.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS terminal (Auto_ID INT, Activation VARCHAR(200))", null));
            // Deleting first means every run starts from the same two rows.
            Assert.True(ResourceData.ExecuteNonQuery("DELETE FROM terminal; INSERT INTO terminal VALUES (1, 'old'), (2, 'other')", null));
            Assert.False(terminal.ActivateTerminal(0, "SIM00001", "AB3D-EF5H-JKLM", "ABCDEFGH"));
            Assert.False(terminal.ActivateTerminal(1, "SIM00001", "AB3D-EF5H-JKLM", "ABCDEFGH"));
            object activation = null;
            Assert.True(ResourceData.ExecuteScalar("SELECT GROUP_CONCAT(Auto_ID, '=', Activation ORDER BY Auto_ID) FROM terminal", null, ref activation));
            // A refused activation still blanks row 1 to an empty string, and row 2 is untouched.
            // A NULL would drop the row from GROUP_CONCAT.
            Assert.Equal("1=,2=other", activation);
        }
    }
}
