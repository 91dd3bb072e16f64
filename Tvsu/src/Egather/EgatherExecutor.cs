/*
 * Runs ia.exe through the TvsuCommandLauncher.exe helper and returns an EgatherParser over the XML
 * report that the run writes. Each public Execute method pairs one argument set with its output
 * file and passes both to ExecuteEgather. ExecuteEgather waits for any IA process already running,
 * launches the tool via RunAsWindowsService, and turns a non-zero exit code into one of three
 * exception types. The tool and launcher paths are built once, in static fields, from the install
 * directory. RunCmd is a separate launcher that starts a command directly, without the helper.
 */
using System;
using System.Diagnostics;
using System.IO;
using Tvsu.Egather.Exceptions;

namespace Tvsu.Egather
{
    public class EgatherExecutor
    {
        private const string EGATHERFILE = "ia.exe";
	private const string EGATHERFILECOMPLETE = "sysreco";
	private const string EGATHERFILEMIN = "sysrecomin";
        private const string windowsService = "TvsuCommandLauncher.exe";
        private const string ACTION_PARAM = " /execute ";
        private const string DIRECTORY_PARAM = " /directory ";
        private const string INSTALL_TYPE_PARAM = " /type COMMAND";
        private const string ARGS_PARAM = " /arguments ";
        private const string TIMEOUT = " /timeout 300000";
        private const string SECURITY_CODE = " /securitycode ";

        /// <summary>
        /// Both directories come from the same InstallDirectory value and are joined to file names
        /// by plain concatenation, so that value must end with a path separator.
        /// </summary>
        private static string tvsuDirectory = Tvsu.Environment.EnvironmentManager.InstallDirectory;
        private static string installDirectory = Tvsu.Environment.EnvironmentManager.InstallDirectory;
        private static string egatherPath = installDirectory+@"egather\";

        /// <summary>
        /// The -filename value has no extension, while ExecuteEgatherComplete parses the same base
        /// name with ".XML" added.
        /// </summary>
        private static String egatherCompleteArgs = "-filename\"" + egatherPath + EgatherExecutor.EGATHERFILECOMPLETE + "\" -silent -local "+
                                                        "-section SYSTEM_SUMMARY REGIONAL_SETTINGS SMBIOS_INFORMATION Firmware_Information Installed_Software "+
	                                                    "SMBIOS_INFORMATION DEVICE_DRIVERS_AND_SERVICES IDE_DEVICE_INFORMATION DEVICE_MANAGER_SETTINGS " +
	                                                    "-p device_manager enable_hardwareid";
        /// <summary>
        /// Differs from the complete set only by leaving out DEVICE_MANAGER_SETTINGS. It names the
        /// same sysreco output, so a medium run and a complete run write to one file.
        /// </summary>
        private static String egatherMediumArgs = "-filename\"" + egatherPath + EgatherExecutor.EGATHERFILECOMPLETE + "\" -silent -local " +
                                            "-section SYSTEM_SUMMARY REGIONAL_SETTINGS SMBIOS_INFORMATION Firmware_Information Installed_Software " +
                                            "SMBIOS_INFORMATION DEVICE_DRIVERS_AND_SERVICES IDE_DEVICE_INFORMATION " +
                                            "-p device_manager enable_hardwareid";
        /// <summary>
        /// Uses -probes instead of -section, has no -silent flag, and writes to its own sysrecomin
        /// file.
        /// </summary>
        private static String egatherMinimalArgs = "-filename\"" + egatherPath + EgatherExecutor.EGATHERFILEMIN + "\" -probes REGIONAL_SETTINGS GATHERER_INFORMATION SYSTEM_SUMMARY -local";
        private Tvsu.Util.Log.TvsuLogger tvsuLogger = Tvsu.Util.Log.TvsuLogger.Instance;

        public EgatherExecutor()
        {
            
        }
        /// <summary>
        /// Runs command in directory through the launcher, with a hidden window, and blocks until
        /// it exits. Returns the launcher's exit code, or -1 if anything throws. ExecuteEgather
        /// maps that -1 to EgatherRuntimeException.
        /// </summary>
        private int RunAsWindowsService(string directory, string command, string arguments)
        {            
            int rc = 9;
            try
            {
                //Escape quotes in script arguments
                directory = directory.Replace("\"", "\"\"\"");
                // Each quote becomes three quotes. For example, -filename"C:\e\sysreco" becomes
                // -filename"""C:\e\sysreco""".
                command = command.Replace("\"", "\"\"\"");
                arguments = arguments.Replace("\"", "\"\"\"");

                Process cmdProcess = new Process();
                ProcessStartInfo startInfo;
                // The values are appended without surrounding quotes. This builds " /execute
                // ia.exe /arguments <args> /directory <dir> /type COMMAND /timeout 300000".
                string progArgs = ACTION_PARAM + command + ARGS_PARAM + arguments + DIRECTORY_PARAM + directory + INSTALL_TYPE_PARAM + TIMEOUT;
                startInfo = new ProcessStartInfo(tvsuDirectory + windowsService, progArgs);
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                cmdProcess.StartInfo = startInfo;

                tvsuLogger.Info(progArgs);
                tvsuLogger.Info("FileName Path: " + cmdProcess.StartInfo.FileName);

                cmdProcess.Start();
                // WaitForExit() with no timeout blocks until the process ends, so the loop body
                // normally runs once. ExitCode can only be read after the process has exited.
                while (!cmdProcess.HasExited){
                    cmdProcess.WaitForExit();
                }

                rc = cmdProcess.ExitCode;
                cmdProcess.Close();
            }
            catch (Exception ex)
            {
                tvsuLogger.Severe("Error executing command.", ex);
                return -1;
            }
            
            return rc;
        }

