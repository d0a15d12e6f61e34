/*
 * Runs subinacl.exe from the current directory against one Windows service to grant, deny or
 * revoke a user's access, and reports success as a bool. Each call adds an /errorlog switch and
 * waits for the process to finish. Any text in that log, or any exception, counts as failure, and
 * the reason is written to the console.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Talrorio.Depot.App
{
    class Subinacl
    {
        private string exePath;

        private string errorLog;

        private string service;

        public Subinacl(string service)
        {
            this.service = service;

            string currentDirectory = Directory.GetCurrentDirectory();
            // The executable path is fixed from the current directory now, while the log path
            // stays relative and is resolved again on each run.
            this.exePath = currentDirectory + "\\subinacl.exe";
            this.errorLog = ".\\subinacl_error.log";
        }

        private static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "");
        }

        private bool Execute(string parameters)
        {
            parameters = "/errorlog=" + this.errorLog + " " + parameters;
            bool result = true;

            try
            {
                Process process = new Process()
                {
                    StartInfo = { FileName = this.exePath, Arguments = parameters, UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true }
                };
                process.Start();
                // The redirected output is read to its end, so subinacl never blocks on a full pipe;
                // then it waits without a timeout, so a hanging subinacl blocks the caller.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                // If no log file exists, FileInfo.Length throws, and the catch below reports
                // failure.
                if (new FileInfo(this.errorLog).Length > 0)
                {
                    string error = File.ReadAllText(this.errorLog, Encoding.UTF8);

                    if (error.Length > 0)
                    {
                        result = false;
                        Console.WriteLine(error);
                    }
                }
            }
            catch (Exception e)
            {
                result = false;
                Console.WriteLine(e.Message);
            }

            return result;
        }

        public bool Grant(string user)
        {
            return Execute("/SERVICE \"" + this.service + "\" /GRANT=\"" + StripQuotes(user) + "\"");
        }

        public bool Deny(string user)
        {
            return Execute("/SERVICE \"" + this.service + "\" /DENY=\"" + StripQuotes(user) + "\"");
        }

        public bool Revoke(string user)
        {
            return Execute("/SERVICE \"" + this.service + "\" /REVOKE=\"" + StripQuotes(user) + "\"");
        }
    }
}
