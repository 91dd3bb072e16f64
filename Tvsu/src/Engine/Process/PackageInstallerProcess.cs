/*
 * Installs a session's requested updates in a computed order and records each outcome in the
 * update database. PreProcess copies the session's install and deferred lists, orders the install
 * list through the coreq engine and OrderPackage, and marks the updates pending. PreProcess must
 * run before Start, because it assigns the database and the lists that Start uses. Start marks
 * updates whose files are missing or fail their CRC as download failed, defers the deferred list,
 * then installs the rest one at a time. Before an update that forces a reboot, the updates after
 * it are saved as install-after-reboot and a Run entry is written so the program resumes after the
 * restart; that entry is removed again when the install fails. PostProcess turns updates still in
 * the pick-list state into failures and hands the combined list back to the session.
 */
using System;
using System.IO;
using System.Collections;
using Tvsu.Beans;
using Tvsu.Environment;
using Tvsu.Util;
using Tvsu.GenericPackageInstaller;
using Tvt.XmlPackageProcessor;
using Tvt.FileDownloader;
using Tvsu.Gur;
using Tvsu.Coreq;
using Tvsu.Egather;
using Tvsu.Sdk.Event;

using Tvsu.ETW;

using Tvsu.UNC_Authenticator;
using Tvt.UNC_Authenticator;
using Tvt.Util.Log;
using System.Xml;
using Microsoft.Win32;

namespace Tvsu.Engine.Process
{

    public class PackageInstallerProcess : AbstractProcess
    {

        private const bool FILE_DO_NOT_EXIST = false;

        /// <summary>
        /// Fixed share of the progress value added in steps of 2 as setup advances: three times in
        /// PreProcess, once in Start and once in InstallNewUpdates, giving 10 by the time the first
        /// update installs.
        /// </summary>
        private int progressBeforeInstalling = 0;

        /// <summary>
        /// Set by Cancel and read only at the top of each install iteration, so an installer that
        /// is already running is not interrupted.
        /// </summary>
        private bool canceled = false;

        /// <summary>
        /// Update objects in install order after PreProcess; null when the session had no update
        /// request.
        /// </summary>
        private ArrayList InstallUpdates;

        private ArrayList DeferredUpdates;

        /// <summary>
        /// Count of non-hidden updates started so far, used as the numerator of the progress
        /// report.
        /// </summary>
        private int totalInstall = 0;
		
		private DataBase database = null;
        private string currentUpdateName = null;
        private static readonly string RUN_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run\";
        private static readonly string CONTINUE_AFTER_REBOOT = "ContinueAfterReboot";
        private static readonly string TVSU = @"Tvsu.exe"" CONTINUEINSTALL";
        private static readonly string SHOWGUI = " SHOWGUI";
        private string groupProcessName = "InstallerGroup";
        private string ProcessName = "PackageInstallerProcess";
        private Tvsu.Util.Log.TvsuLogger logger = Tvsu.Util.Log.TvsuLogger.Instance;
        /// <summary>
        /// Installer of the update being processed, read by the progress getter; it is set back to
        /// null in the finally block after each install attempt.
        /// </summary>
        private Tvsu.GenericPackageInstaller.GenericPackageInstaller currentInstaller = null;
        /// <summary>
        /// Requested updates in the session's original order, before coreq ordering; these are the
        /// same Update objects that are installed, so PostProcess sees their final Status values.
        /// </summary>
        private Update[] requestedUpdates;
		
        public PackageInstallerProcess()
        {
        }


