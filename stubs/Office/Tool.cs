// Part of the Office stand-in: runs the command-line tools that take Office's place here
// (LibreOffice's soffice, poppler's pdfinfo) and returns what they print.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Microsoft.Office
{
    internal static class Tool
    {
        // Runs fileName with arguments, waits at most timeout ms and returns its standard output.
        // A tool that can't start, runs too long or exits with an error gives a COMException, as a
        // failing Office call would.
        public static string Run(string fileName, string arguments, int timeout)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                Task<string> error = process.StandardError.ReadToEndAsync();
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(timeout))
                {
                    process.Kill();
                    throw new COMException(fileName + " did not finish in " + timeout / 1000 + " s.");
                }
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new COMException(fileName + " failed (" + process.ExitCode + "): " + error.Result.Trim());
                }
                return output.Result;
            }
        }

        public static string Quote(string argument)
        {
            return "\"" + argument + "\"";
        }

        // The page count that pdfinfo prints for a PDF file.
        public static int PdfPageCount(string pdfFile)
        {
            foreach (string line in Run("pdfinfo", Quote(pdfFile), 30000).Split('\n'))
            {
                if (line.StartsWith("Pages:", StringComparison.Ordinal))
                {
                    return int.Parse(line.Substring(6).Trim());
                }
            }
            throw new COMException("pdfinfo gave no page count for " + pdfFile + ".");
        }
    }
}
