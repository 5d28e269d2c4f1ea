// Test helper: runs the example host as a child process, types commands into it and reads its screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests.App
{
    /// <summary>
    /// One child host per instance; Dispose ends the process and deletes the host's own data
    /// folder.
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        /// <summary>
        /// Applies to each Show and to each Until, and also to waiting for exit.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// Stdout is split here: "[sound]" lines go to _sounds, and all other lines queue up in
        /// arrival order for Show to read.
        /// </summary>
        private readonly BlockingCollection<string> _screenLines = new();
        private readonly ConcurrentQueue<string> _log = new();
        private readonly List<string> _sounds = new();
        /// <summary>
        /// Each host gets its own data folder, so saves from one host never reach another.
        /// </summary>
        private readonly string _data = Directory.CreateTempSubdirectory("host").FullName;
        private readonly Process _process;

        public HostProcess(string server)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8,
            };
            // The example's own build output (tests/bin/C/F -> example/bin/C/F): its deps file names the SignalR client's files.
            var output = new DirectoryInfo(AppContext.BaseDirectory);
            // Four levels up from tests/bin/C/F is the repository root; C and F are reused, so the
            // example is taken from the same configuration and framework as the tests.
            var dll = Path.Combine(output.Parent.Parent.Parent.Parent.FullName, "example", "bin", output.Parent.Name, output.Name, "Example.dll");
            foreach (var arg in new[] { dll, server, "--data", _data })
            {
                info.ArgumentList.Add(arg);
            }
            // The device language then matches none, so the app keeps its default (ru).
            info.Environment["DOTNET_SYSTEM_GLOBALIZATION_INVARIANT"] = "1";
            _process = Process.Start(info);
            // The handlers are attached before BeginOutputReadLine, so no line arrives before they
            // are in place.
            _process.OutputDataReceived += (_, e) =>
            {
                // A null line means output has ended; CompleteAdding makes TryTake return at once
                // instead of waiting out the deadline.
                if (e.Data == null)
                {
                    _screenLines.CompleteAdding();
                }
                else if (e.Data.StartsWith("[sound]"))
                {
                    lock (_sounds)
                    {
                        _sounds.Add(e.Data);
                    }
                }
                else
                {
                    _screenLines.Add(e.Data);
                }
            };
            // Stderr is kept only for the failure messages.
            _process.ErrorDataReceived += (_, e) => _log.Enqueue(e.Data);
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public void Send(params string[] commands)
        {
            foreach (var command in commands)
            {
                _process.StandardInput.WriteLine(command);
            }
            _process.StandardInput.Flush();
        }

        public string Show()
        {
            // The host answers "show" with its screen lines followed by a "--" line.
            Send("show");
            var screen = new StringBuilder();
            var deadline = DateTime.UtcNow + Timeout;
            string line = null;
            // Reading stops at "--", when the deadline passes, or when output has ended.
            while (_screenLines.TryTake(out line, Left(deadline)) && line != "--")
            {
                screen.AppendLine(line);
            }
            Assert.True(line == "--", "No complete screen. Log:\n" + Log());
            return screen.ToString();
        }

        // Shows the screen until it holds every text, within the timeout.
        public string Until(params string[] texts) => Until(s => texts.All(s.Contains), string.Join(", ", texts));

        /// <summary>
        /// Polls every 200 ms; the deadline is checked only after a screen has been tested, so at
        /// least one screen is always tried.
        /// </summary>
        public string Until(Func<string, bool> done, string what)
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (true)
            {
                var screen = Show();
                if (done(screen))
                {
                    return screen;
                }
                Assert.True(DateTime.UtcNow < deadline, $"The screen never showed {what}:\n{screen}\nLog:\n{Log()}");
                Thread.Sleep(200);
            }
        }

        public int Sounds(string clip)
        {
            lock (_sounds)
            {
                // The space after the clip name keeps one clip from matching another whose name
                // starts with it.
                return _sounds.Count(s => s.StartsWith($"[sound] {clip} "));
            }
        }

        public bool Exited() => _process.WaitForExit(Timeout);

        public void Dispose()
        {
            // Writing "quit" throws IOException when the process has already gone, for example
            // after the quit test.
            try
            {
                Send("quit");
                _process.WaitForExit(TimeSpan.FromSeconds(5));
            }
            catch (IOException)
            {
            }
            if (!_process.HasExited)
            {
                // Kill(true) also ends the process's children.
                _process.Kill(true);
            }
            _process.Dispose();
            Directory.Delete(_data, true);
        }

        // The lines that tell what went wrong (the rest are service registrations).
        private string Log() => string.Join("\n", _log.Where(l => l != null && !l.StartsWith("Registered ")).TakeLast(30));

        /// <summary>
        /// Clamped at zero, so once the deadline has passed TryTake no longer blocks.
        /// </summary>
        private static TimeSpan Left(DateTime deadline) => deadline > DateTime.UtcNow ? deadline - DateTime.UtcNow : TimeSpan.Zero;
    }
}
