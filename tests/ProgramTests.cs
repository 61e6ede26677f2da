/*
 * Tests drive Program's private static methods through reflection: Call finds a method by name and
 * invokes it, and CaptureConsole swaps Console.Out for a StringWriter so printed text can be
 * checked. Main is checked for its two-line output on a system it does not recognise. RunUpdate is
 * checked with ProcessArguments' joined string against a stub tool, and for its message when the
 * tool cannot start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Starter.Tests
{
    // The jobs of Program, reached by reflection since its members are private statics. They stay in
    // one class so that the tests that capture the console run one after another.
    public class ProgramTests
    {
        /// <summary>
        /// Passing true makes GetType throw when the type or assembly is missing, rather than
        /// returning null for Call to fail on later.
        /// </summary>
        static readonly Type program = Type.GetType("Micron_mSATA_Win7orWin8.Program, Starter", true);

        static object Call(string name, params object[] args) =>
            program.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        static string CaptureConsole(Action action)
        {
            TextWriter original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            // The finally restores the real writer even if the action throws, so later output
            // still reaches the console.
            try { action(); }
            finally { Console.SetOut(original); }
            return output.ToString();
        }

        [Fact]
        public void MainPrintsBannerThenNoticeOnAnUnrecognisedSystem()
        {
            // The cast makes the array Main's single argument instead of being spread as Call's
            // params.
            string output = CaptureConsole(() => Call("Main", (object)new[] { "/a", "/b" }));

            string[] lines = output.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("HP Micron mSATA firmware update starter utility", lines[0]);
            Assert.Contains("only works on Windows Vista and later", lines[1]);
        }

        [Fact]
        public void RunUpdateLaunchesTheToolWithTheJoinedArguments()
        {
            string tool = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/update-tool"));
            string received = Path.Combine(Environment.CurrentDirectory, "update-tool-args.txt");
            // A space, a trailing backslash and embedded quotes must all survive joining and
            // reparsing to match exactly.
            string[] args = new[] { "/f", "image.bin", @"C:\My Files\", @"say ""hi""" };
            // Deleting first stops a file from an earlier run from passing this test.
            File.Delete(received);

            Call("RunUpdate", tool, Call("ProcessArguments", (object)args));

            // Polling every 50 ms for up to 20 seconds allows for the file appearing only after
            // RunUpdate returns.
            var clock = Stopwatch.StartNew();
            while (!File.Exists(received) && clock.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(50);
            Assert.Equal(args, File.ReadAllLines(received));
        }

        [Fact]
        public void RunUpdatePrintsTheProblemWhenTheToolCannotStart()
        {
            string output = CaptureConsole(() => Call("RunUpdate", "no-such-update-tool.exe", "/a "));

            Assert.StartsWith(" Running Micron update utility problem - ", output);
        }
    }
}
