namespace LocksmithCore
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// MainPolicyRollout - the program's start: runs the license tool named by the first argument
    /// </summary>
    public class MainPolicyRollout
    {
        #region Fields

        /// <summary>
        /// tools the license tools by name
        /// </summary>
        private static readonly Dictionary<string, Action<string[]>> tools = new Dictionary<string, Action<string[]>>
        {
            { "CheckOutPCLTool", CheckOutPCLTool.Main },
            { "CheckInPCLTool", CheckInPCLTool.Main },
            { "LicenseStatusCheckPCLTool", LicenseStatusCheckPCLTool.Main },
            { "LicenseStatusCheckTool", LicenseStatusCheckTool.Main },
            { "LoadLicenseToLicenseServerTool", LoadLicenseToLicenseServerTool.Main }
        };
        #endregion Fields

        #region Methods

        /// <summary>
        /// Main - run a license tool
        /// </summary>
        /// <param name="args">arg0 is the tool name, the remaining arguments are the tool's</param>
        public static void Main(string[] args)
        {
            Action<string[]> tool;

            if (args.Length == 0 || !tools.TryGetValue(args[0], out tool))
            {
                Console.WriteLine("usage: LocksmithCore.exe <tool> [arguments] - tools: " + string.Join(", ", tools.Keys));
                return;
            }

            tool(args.Skip(1).ToArray());
        }
        #endregion Methods
    }
}
