using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;

namespace Tests
{
    /// <summary>
    /// Runs WEBHOST.exe under Mono as its users start it, keeping its standard input open until
    /// disposed.
    /// </summary>
    public sealed class WebHostProcess : IDisposable
    {
        public readonly Process Process;
        public readonly string Url;
        public readonly string FirstLine;
        public static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        public WebHostProcess(string url)
        {
            Url = url;
            Process = Start(url);
            FirstLine = Process.StandardOutput.ReadLine();
        }

        public static Process Start(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "WEBHOST.exe " + args)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public string Get(string action)
        {
            return Http.GetStringAsync(Url + "/SemperServer/WEB/" + action).Result;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.StandardInput.Close();
                if (!Process.WaitForExit(10000))
                    Process.Kill();
            }
        }
    }
}
