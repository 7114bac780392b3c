using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace MySites.Tests
{
    /// <summary>
    /// The phone as `bash run start` runs it: stubs/Device in a process of its own and a fresh data
    /// folder, with this run's proxy settings (stubs/Web). Send types a command and returns the
    /// block the Device printed for it (the echoed command, then the screen).
    /// </summary>
    public sealed class DeviceSession : IDisposable
    {
        private static readonly TimeSpan ReadTimeout = TimeSpan.FromSeconds(90);

        private readonly StringBuilder _errors = new StringBuilder();
        private readonly (string Name, string Value)[] _environment;
        private Process _process;

        private DeviceSession(Action<string> prepare, (string Name, string Value)[] environment)
        {
            Directory.CreateDirectory(DataFolder);
            prepare?.Invoke(DataFolder);
            _environment = environment;
            StartDevice();
        }

        private void StartDevice()
        {
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
            start.Environment["MYSITES_DATA"] = DataFolder;
            foreach (var (name, value) in _environment)
            {
                start.Environment[name] = value;
            }
            _process = Process.Start(start);
            _process.ErrorDataReceived += (_, e) =>
            {
                lock (_errors)
                {
                    _errors.AppendLine(e.Data);
                }
            };
            _process.BeginErrorReadLine();
            Launch = ReadBlock();
        }

        /// <summary>The app's data folder (shared_prefs/, databases/, cache/, files/), removed at the end.</summary>
        public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "mysites-device-" + Guid.NewGuid().ToString("N"));

        /// <summary>What the Device printed while the app started: the launcher activity as created, then the idle screen.</summary>
        public string Launch { get; private set; }

        /// <summary>
        /// Starts the phone; prepare may put files into the data folder first, and environment
        /// overrides variables for this phone alone (e.g. its proxy).
        /// </summary>
        public static DeviceSession Start(Action<string> prepare = null, params (string Name, string Value)[] environment)
        {
            return new DeviceSession(prepare, environment);
        }

        /// <summary>Quits the app and starts it again on the same data folder (Launch is the new start).</summary>
        public void Restart()
        {
            Quit();
            StartDevice();
        }

        public string Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            return ReadBlock();
        }

        private string ReadBlock()
        {
            var block = new StringBuilder();
            while (true)
            {
                var read = _process.StandardOutput.ReadLineAsync();
                if (!read.Wait(ReadTimeout) || read.Result == null)
                {
                    lock (_errors)
                    {
                        throw new InvalidOperationException($"The Device stopped answering. Output:\n{block}\nErrors:\n{_errors}");
                    }
                }
                if (read.Result.Length == 0)
                {
                    return block.ToString();
                }
                block.AppendLine(read.Result);
            }
        }

        public void Dispose()
        {
            Quit();
            Directory.Delete(DataFolder, true);
        }

        private void Quit()
        {
            if (!_process.HasExited)
            {
                try
                {
                    _process.StandardInput.WriteLine("quit");
                }
                catch (IOException)
                {
                    // The app ended its own process meanwhile.
                }
                if (!_process.WaitForExit(5000))
                {
                    _process.Kill();
                }
            }
            _process.Dispose();
        }
    }
}
