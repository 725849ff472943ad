/*
 * Runs the CustomInstaller's Install and Commit with a targetdir and part switches, after pointing
 * the App Paths registry entry for ceappmgr.exe at a shell script that records its arguments. It
 * then checks which .ini paths under the target folder were passed. The earlier registry value is
 * restored and the temporary folder deleted even if the test fails.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace Renvaren.Tests.CustomInstaller
{
    public class CommitTests
    {
        const string AppPathKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\ceappmgr.exe";

        /// <summary>
        /// An empty PSELLER leaves out Pocket Seller.ini, while NetCF.ini is expected even with no
        /// NETCF switch given.
        /// </summary>
        [Theory]
        [InlineData(new[] { "PSELLER=1", "SQLCE=1", "NETCF=1" }, new[] { "Pocket Seller.ini", "SqlCE.ini", "NetCF.ini" })]
        [InlineData(new[] { "PSELLER=", "SQLCE=1" }, new[] { "SqlCE.ini", "NetCF.ini" })]
        public void CommitStartsTheAppManagerWithTheChosenParts(string[] parts, string[] expectedFiles)
        {
            // The trailing slash lets the expected paths be built as dir plus the file name.
            string dir = Path.Combine(Path.GetTempPath(), "ceappmgr-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            string recorder = dir + "recorder.sh", record = dir + "args.txt";
            // The script writes a temporary file and then renames it, so the test never reads a
            // half-written record.
            File.WriteAllText(recorder, "#!/bin/sh\nprintf '%s\\n' \"$@\" > '" + record + ".tmp' && mv '" + record + ".tmp' '" + record + "'\n");
            Process.Start("chmod", "+x " + recorder).WaitForExit();

            object saved = Registry.LocalMachine.OpenSubKey(AppPathKey)?.GetValue(null);
            Registry.LocalMachine.CreateSubKey(AppPathKey).SetValue("", recorder);
            try
            {
                var args = new string[parts.Length + 1];
                args[0] = "targetdir=" + dir;
                parts.CopyTo(args, 1);
                var installer = new global::CustomInstaller.CustomInstaller();
                installer.Context = new InstallContext(null, args);
                var state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);

                // Polls up to 100 times at 100 ms, about ten seconds, because the record appears
                // only once the script has run.
                for (int i = 0; i < 100 && !File.Exists(record); i++)
                    Thread.Sleep(100);
                string[] expected = Array.ConvertAll(expectedFiles, f => dir + f);
                Assert.Equal(expected, File.ReadAllText(record).TrimEnd('\n').Split('\n'));
            }
            finally
            {
                if (saved == null)
                    Registry.LocalMachine.DeleteSubKey(AppPathKey, false);
                else
                    Registry.LocalMachine.CreateSubKey(AppPathKey).SetValue("", saved);
                Directory.Delete(dir, true);
            }
        }
    }
}
