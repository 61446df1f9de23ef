using System;
using System.IO;
using Xunit;

// The tools write to the one Console and share LicenseWrapper's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LocksmithCore.Tests
{
    /// <summary>
    /// The licence tools, started through MainPolicyRollout.Main as a user starts them.
    /// </summary>
    public class ToolTests
    {
        /// <summary>
        /// Writes a licence file and returns its path without the .lic extension, as the server tools take it.
        /// </summary>
        internal static string WriteLicense(string contents)
        {
            // The N format gives 32 hex digits without hyphens, so each test gets a distinct plain
            // file name.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            File.WriteAllText(path + ".lic", contents);
            return path;
        }

        internal const string GoodLicense = "IPSC_LIMITED_POLICY 1.0\nIPSC_DEVICES 2.0\nIPSC_DEMO 3.0\n";

        /// <summary>
        /// Runs the program with the arguments and returns what it printed, and what it threw.
        /// </summary>
        private static string Run(out Exception thrown, params string[] args)
        {
            // Console.Out is swapped for a StringWriter and restored in finally, so a tool that
            // throws cannot leave later tests writing into this writer.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Record.Exception catches whatever Main throws and returns it, or null if nothing
                // is thrown, so the output can still be returned for checking.
                thrown = Record.Exception(() => MainPolicyRollout.Main(args));
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        [Fact]
        public void NoOrUnknownToolNameListsTheTools()
        {
            Exception thrown;
            // No arguments and an unknown name both print the usage line, with every key of the
            // tool table joined by comma and space in table order.
            Assert.Contains("LoadLicenseToLicenseServerTool", Run(out thrown));
            Assert.Contains("CheckOutPCLTool, CheckInPCLTool, LicenseStatusCheckPCLTool, LicenseStatusCheckTool", Run(out thrown, "NoSuchTool"));
            Assert.Null(thrown);
        }

        [Fact]
        public void LoadLicenseAcceptsAFileHoldingTheFeatureAndRejectsOneWithout()
        {
            Exception thrown;
            string good = WriteLicense(GoodLicense) + ".lic";
            // The named feature must be in the file. A file holding only IPSC_CMPS is reported
            // invalid, and no success line is printed.
            Assert.Contains("success load license for feature: IPSC_DEMO", Run(out thrown, "LoadLicenseToLicenseServerTool", "IPSC_DEMO", good));

            string other = WriteLicense("IPSC_CMPS 1.0\n") + ".lic";
            string output = Run(out thrown, "LoadLicenseToLicenseServerTool", "IPSC_DEMO", other);
            Assert.Contains("invalid license file: " + other, output);
            Assert.DoesNotContain("success", output);
        }

        [Theory]
        [InlineData("CheckOutPCLTool", "ERROR - 3 arguments expected")]
        [InlineData("CheckInPCLTool", "ERROR - 4 arguments expected")]
        [InlineData("LicenseStatusCheckPCLTool", "ERROR - 2 arguments expected")]
        [InlineData("LicenseStatusCheckTool", "ERROR - 2 arguments expected")]
        [InlineData("LoadLicenseToLicenseServerTool", "ERROR - 2 arguments expected")]
        public void WrongNumberOfArgumentsPrintsTheErrorLine(string tool, string expected)
        {
            Exception thrown;
            // Each tool gets only the address. The expected text gives the argument count each
            // tool needs, not counting the tool name.
            Assert.Contains(expected, Run(out thrown, tool, "127.0.0.1"));
        }

        [Theory]
        [InlineData("CheckOutPCLTool", "3")]
        [InlineData("CheckInPCLTool", "3", "IPSC_DEMO")]
        public void CheckOutAndInLogAMissingLicenseFile(string tool, params string[] rest)
        {
            Exception thrown;
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The arguments are tool, address and license path, then each tool's own extra values.
            // The path names no file, and these tools print an error line instead of throwing.
            string[] args = new string[3 + rest.Length];
            args[0] = tool;
            args[1] = "127.0.0.1";
            args[2] = missing;
            rest.CopyTo(args, 3);

            Assert.Contains(missing + " ERROR -- license file does not exist", Run(out thrown, args));
            Assert.Null(thrown);
        }

        [Theory]
        [InlineData("LicenseStatusCheckPCLTool")]
        [InlineData("LicenseStatusCheckTool")]
        public void StatusChecksFailOnAMissingLicenseFile(string tool)
        {
            Exception thrown;
            Run(out thrown, tool, "127.0.0.1", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            // Unlike check-out and check-in, the status tools let the missing file surface as
            // FileNotFoundException.
            Assert.IsType<FileNotFoundException>(thrown);
        }

        [Fact]
        public void CheckOutReadsTheLicenseFileThenFailsInLicenseWrapperInit()
        {
            Exception thrown;
            // The path is passed without .lic, as WriteLicense returns it. The output shows the
            // file read and the demo feature found before Init fails for lack of a server, so the
            // closing done line never prints and the exception reaches the caller.
            string output = Run(out thrown, "CheckOutPCLTool", "127.0.0.1", WriteLicense(GoodLicense), "3");

            Assert.Contains("About to read in license file", output);
            Assert.Contains("About to contact 127.0.0.1", output);
            Assert.Contains("LicenseWrapper.Init - demo feature: IPSC_DEMO version: 3.0", output);
            Assert.Contains("LicenseWrapper.Init - unexpected ERROR", output);
            Assert.DoesNotContain("done ..", output);
            Assert.NotNull(thrown);
        }
    }
}
