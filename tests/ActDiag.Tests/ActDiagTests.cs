using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ActDiag;
using Microsoft.Win32;
using Xunit;

namespace ActDiag.Tests
{
    // One class, so that the tests that write the instance's registry values never run at once.
    // Each restores the values it found (the SQL Server stand-in's, when it has written them).
    public class ActDiagTests
    {
        const string NetLib = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\ACT7\\MSSQLServer\\SuperSocketNetLib";

        static void WithRegistry(Action test)
        {
            // Deepest first; what was not there before is deleted again, what was is put back.
            string[] paths = { SqlSettingsControl.TcpPortKeyPath, NetLib, NetLib.Remove(NetLib.LastIndexOf('\\')), NetLib.Remove(NetLib.IndexOf("\\MSSQLServer")) };
            var saved = new Dictionary<string, Tuple<string, object, RegistryValueKind>[]>();
            foreach (string path in paths)
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
                    saved[path] = key == null ? null : key.GetValueNames().Select(n => Tuple.Create(n, key.GetValue(n), key.GetValueKind(n))).ToArray();
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(NetLib))
                    key.SetValue("ProtocolList", new[] { "tcp" }, RegistryValueKind.MultiString);
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SqlSettingsControl.TcpPortKeyPath))
                {
                    key.SetValue("TcpPort", "1433");
                    key.SetValue("TcpDynamicPorts", "");
                    key.SetValue("TcpHideFlag", 0, RegistryValueKind.DWord);
                }
                test();
            }
            finally
            {
                foreach (string path in paths.Take(2))
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
                    {
                        foreach (string name in key.GetValueNames()) key.DeleteValue(name);
                        foreach (var value in saved[path] ?? new Tuple<string, object, RegistryValueKind>[0]) key.SetValue(value.Item1, value.Item2, value.Item3);
                    }
                foreach (string path in paths.Where(p => saved[p] == null))
                    Registry.LocalMachine.DeleteSubKey(path, false);
            }
        }

        static string Shown(Control control, string name)
        {
            return control.Controls[name].Text;
        }

        static void Configure(Action<ԁ> choose)
        {
            using (ԁ dialog = new ԁ())
            {
                dialog.Show();
                choose(dialog);
                dialog.ok.PerformClick();
            }
        }

        // Job 1: the window holds the three pages and its menu reaches every action of the grid.
        [Fact]
        public void MainWindowHoldsThePagesAndEveryGridAction()
        {
            WithRegistry(() =>
            {
                using (ԇ form = new ԇ())
                {
                    TabControl tabs = form.Controls.OfType<TabControl>().Single();
                    Assert.Equal(new[] { "Server", "SQL Settings", "Databases" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
                    Assert.IsType<ServerInfo>(tabs.TabPages[0].Controls[0]);
                    Assert.IsType<SqlSettingsControl>(tabs.TabPages[1].Controls[0]);
                    var items = form.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).ToList();
                    Assert.Equal(22, items.Count);
                    Assert.Contains(items, i => i.Text == "&Time Zone...");
                }
            });
        }

        // Job 2: the TCP dialog saves what the settings page then shows.
        [Fact]
        public void TcpDialogChangesWhatTheSettingsPageShows()
        {
            WithRegistry(() =>
            {
                Configure(d => { d.staticPort.Checked = true; d.port.Text = "2433"; d.hide.Checked = true; });
                var page = new SqlSettingsControl(null);
                Assert.Equal("2433", Shown(page, "textBox1"));
                Assert.Equal("Static", Shown(page, "label3"));
                Assert.Equal("Yes", Shown(page, "label5"));
                Assert.Equal("Enabled", Shown(page, "label6"));

                Configure(d => { d.dynamicPorts.Checked = true; d.hide.Checked = false; });
                page = new SqlSettingsControl(null);
                Assert.Equal("2433", Shown(page, "textBox1"));
                Assert.Equal("Dynamic", Shown(page, "label3"));
                Assert.Equal("No", Shown(page, "label5"));
            });
        }

        // The settings page reads a hide flag that is no number as "not hidden", an empty
        // protocol list as disabled, and a port with no dynamic ports value as static.
        [Fact]
        public void SettingsPageReadsOddValuesAsOff()
        {
            WithRegistry(() =>
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SqlSettingsControl.TcpPortKeyPath))
                {
                    key.SetValue("TcpHideFlag", "x");
                    key.DeleteValue("TcpDynamicPorts");
                }
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(NetLib))
                    key.SetValue("ProtocolList", new string[0], RegistryValueKind.MultiString);
                var page = new SqlSettingsControl(null);
                Assert.Equal("Static", Shown(page, "label3"));
                Assert.Equal("No", Shown(page, "label5"));
                Assert.Equal("Disabled", Shown(page, "label6"));
            });
        }

        // Job 9: the zones the time-zone fix offers, in order, with the rules it writes.
        [Fact]
        public void TimeZonesAreSortedWestToEastWithThisYearsRules()
        {
            c[] zones = c.gm();
            Array.Sort(zones);
            for (int i = 1; i < zones.Length; i++)
                Assert.True(zones[i - 1].ۥ.gs >= zones[i].ۥ.gs, zones[i - 1].ڒ + " before " + zones[i].ڒ);
            Func<string, TimeZoneInformation> zone = id => zones.Single(z => z.ڒ.EndsWith(") " + id)).ۥ;

            TimeZoneInformation newYork = zone("America/New_York");
            Assert.Equal(new[] { 300, 0, -60 }, new[] { newYork.gs, newYork.gv, newYork.gy });
            Assert.Equal(new short[] { 3, 0, 2, 2, 0 }, Rule(newYork.gx));
            Assert.Equal(new short[] { 11, 0, 1, 2, 0 }, Rule(newYork.gu));
            Assert.Equal("(GMT-05:00) America/New_York", zones.Single(z => z.ڒ.EndsWith("New_York")).ڒ);

            TimeZoneInformation berlin = zone("Europe/Berlin");
            Assert.Equal(-60, berlin.gs);
            Assert.Equal(new short[] { 3, 0, 5, 2, 0 }, Rule(berlin.gx));
            Assert.Equal(new short[] { 10, 0, 5, 3, 0 }, Rule(berlin.gu));

            TimeZoneInformation sydney = zone("Australia/Sydney");
            Assert.Equal(new short[] { 10, 0, 1, 2, 0 }, Rule(sydney.gx));
            Assert.Equal(new short[] { 4, 0, 1, 3, 0 }, Rule(sydney.gu));

            TimeZoneInformation tokyo = zone("Asia/Tokyo");
            Assert.Equal(new[] { -540, 0 }, new[] { tokyo.gs, tokyo.gy });
            Assert.Equal(0, tokyo.gx.Month);
        }

        static short[] Rule(SystemTime t)
        {
            return new[] { t.Month, t.DayOfWeek, t.Day, t.Hour, t.Minute };
        }

        // SystemTime's kernel32 calls reach the win32 stand-in through ActDiag.exe.config.
        [Fact]
        public void SystemTimeReadsTheClock()
        {
            Assert.InRange((SystemTime.Now.ToDateTime() - DateTime.Now).TotalSeconds, -5, 5);
            Assert.InRange((SystemTime.UtcNow.ToDateTime() - DateTime.UtcNow).TotalSeconds, -5, 5);
        }

        [Fact]
        public void SystemTimeRoundTripsAndNumbersSundayZero()
        {
            DateTime sunday = new DateTime(2024, 3, 10, 2, 30, 15, 250);
            SystemTime time = SystemTime.FromDateTime(sunday);
            Assert.Equal(0, time.DayOfWeek);
            Assert.Equal(sunday, time.ToDateTime());
            Assert.True(time == SystemTime.FromDateTime(sunday));
            Assert.False(time.Equals(sunday));
        }

        // The password token of the act login: DES of the key under itself, in hex.
        [Fact]
        public void PasswordTokenIsTheKeyEncryptedUnderItself()
        {
            int length;
            byte[] key = SecureDES.CreateKey("stored secret", out length);
            Assert.Equal(8, length);
            string token = new ActDiag.SecureString().Encrypt(key);
            Assert.Matches("^[0-9A-F]{32}$", token);
            byte[] cipher = Enumerable.Range(0, 16).Select(i => Convert.ToByte(token.Substring(i * 2, 2), 16)).ToArray();
            using (DES des = DES.Create())
                Assert.Equal(key, des.CreateDecryptor(key, key).TransformFinalBlock(cipher, 0, cipher.Length));
            Assert.Equal(token, new ActDiag.SecureString().Encrypt(SecureDES.CreateKey("stored secret", out length)));
            Assert.NotEqual(token, new ActDiag.SecureString().Encrypt(SecureDES.CreateKey("other secret", out length)));
        }

        // Jobs 3 and 6: the grid's rows enable Sync and Unlock from their SYNC and LOCK text, and a
        // deleted or detached database is found again by its name alone.
        [Fact]
        public void DatabaseRowsReadYesAndAreTheSameByName()
        {
            var rows = new[] { new Database { Name = "ACT7Demo", Sync = "Yes", Lock = "No" }, new Database { Name = "Sales", Sync = "no", Lock = " YES " } };
            Assert.Equal(new[] { true, false }, rows.Select(r => r.IsSyncEnabled));
            Assert.Equal(new[] { false, true }, rows.Select(r => r.IsLocked));
            Assert.False(new Database().IsLocked);
            Assert.Equal(1, Array.IndexOf(rows, new Database { Name = "Sales" }));
            Assert.Equal(-1, Array.IndexOf(rows, new Database { Name = "sales" }));
        }
    }
}