        /// <summary>
        /// Builds a fresh event on every read, combining the fixed setup progress with the share of
        /// completed updates and the current installer's progress.
        /// </summary>
        public override IEvent progress
        {
            get
            {

                InstallProcessEvent progressEvent = new InstallProcessEvent();
                progressEvent.CurrentDescriptionInstalling = currentUpdateName;
                progressEvent.CurrentUpdateInstalled = totalInstall;
                progressEvent.TotalUpdatesToInstall = CountUpdateToShow(InstallUpdates);
                progressEvent.ProcessName = ProcessName;
                progressEvent.GroupProcessName = groupProcessName;
                //as progress is sent for a specific package, we need to calculate the total progress
                int progressOfInstallation = (currentInstaller == null) ? 0 : currentInstaller.Progress;
                if (InstallUpdates != null && InstallUpdates.Count > 0)
                {
                    int progressPerUpdate = progressOfInstallation / InstallUpdates.Count;
                    // Previous updates share 80 points in total. Example: 4 updates, the 2nd one
                    // running at installer progress 50, and 10 setup points gives 1*80/4=20, plus
                    // 50/4=12, plus 10, for a total of 42. totalInstall counts only shown updates
                    // while Count includes hidden ones.
                    int progressOfPreviousUpdates = (totalInstall == 0) ? 0 : (int)((totalInstall - 1) * 80.0 / InstallUpdates.Count);
                    progressEvent.Progress = progressOfPreviousUpdates + progressPerUpdate + progressBeforeInstalling;
                }
                else
                {
                    progressEvent.Progress = progressBeforeInstalling;
                }
                Console.WriteLine("+++++++++++++++++++++Progress: " + progressEvent.Progress);
                return progressEvent;
            }
        }

        public override string GroupProcessName
        {
            get { return groupProcessName; }
        }

        public override string processName
        {
            get { return ProcessName; }
        }



        /// <summary>
        /// Must be called first: it assigns the database singleton and both update lists, and later
        /// steps fail with null references without them.
        /// </summary>
        public override void PreProcess()
        {
            database = DataBase.Instance;

            progressBeforeInstalling += 2;

            if (session.UpdateRequest != null)
            {
                InstallUpdates = new ArrayList(session.UpdateRequest);
                // Snapshot of the request order taken before reordering, so the response handed
                // back in PostProcess keeps the caller's order.
                requestedUpdates = InstallUpdates.ToArray(typeof(Update)) as Update[];
                CoreqEngine coreqEngine = new OrderOfInstallProcessor();
                Update[] updates = coreqEngine.ProcessUpdates(InstallUpdates.ToArray(typeof(Update)) as Update[]);
                // OrderPackage may replace the array with a reordered copy, which is why the list
                // is rebuilt from the returned array.
                OrderPackage(ref updates);
                InstallUpdates = new ArrayList(updates);
            }
            else
            {
                logger.Logger.Log(Level.INFO, "No updates to install");
            }

            progressBeforeInstalling += 2;

            if (session.DeferredUpdates != null)
            {
                DeferredUpdates = new ArrayList(session.DeferredUpdates);
            }
            else
            {
                logger.Logger.Log(Level.INFO, "No updates to defer");
            }
            ChangePendingStatus();

            progressBeforeInstalling += 2;

        }
		
        /// <summary>
        /// Any requested update still in PICK_LIST was never given a final result, so it is
        /// reported as INSTALL_FAILED. The response lists the requested updates first and the
        /// deferred updates after them.
        /// </summary>
        public override void PostProcess()
        {
            ArrayList response = new ArrayList();
            if (requestedUpdates != null)
            {
                if (requestedUpdates.Length > 0)
                {
                    foreach (Update u in requestedUpdates)
                    {
                        if (u.Status == UpdateStatus.PICK_LIST )
                        {
                            u.Status = UpdateStatus.INSTALL_FAILED;
                        }
                    }
                }
                response.AddRange(requestedUpdates);
            }
            if (DeferredUpdates != null)
            {
                response.AddRange(DeferredUpdates);
            }
            session.UpdateResponse = response;
        }

