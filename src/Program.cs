/*
 * Extracts a zip resource embedded in the executable into a per-run temp folder, then starts
 * PowerShell on the script found there and blocks until it exits. The script's exit code becomes
 * this program's exit code, while any exception shows an error dialog and yields 1. The finally
 * block removes the folder after either return path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

namespace LannoDex {
    internal static class Program {
        [STAThread]
        private static int Main() {
            // The "N" format gives 32 hex digits without hyphens, so each run gets its own folder.
            string extractDir = Path.Combine(Path.GetTempPath(), "EvvoNo-" + Guid.NewGuid().ToString("N"));

            try {
                Directory.CreateDirectory(extractDir);
                string payloadZip = Path.Combine(extractDir, "installer.zip");

                using (Stream payload = Assembly.GetExecutingAssembly().GetManifestResourceStream("InstallerPayload.zip")) {
                    if (payload == null) {
                        throw new InvalidOperationException("Installer payload was not found.");
                    }

                    using (FileStream file = File.Create(payloadZip)) {
                        payload.CopyTo(file);
                    }
                }

                // The zip sits in the folder it extracts into, so an entry named installer.zip
                // would make extraction throw.
                ZipFile.ExtractToDirectory(payloadZip, extractDir);

                string script = Path.Combine(extractDir, "EvvoNo.ps1");
                if (!File.Exists(script)) {
                    throw new FileNotFoundException("EvvoNo.ps1 was not found in installer payload.", script);
                }

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "powershell.exe";
                // Quotes keep a temp path containing spaces as one argument.
                startInfo.Arguments = "-NoProfile -ExecutionPolicy Bypass -File \"" + script + "\"";
                startInfo.UseShellExecute = true;
                startInfo.WorkingDirectory = extractDir;

                using (Process process = Process.Start(startInfo)) {
                    if (process == null) {
                        throw new InvalidOperationException("PowerShell installer could not be started.");
                    }

                    process.WaitForExit();
                    return process.ExitCode;
                }
            } catch (Exception ex) {
                MessageBox.Show("EvvoNo could not start.\r\n\r\n" + ex.Message, "EvvoNo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            } finally {
                try {
                    if (Directory.Exists(extractDir)) {
                        // Recursive delete; an exception here is swallowed so it cannot replace
                        // the returned exit code.
                        Directory.Delete(extractDir, true);
                    }
                } catch {
                    // Temp cleanup is best-effort.
                }
            }
        }
    }
}