        /// <summary>
        /// Starts cmd directly with a normal window, using the single-argument constructor when
        /// sArgs is null or empty. Returns the exit code. If anything throws before ExitCode is
        /// read, it logs warnings and returns the initial 9 instead of rethrowing.
        /// </summary>
        private int RunCmd(string cmd, string sArgs)
        {
            int rc = 9;
            try
            {
                
                Process cmdProcess = new Process();
                ProcessStartInfo startInfo;

                if (sArgs == null || sArgs == ""){
                    startInfo = new ProcessStartInfo(cmd);
                }
                else{
                    startInfo = new ProcessStartInfo(cmd, sArgs);
                }
                
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                cmdProcess.StartInfo = startInfo;
                tvsuLogger.Info("\nFileName Path: {0}\n" + cmdProcess.StartInfo.FileName);
                cmdProcess.Start();
                while (!cmdProcess.HasExited)
                {
                    cmdProcess.WaitForExit();
                }

                rc = cmdProcess.ExitCode;
                cmdProcess.Close();
            }
            catch (Exception ex)
            {
                tvsuLogger.Warning("eGatherer recognition proccess was interrupted");
                tvsuLogger.Warning("Exception: {0}",ex);
                return rc;
            }
            return rc;
        }

        /// <summary>
        /// Waits for a running IA, runs ia.exe with args, and parses fileOutput only when the exit
        /// code is 0.
        /// </summary>
        private EgatherParser ExecuteEgather(String fileOutput, String args) {
            int rc = 9;
            // Starts as an empty array so the finally loop has nothing to dispose if GetProcesses
            // throws.
            Process[] processlist = new Process[0];
            try
            {
                processlist = Process.GetProcesses();
                foreach (Process p in processlist)
                {
                    if (Telrevex.Util.StringUtilities.Compare(p.ProcessName, "IA", true))
                    {
                        //Wait for the egatherer to run if it is open
                        p.WaitForExit(120000);
                        break;
                    }
                }
            }catch(Exception){
                // A failure while scanning processes is only logged; the run goes ahead.
                tvsuLogger.Severe("An error occurred while checking if IA is running.");
            }
            finally
            {
                // Disposes every Process object in the snapshot, including the one that was waited
                // on.
                foreach (Process p in processlist)
                {
                    p.Dispose();
                }
            }
            rc = RunAsWindowsService(egatherPath,EgatherExecutor.EGATHERFILE,args);
            tvsuLogger.Info("RC eGatherer: " + rc);
            if (rc != 0)
            {
                // Exit code 1 means the output file could not be opened or written.
                if (rc == 1)
                {
                    tvsuLogger.Severe("Failed to open or write the output file -> "+args);
                    throw new EgatherIOException("Failed to open or write the output file");
                }
                else if (rc == -1)
                {
                    tvsuLogger.Severe("Failed to execute TVIA program.");
                    throw new EgatherRuntimeException("Failed to execute TVIA program");
                }
                else
                {
                    // Any other non-zero code is reported by number. For example, 5 gives
                    // "internal error 5, program abort()".
                    tvsuLogger.Severe("Internal error " + rc + ", program abort.");
                    throw new EgatherGeneralException("internal error " + rc + ", program abort()");
                }
            }

            // The parser is created only after a 0 exit code, from the file path the caller passed
            // in.
            return new EgatherParser(fileOutput);
        }
        public EgatherParser ExecuteEgatherComplete()
        {
            return ExecuteEgather(egatherPath + EGATHERFILECOMPLETE+".XML", egatherCompleteArgs);
        }
	public EgatherParser ExecuteEgatherMedium()
        {
            // Reads the same sysreco.XML file that ExecuteEgatherComplete reads.
            return ExecuteEgather(egatherPath + EGATHERFILECOMPLETE+".XML", egatherMediumArgs);
        }
        public EgatherParser ExecuteEgatherMinimal()
        {
            return ExecuteEgather(egatherPath + EGATHERFILEMIN+".XML", egatherMinimalArgs);
        }
      
    }
}
