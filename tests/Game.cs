/*
 * Starts the compiled game as a separate process inside a pseudo-terminal in its own temporary
 * folder, and lets a test type keys and wait for text. A background task copies everything the
 * game prints into a shared buffer, and Expect, Step and Exit read from it under the same lock.
 * The seen cursor only moves forward, so each wait matches only output that came after the
 * previous match. Level files go into the same folder, which is the game's working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Pac_Man.Tests
{
    // Runs the built game in a pseudo-terminal (script), in a temporary folder, as a player would.
    sealed class Game : IDisposable
    {
        /// <summary>
        /// ANSI escape sequences for the arrow keys and End, which Step writes raw to the game's
        /// input.
        /// </summary>
        public const string Up = "\x1b[A", Down = "\x1b[B", Right = "\x1b[C", End = "\x1b[F";
        readonly string dir = Directory.CreateTempSubdirectory().FullName;
        readonly StringBuilder screen = new StringBuilder();
        readonly Process process;
        readonly Task reader;
        /// <summary>
        /// Index in screen just past the last matched text.
        /// </summary>
        int seen;

        public Game()
        {
            string dll = Path.Combine(AppContext.BaseDirectory, "Pac_Man.dll");
            // script runs dotnet in a pseudo-terminal so the game sees a real terminal; the
            // typescript goes to /dev/null, so redirected stdout is the only copy of the output.
            var info = new ProcessStartInfo("script", new[] { "-qfec", "dotnet \"" + dll + "\"", "/dev/null" })
            {
                WorkingDirectory = dir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            info.Environment["TERM"] = "xterm";
            process = Process.Start(info);
            // The read loop ends only when Read returns 0 at end of stream; PulseAll wakes any
            // Expect waiting for new text.
            reader = Task.Run(() =>
            {
                var buffer = new char[4096];
                int n;
                while ((n = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    lock (screen) { screen.Append(buffer, 0, n); Monitor.PulseAll(screen); }
            });
        }

        public void Level(string name, string json) => File.WriteAllText(Path.Combine(dir, name), json);

        // Waits for text after what was already seen and returns the output up to its end.
        public string Expect(string text)
        {
            var deadline = DateTime.Now.AddSeconds(30);
            lock (screen)
            {
                int at;
                // Monitor.Wait releases the lock so the reader can append. The deadline is checked
                // first so the remaining wait time is never negative.
                while ((at = screen.ToString().IndexOf(text, seen, StringComparison.Ordinal)) < 0)
                    if (deadline < DateTime.Now || !Monitor.Wait(screen, deadline - DateTime.Now))
                        throw new TimeoutException("No \"" + text + "\" in: " + screen);
                // Example: with seen 10 and text "ab" found at 15, it returns characters 10 to 16
                // and seen becomes 17.
                string shown = screen.ToString(seen, at + text.Length - seen);
                seen = at + text.Length;
                return shown;
            }
        }

        public string Step(string keys, string text)
        {
            process.StandardInput.Write(keys);
            process.StandardInput.Flush();
            return Expect(text);
        }

        // Sends keys and waits for the game to end; returns what it showed after the last Expect.
        public string Exit(string keys)
        {
            process.StandardInput.Write(keys);
            process.StandardInput.Flush();
            // The reader finishes only after the game closes its output.
            if (!reader.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The game did not end: " + screen);
            // Returns all output not yet matched, without advancing seen.
            lock (screen) return screen.ToString(seen, screen.Length - seen);
        }

        public void Dispose()
        {
            // Kills script and its dotnet child before their working directory is deleted.
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(dir, true);
        }
    }
}
