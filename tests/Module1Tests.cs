/*
 * Both tests launch the compiled program as a child process, passing a frame limit through the
 * PEACE_FRAMES environment variable. They capture its standard output as trace lines and assert on
 * those lines and on the exit code. The first test checks that the frame-0 setup runs for exactly
 * the requested frames. The second checks that exactly one later object is created at frame 155
 * and pushed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace peDominoc01.Tests
{
    public class Module1Tests
    {
        // Runs the built program through the engine stand-in, its window closing after the given frames.
        static (int exitCode, string[] trace) Run(int frames)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "peDominoc01.dll"));
            start.Environment["PEACE_FRAMES"] = frames.ToString();
            using var program = Process.Start(start);
            // All output is read before WaitForExit so a full output pipe cannot block the child.
            // Empty entries are removed so a trailing newline adds no blank line.
            var trace = program.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            program.WaitForExit();
            return (program.ExitCode, trace);
        }

        /// <summary>
        /// Returns up to count words after the first word equal to name. For "x frame 155 y",
        /// Field(line, "frame", 1) gives ["155"]. If name is absent, the result is empty and
        /// indexing [0] throws, which fails the test.
        /// </summary>
        static string[] Field(string line, string name, int count) =>
            line.Split(' ').SkipWhile(word => word != name).Skip(1).Take(count).ToArray();

        [Fact]
        public void StartBuildsTheTowerAndRunsTheSceneUntilTheWindowCloses()
        {
            var (exitCode, trace) = Run(100);

            Assert.Equal(0, exitCode);
            Assert.Contains(trace, line => line.StartsWith("init"));
            Assert.Contains("ground", trace);
            var created = trace.Where(line => line.StartsWith("create ")).ToArray();
            Assert.Equal(105, created.Length);
            Assert.All(created, line => Assert.Equal("0", Field(line, "frame", 1)[0]));
            Assert.Equal(new[] { "-4.4", "-6", "0.3" }, Field(created[0], "pos", 3));
            Assert.Equal(new[] { "0.15", "0.5", "0.5" }, Field(created[0], "size", 3));
            Assert.Equal(new[] { "-1.15", "-6", "5.254" }, Field(created[104], "pos", 3));
            Assert.Equal(new[] { "0.5", "0.5", "0.12" }, Field(created[104], "size", 3));
            var shutdown = Assert.Single(trace, line => line.StartsWith("shutdown"));
            Assert.Equal("100", Field(shutdown, "frames", 1)[0]);
            Assert.NotEqual("0", Field(shutdown, "steps", 1)[0]);
        }

        [Fact]
        public void DropObjectDropsOneObjectOntoTheTowerAtFrame155()
        {
            var (exitCode, trace) = Run(200);

            Assert.Equal(0, exitCode);
            // Skipping the 105 frame-0 creations leaves only later ones, and Single requires
            // exactly one.
            var dropped = Assert.Single(trace.Where(line => line.StartsWith("create ")).Skip(105));
            var id = dropped.Split(' ')[1];
            Assert.Equal("155", Field(dropped, "frame", 1)[0]);
            // The dropped object must start above 5.3, higher than the last tower block's z of
            // 5.254.
            Assert.True(float.Parse(Field(dropped, "pos", 3)[2], CultureInfo.InvariantCulture) > 5.3f);
            var force = Assert.Single(trace, line => line.StartsWith("force "));
            Assert.Equal(id, force.Split(' ')[1]);
            // The word at index 4 of the force line must be negative.
            Assert.True(float.Parse(force.Split(' ')[4], CultureInfo.InvariantCulture) < 0);
            Assert.Equal("200", Field(Assert.Single(trace, line => line.StartsWith("shutdown")), "frames", 1)[0]);
        }
    }
}
