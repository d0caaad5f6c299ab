using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace IxvaLia.Tests
{
    /// <summary>
    /// Runs the app on the device stand-in (stubs/AndroidHost), pointed at the dictionary server stand-in,
    /// with a script of device commands; returns what the device printed.
    /// </summary>
    public static class Device
    {
        static readonly Lazy<string> api = new Lazy<string>(() =>
        {
            var port = CorePagesFixture.FreePort();
            DictionaryServer.Server.Start(port);
            return $"http://127.0.0.1:{port}/";
        });

        /// <summary>A settings file of its own, so one run's history and settings reach the next run given the same file.</summary>
        public static string NewSettings() => Path.Combine(Path.GetTempPath(), "ixvalia-device-" + Guid.NewGuid().ToString("N") + ".json");

        /// <summary>The output cut at each printed screen: [0] is what came before the first.</summary>
        public static string[] Screens(string output) => output.Split("\n== ");

        public static string Run(params string[] commands) => RunWith(NewSettings(), commands);

        public static string RunWith(string settings, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardInputEncoding = new UTF8Encoding(false),
            };
            start.Environment["IXVALIA_API"] = api.Value;
            start.Environment["IXVALIA_SETTINGS"] = settings;
            using var process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(120000))
                process.Kill(true);
            return output.Result;
        }
    }
}
