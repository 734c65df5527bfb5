// Part of the Office stand-in, and compiled into the PDFRender4NET stand-in too: runs the
// command-line tools that take their place here (LibreOffice's soffice, poppler's pdfinfo and
// pdftoppm) and returns what they print.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Microsoft.Office
{
    internal static class Tool
    {
        // Runs fileName with arguments and returns its standard output; an error exit throws with
        // what the tool wrote to its standard error.
        public static string Run(string fileName, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.CreateNoWindow = true;
            using (Process process = Process.Start(info))
            {
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(fileName + " failed (" + process.ExitCode + "): " + error.Result.Trim());
                }
                return output;
            }
        }

        public static string Quote(string argument)
        {
            return "\"" + argument + "\"";
        }

        // The page count that pdfinfo prints for a PDF file.
        public static int PdfPageCount(string pdfFile)
        {
            foreach (string line in Run("pdfinfo", Quote(pdfFile)).Split('\n'))
            {
                if (line.StartsWith("Pages:", StringComparison.Ordinal))
                {
                    return int.Parse(line.Substring(6).Trim());
                }
            }
            throw new InvalidOperationException("pdfinfo gave no page count for " + pdfFile + ".");
        }
    }
}