        /// <summary>
        /// Download checks run on both lists first, so the deferral step and the install loop both
        /// see DOWNLOAD_FAILED and skip those updates.
        /// </summary>
        public override void Start()
        {
            progressBeforeInstalling += 2;

            ChangeDownloadFailedUpdates(InstallUpdates);
            ChangeDownloadFailedUpdates(DeferredUpdates);

            if (DeferredUpdates != null)
            {
                ChangeDeferredStatus();
            }

            if (InstallUpdates != null)
            {
                InstallNewUpdates();
            }

        }
        /// <summary>
        /// Moves the first BIOS update so that it sits just before the first update whose reboot
        /// type is BOOT or SHUTDOWN, or at the end of the array if no later update forces a reboot.
        /// Example: B,A,C,R,D becomes A,C,B,R,D, and A,B,C,D with B as the BIOS update becomes
        /// A,C,D,B. Any exception, such as the negative length that arises when the reboot update
        /// comes before the BIOS update, is swallowed and leaves the array unchanged.
        /// </summary>
        private void OrderPackage(ref Update[] upds)
        {
            try
            {
                int indexOfBios = 0;
                int indexOfReboot = 0;
                bool havebios = false;
                Update[] newUpd = new Update[upds.Length];
                // Scanning backwards leaves each index at the lowest matching position.
                // indexOfReboot stays 0 both when no reboot update exists and when the first
                // update forces a reboot.
                for (int i = upds.Length - 1; i >= 0; i--)
                {
                    if (SeverityType.BIOS== upds[i].Package.Severity.Type)
                    {
                        indexOfBios = i;
                        havebios = true;
                    }
                    if (upds[i].Package.Reboot != null
                        && (upds[i].Package.Reboot.Type == RebootType.BOOT || upds[i].Package.Reboot.Type == RebootType.SHUTDOWN))
                    {
                        indexOfReboot = i;
                    }
                }
                // No move is needed when there is no BIOS update, when it is already last, or when
                // the reboot update directly follows it.
                if (indexOfReboot == indexOfBios + 1 || indexOfBios == upds.Length - 1 || !havebios)
                    return;
                if (indexOfBios == 0)
                {
                    if (indexOfReboot == 0)
                    {
                        // The BIOS update is first and nothing after it forces a reboot: shift
                        // everything left by one and put the BIOS update last.
                        Array.Copy(upds, 1, newUpd, 0, upds.Length - 1);
                        newUpd[upds.Length - 1] = upds[0];
                    }
                    else
                    {
                        // Updates between the BIOS update and the reboot update shift left by one;
                        // the reboot update and everything after it keep their positions.
                        Array.Copy(upds, 1, newUpd, 0, indexOfReboot - 1);
                        Array.Copy(upds, indexOfReboot, newUpd, indexOfReboot, upds.Length - indexOfReboot);
                        newUpd[indexOfReboot - 1] = upds[0];
                    }
                }
                else
                {
                    if (indexOfReboot == 0)
                    {
                        // The BIOS update is removed from the middle, the tail closes the gap, and
                        // the BIOS update goes to the end.
                        Array.Copy(upds, 0, newUpd, 0, indexOfBios);
                        Array.Copy(upds, indexOfBios + 1, newUpd, indexOfBios, upds.Length - indexOfBios - 1);
                        newUpd[upds.Length - 1] = upds[indexOfBios];
                    }
                    else
                    {
                        Array.Copy(upds, 0, newUpd,0, indexOfBios);
                        Array.Copy(upds, indexOfBios+1, newUpd, indexOfBios, indexOfReboot - indexOfBios - 1);
                        Array.Copy(upds, indexOfReboot, newUpd, indexOfReboot, upds.Length - indexOfReboot);
                        newUpd[indexOfReboot -1] = upds[indexOfBios];
                    }
                }

                upds = newUpd;
            }
            catch { }
        }
        /// <summary>
        /// PRELOAD updates are skipped because their files are not downloaded. For the other
        /// updates, the first installer file that is absent or fails its CRC check marks the whole
        /// update as DOWNLOAD_FAILED, with the current time as its install date, and ends the check
        /// for that update.
        /// </summary>
        private void ChangeDownloadFailedUpdates(ArrayList list)
        {
            if (list != null)
            {
                foreach (Update upd in list)
                {

                    if (upd.RepositoryType == RepositoryTypes.PRELOAD)
                    {
                        continue;
                    }


                    foreach (FileToDownloadBean installerFile in upd.GetInstallerFiles())
                    {
                        if (!File.Exists(installerFile.LocalPath) || !Tvsu.Util.StringUtil.CheckFileCRC(installerFile.LocalPath, installerFile.CRC))
                        {
                            upd.Status = UpdateStatus.DOWNLOAD_FAILED;
                            upd.InstallDate = DateTime.Now.Ticks;
                            database.ChangeStatus(upd, UpdateStatus.DOWNLOAD_FAILED);
                            logger.Logger.Log(Level.INFO, string.Format("The update {0} download failed, the file {1} does not exist or the file's CRC is incorrect.." ,upd.Title,upd.LocalPath));
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Only sets the flag; the install loop fails the remaining updates when it next checks the
        /// flag.
        /// </summary>
        public override void Cancel()
        {
            canceled = true;
        }

        /// <summary>
        /// Called with the index after the rebooting update, so only the updates that still wait
        /// are stored as INSTALL_AFTER_REBOOT for the resumed run.
        /// </summary>
        private void SaveStatus(int first)
        {
            logger.Info("Saving status of the updates for the reboot");
            // Only updates from list position first onward are marked to install after the reboot.
            for (int i = first; i < InstallUpdates.Count; i++)
            {
                Update upd = (Update)InstallUpdates[i];
				
				database.ChangeStatus(upd, UpdateStatus.INSTALL_AFTER_REBOOT);
            }
        }

        /// <summary>
        /// Adds a Run value under HKLM so the program starts again after the restart. The TVSU
        /// constant closes the quote that is opened before the install directory, so the stored
        /// command is the quoted executable path followed by CONTINUEINSTALL, with SHOWGUI appended
        /// when the package came from the user or is a default update.
        /// </summary>
        private void WriteInRegistry()
        {
            System.Environment.CurrentDirectory = EnvironmentManager.InstallDirectory;
            logger.Info("Writing in the registry the key necessary for start ConinueAfterReboot module");
            #region write in the registry
            if (!EnvironmentManager.PackageFromUser && !EnvironmentManager.BDefaultUpdate)
				RegistryUtil.ExecuteRegistryOperation(@"/add /path " + RUN_KEY + " /key " + CONTINUE_AFTER_REBOOT + " /value \"" + EnvironmentManager.InstallDirectory + TVSU + " /type sz");
            else
            {
                RegistryUtil.ExecuteRegistryOperation(@"/add /path " + RUN_KEY + " /key " + CONTINUE_AFTER_REBOOT + " /value \"" + EnvironmentManager.InstallDirectory + TVSU + SHOWGUI + " /type sz");
            }
            #endregion
            // When Tools.IsWin8 reports true, a ShowDesktop.scf file is also copied into the
            // all-users Startup folder if it is not already there; a failed copy is ignored.
            if (Tools.IsWin8())
            {
                string fileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Windows\Start Menu\Programs\Startup\ShowDesktop.scf");
                if (!File.Exists(fileName))
                {
                    try
                    {
                        File.Copy(EnvironmentManager.InstallDirectory + @"\ShowDesktop.scf", fileName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Undoes WriteInRegistry: deletes the ContinueAfterReboot Run value and removes the
        /// Startup-folder file without checking the OS version; a failed delete is ignored.
        /// </summary>
        private void CleanRegistry()
        {
            string fileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Microsoft\Windows\Start Menu\Programs\Startup\ShowDesktop.scf");
            System.Environment.CurrentDirectory = EnvironmentManager.InstallDirectory;
            logger.Info("Cleaning the registry");
            // Add this line to clean registry items when Tvsu exits because of some errors, including dependency checking failure,update install failure, et.,al.
            RegistryUtil.ExecuteRegistryOperation(@"/delete /path " + RUN_KEY + " /key " + CONTINUE_AFTER_REBOOT + " /value \"" + EnvironmentManager.InstallDirectory + TVSU + " /type sz");
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Updates that arrive already marked INSTALL_FAILED are recorded with the current install
        /// date. Declined and deferred updates keep their status, and every other update is stored
        /// as INSTALL_PENDING; only the database changes, not the objects' Status.
        /// </summary>
        private void ChangePendingStatus()
        {
            if (InstallUpdates != null)
            {
                foreach (Update u in InstallUpdates)
                {

                    if (u.Status == UpdateStatus.INSTALL_FAILED)
                    {
                        database.ChangeStatus(u, UpdateStatus.INSTALL_FAILED);
                        u.InstallDate = DateTime.Now.Ticks;
                        database.ChangeInstallDate(u);
                    }
                    else if (u.Status != UpdateStatus.DECLINED && u.Status != UpdateStatus.DEFERRED)
                    {
                        database.ChangeStatus(u, UpdateStatus.INSTALL_PENDING);
                    }
                }
            }
        }

        /// <summary>
        /// An update is not deferred when its download failed or when any coreq in its tree has
        /// failed; the rest get DEFERRED both in the database and on the object, with the current
        /// time as the deferral date.
        /// </summary>
        private void ChangeDeferredStatus()
        {
            foreach (Update u in DeferredUpdates)
            {
                if (u.Status != UpdateStatus.DOWNLOAD_FAILED)
                {
                    if (u != null && u.Detector != null && CoreqInstallFailed(u.Detector.CoreqUpdates))
                        continue;

                    database.ChangeStatus(u, UpdateStatus.DEFERRED);
                    u.DeferredDate = System.DateTime.Now.Ticks;
                    u.Status = UpdateStatus.DEFERRED;
                }
            }

        }

        /// <summary>
        /// Returns true only when the GUR2 evaluation passes. Any exception is logged and counts as
        /// not applicable. The working directory is switched to the update's folder for the
        /// evaluation and always restored in finally.
        /// </summary>
        private bool CheckDependencies(Update update)
        {
            string currentPath = System.Environment.CurrentDirectory;
            

            try
            {
                System.Environment.CurrentDirectory = update.LocalPath;
                // Cached gathered system data is discarded so that the evaluation reads the
                // current machine state, which earlier installs may have changed.
                EgatherManager.InvalidateEgather();
                GUR2 gur = new GUR2();
                gur.SetXmlDescriptor(update);
                gur.EGatherParser = Tvsu.Egather.EgatherManager.Egather;
                // evaluate the dependencies, without checking if the update is installed
                if (gur.EvaluateDependencies(false))
                {
                    logger.Logger.Log( Level.INFO, "Update " + update.Id + " is applicable.");
                    return true;
                }
                
               
            }
            catch (Exception e)
            {
                logger.Logger.Log( Level.INFO, "Update " + update.Id + " is NOT applicable. Error->" + e.Message);

            }
            finally
            {
                // returns this process to its default directory
                System.Environment.CurrentDirectory = currentPath;
            }
            return false;
        }

        /// <summary>
        /// Depth-first walk of the coreq tree that returns true at the first coreq, at any depth,
        /// whose status is DOWNLOAD_FAILED or INSTALL_FAILED. A null array means no failed coreq.
        /// </summary>
        private bool CoreqInstallFailed(Update[] coreqs)
        { 
            bool failed = false;
            if (coreqs != null)
            {
                foreach(Update u in coreqs)
                {
                    if (u.Status == UpdateStatus.DOWNLOAD_FAILED || u.Status == UpdateStatus.INSTALL_FAILED)
                        return true;
                    if (u.Detector.CoreqUpdates != null)
                    {
                        failed = CoreqInstallFailed(u.Detector.CoreqUpdates);
                        if (failed)
                            return true;
                     }

                }
            }
            return failed;

        }

        /// <summary>
        /// Installs the updates in list order. Each update is checked for applicability, then its
        /// coreqs, then installed, and its database status and metrics are recorded. The loop stops
        /// after a successful install that forces a reboot, leaving the rest for the resumed run.
        /// </summary>
        private void InstallNewUpdates()
        {
            this.totalInstall = 0;
            int successInstall = 0;

            progressBeforeInstalling += 2;

            for (int i = 0; i < InstallUpdates.Count; i++)
            {
                // Get the update
                Update update = (Update)InstallUpdates[i];

                // Check the coreq update
                if (update != null &&
                    (update.Status == UpdateStatus.DOWNLOAD_FAILED || update.Status == UpdateStatus.INSTALL_FAILED) )
                {
                    // Updates already failed are skipped without counting toward totalInstall.
                    continue;
                }

                if (canceled)
                {
                    logger.Logger.Log( Level.INFO, "Canceling the intallation process ...");
                    // On cancel, every update from the current position to the end is recorded as
                    // INSTALL_FAILED, including updates that had already failed.
                    for (; i < InstallUpdates.Count; i++)
                    {
                        Update upd = InstallUpdates[i] as Update;
                        if (upd != null)
                        {
                            upd.InstallDate = DateTime.Now.Ticks;
                            database.ChangeStatus(upd, UpdateStatus.INSTALL_FAILED);
                            database.ChangeInstallDate(upd);
                        }
                    }
                    EgatherManager.InvalidateEgather();
                    break;
                }

                // Hidden updates are installed but do not count toward the shown progress and show
                // no title.
                if (!update.Package.Hide)
                {
                    totalInstall++;
                    currentUpdateName = update.Title;
                }
                else
                {
                    currentUpdateName = "";
                }
                update.InstallDate = System.DateTime.Now.Ticks;
                Tvsu.GenericPackageInstaller.GenericPackageInstaller installer = GenericPackageInstallerFactory.GetInstaller(update);
                // Published before the install so the progress getter can read this package's
                // progress.
                currentInstaller = installer;

                //Save the status and write in the registry
                if (!CheckDependencies(update))
                {
                    logger.Logger.Log(Level.ERROR, "Update " + update.Id + " is not applicable");
                    database.ChangeStatus(update, UpdateStatus.INSTALL_FAILED);
                }
                else
                {
                    if (update.Package.Reboot != null)
                    {
                        if (update.Package.Reboot.Type == RebootType.BOOT || update.Package.Reboot.Type == RebootType.SHUTDOWN)
                        {
                            // Status is saved and the resume entry written only when later
                            // updates are still waiting, so the run can continue after the
                            // restart.
                            if (i + 1 < InstallUpdates.Count)
                            {
                                logger.Logger.Log(Level.INFO, "********The package has reboot type forced or shutdown********");
                                SaveStatus(i + 1);
                                WriteInRegistry();
                            }
                        }
                    }
                    string currentDir = System.Environment.CurrentDirectory;
                    try
                    {
                        //set current dir to execute the batch and make sure the
                        //files are extracted or the hotfixes are installed
                        if (update.RepositoryType == RepositoryTypes.PRELOAD)
                        { 
                            System.Environment.CurrentDirectory = update.ServerURL;
                        }
                        else
                        {
                            System.Environment.CurrentDirectory = update.LocalPath;
                        }

                        if (update.Detector.CoreqUpdates != null && CoreqInstallFailed(update.Detector.CoreqUpdates))
                        {
                            // The resume entry written above for a rebooting update is removed.
                            // The continue still runs the finally block, which restores the
                            // directory and clears the installer.
                            CleanRegistry();
                            database.ChangeStatus(update, UpdateStatus.INSTALL_FAILED);
                            database.ChangeInstallDate(update);
                            logger.Logger.Log(Level.INFO, string.Format("Because coreq update installation failed, Update {0} installation failed", update.Title));
                            continue;

                        }

                        // Reset before each install so that a reboot request left over from an
                        // earlier package does not carry over.
                        ExitWindows.BNeedReboot = false;
                        ArrayList downloadedFiles = new ArrayList();
                        FillArrayList(downloadedFiles, update);
                        bool isCritical = false;
                        string severity = "";
                        // BIOS updates get no severity text here; their metrics go through
                        // InstallOffer instead.
                        switch (update.Package.Severity.Type)
                        {
                            case SeverityType.CRITICAL_UPDATES:
                                severity = "Critical";
                                isCritical = true;
                                break;
                            case SeverityType.RECOMMENDED_UPDATES:
                                severity = "Recommended";
                                break;
                            case SeverityType.OPTIONAL_UPDATES:
                                severity = "Optional";
                                break;

                        }

                        //putting success, so if the reboot happens before the finalize, 
                        //the status has to be changed at the beginning of the program exection
                        database.ChangeStatus(update, UpdateStatus.INSTALL_SUCCESSFUL);
                        database.ChangeInstallDate(update);

                        if (installer.InstallUpdate())
                        {
                            if (SeverityType.BIOS == update.Package.Severity.Type)
                            {
                                Tvsu.Util.MetricCollection.InstallOffer("Success", update.Id);
                            }
                            else
                            {
                                Tvsu.Util.MetricCollection.InstallUpdate(Tvsu.Util.MetricCollection.LaunchMode, update.Id, severity, "Success");
                            }
                            successInstall++;
                            if (isCritical)
                            {
                                // Only critical updates are removed from the critical-updates
                                // file.
                                UpdateXML(update.Title);
                            }

                            logger.Logger.Log( Level.INFO, string.Format("Update {0} was installed successfully", update.Title));

                            // A UNC working directory that is no longer reachable after the
                            // install is reconnected before the directory is restored.
                            if (currentDir.StartsWith("\\") && !Directory.Exists(currentDir))
                            {
                                IUncAuthenticator authenticator = new TvsuUNCAuthenticator();
                                authenticator.Connect(currentDir);
                            }


                            System.Environment.CurrentDirectory = currentDir;
                            // Cleans the package folder but keeps the files gathered into
                            // downloadedFiles.
                            CleanFolder(update.LocalPath, downloadedFiles);
                            if (update.Package.Reboot != null
                                && (update.Package.Reboot.Type == RebootType.BOOT || update.Package.Reboot.Type == RebootType.SHUTDOWN))
                            {
                                // After a successful rebooting install, the remaining updates stay
                                // in INSTALL_AFTER_REBOOT for the resumed run.
                                break;
                            }
                        }

                        else
                        {

                            if (SeverityType.BIOS == update.Package.Severity.Type)
                            {
                                Tvsu.Util.MetricCollection.InstallOffer("Failure", update.Id);
                            }
                            else
                            {
                                Tvsu.Util.MetricCollection.InstallUpdate(Tvsu.Util.MetricCollection.LaunchMode, update.Id, severity, "Failure");
                            }

                            successInstall++;
                            ExitWindows.BNeedReboot = false;
                            // A failed install removes the resume entry and replaces the success
                            // recorded before the install with INSTALL_FAILED.
                            CleanRegistry();

                            database.ChangeStatus(update, UpdateStatus.INSTALL_FAILED);
                            database.ChangeInstallDate(update);
                            logger.Logger.Log( Level.INFO, string.Format("Update {0} installation failed", update.Title));
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        logger.Logger.Log( Level.ERROR, "File not found");
                        // The success put in the database above and the resume entry are undone.
                        CleanRegistry();
                        database.ChangeStatus(update, UpdateStatus.INSTALL_FAILED);
                    }
                    catch (Exception err)
                    {
                        logger.Logger.Log(Level.ERROR, String.Format("Unknown error ocurred while installing {0}", currentUpdateName), err);
                        CleanRegistry();
                        database.ChangeStatus(update, UpdateStatus.INSTALL_FAILED);
                    }
                    finally
                    {
                        EgatherManager.InvalidateEgather();
                        currentInstaller = null;
                        if (currentDir.StartsWith("\\") && !Directory.Exists(currentDir))
                        {
                            IUncAuthenticator authenticator = new TvsuUNCAuthenticator();
                            authenticator.Connect(currentDir);
                        }
                        System.Environment.CurrentDirectory = currentDir;
                    }
                }//else of check dependency
            }
            // After the loop, when Tools.IsWin8 reports true and successInstall is above zero,
            // LastRunResult under the product's HKLM key is set to 0. Any error, including a
            // missing key, is swallowed.
            if (Tools.IsWin8() && successInstall > 0)
            {
                // Indicate no update or update install success, restore the registry value to 0, otherwise the "System Update" wiil disapper
                try
                {
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\System Update", true);
                    regKey.SetValue("LastRunResult", 0);
                    regKey.Close();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Removes the installed update's entry from criticalupdates.xml, lowers the count
        /// attribute by one with a floor of 0, stamps lastUpdate as year-month-day, saves the file
        /// and logs an ETW message. A missing file returns early, and every error is swallowed,
        /// leaving the file unchanged.
        /// </summary>
        private static void UpdateXML(string title)
        {
            // Only Windows 8 and later, 6.2 and up, keep the critical-updates file.
            if (System.Environment.OSVersion.Version >= new Version(6, 2))
            {
                string xml = EnvironmentManager.GetAppDataFolder() + @"session\criticalupdates.xml";
                if (!File.Exists(xml))
                {
                    return;
                }
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(xml);
                    string safeTitle = title ?? "";
                    // XPath 1.0 string literals cannot escape quotes, so a title containing an
                    // apostrophe is wrapped in double quotes instead of single quotes.
                    string titleLiteral = safeTitle.Contains("'") ? "\"" + safeTitle + "\"" : "'" + safeTitle + "'";
                    XmlNode updateroot = doc.DocumentElement.SelectSingleNode("//criticalupdates//criticalupdate[title=" + titleLiteral + "]");
                    if (updateroot != null)
                    {
                        // RemoveChild on the root only works for a direct child of the root; a
                        // deeper match throws, and the exception is swallowed by the catch below.
                        doc.DocumentElement.RemoveChild(updateroot);
                        string count = doc.DocumentElement.GetAttribute("count");
                        int nCount = 0;
                        // A missing or non-numeric count parses as 0, then becomes -1 and is
                        // clamped back to 0.
                        int.TryParse(count, out nCount);
                        nCount--;
                        if (nCount < 0)
                        {
                            nCount = 0;
                        }
                        doc.DocumentElement.SetAttribute("count", nCount.ToString());
                        doc.DocumentElement.SetAttribute("lastUpdate", DateTime.Now.Year + "-" + DateTime.Now.Month.ToString("00") + "-" + DateTime.Now.Day.ToString("00"));
                        doc.Save(xml);
                        ETWLib etw = new ETWLib();
                        etw.Init();
                        etw.LogMessage(String.Format("update install successful,title: {0}", title));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Collects the local paths of files to keep after cleaning: external, license, readme and
        /// descriptor files always, and installer files only when KeepInstallerFile is YES in any
        /// letter case. Doubled backslashes are collapsed so the paths match those returned by
        /// Directory.GetFiles.
        /// </summary>
        private void FillArrayList(ArrayList list, Update upd)
        {
            //add the external files path
            foreach (FileToDownloadBean file in upd.GetExternalFiles())
            {
                if (!list.Contains(file.LocalPath))
                {
                    list.Add(file.LocalPath.Replace(@"\\", @"\"));
                }
            }
            // add the installer file path
            if (EnvironmentManager.Instance.KeepInstallerFile.ToUpper() == "YES")
            {
                foreach (FileToDownloadBean file in upd.GetInstallerFiles())
                {
                    if (!list.Contains(file.LocalPath))
                    {
                        list.Add(file.LocalPath.Replace(@"\\", @"\"));
                    }
                }
            }
            // add license file path
            foreach (FileToDownloadBean file in upd.GetLicenseFiles())
            {
                if (!list.Contains(file.LocalPath))
                {
                    list.Add(file.LocalPath.Replace(@"\\", @"\"));
                }
            }
            // add readme file path
            foreach (FileToDownloadBean file in upd.GetReadmeFiles())
            {
                if (!list.Contains(file.LocalPath))
                {
                    list.Add(file.LocalPath.Replace(@"\\", @"\"));
                }
            }
            // add xmldescriptor file path
            foreach (FileToDownloadBean file in upd.GetXmlDescriptorFile())
            {
                if (!list.Contains(file.LocalPath))
                {
                    list.Add(file.LocalPath.Replace(@"\\", @"\"));
                }
            }
        }

        /// <summary>
        /// Deletes every subfolder of dir and every file not in arrList, ignoring errors. Example:
        /// dir "C:\data\session\Repository\pkg1\" is trimmed to the last segment "pkg1", and the
        /// guard passes because dir contains "session\Repository\pkg1".
        /// </summary>
        private void CleanFolder(string dir, ArrayList arrList)
        {
            string path = dir.Replace(@"\\", @"\");
            if (path.EndsWith(@"\"))
                path = path.Substring(0, path.Length-1);
            string packageName = path.Substring(path.LastIndexOf(@"\") + 1);

            // Any folder that is not a package folder directly named under session\Repository is
            // left untouched.
            if (!dir.Contains(@"session\Repository\" + packageName))
            {
                return; // dangerous if delete here
            }
            // Path points differently at reboot.
            // This change to avoid cleaning parent folder under criticalitem

            // 1. remove all folders
            string[] directories = Directory.GetDirectories(dir);
            foreach (string d in directories)
            {
                try
                {
                    Directory.Delete(d, true);
                }
                catch
                {
                }
            }

            // 2. remove all files, except the DOWNLOADED files
            string[] filesInFolder = Directory.GetFiles(dir);
            foreach (string file in filesInFolder)
            {
                if (!arrList.Contains(file))
                {
                    try
                    {
                        System.IO.File.Delete(file);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Counts the updates that are not hidden; a null list counts as 0.
        /// </summary>
        private int CountUpdateToShow(ArrayList updateList)
        {
            int count = 0;
            if (updateList != null)
            {
                foreach (Update up in updateList)
                {
                    if (up.Package.Hide == false)
                        count++;
                }
            }
            return count;
        }


        public static void Main()
        {
            PackageInstallerProcess pip = new PackageInstallerProcess();
            pip.WriteInRegistry();
            pip.CleanRegistry();
            pip.WriteInRegistry();
            pip.CleanRegistry();
            
        }
    }
}
