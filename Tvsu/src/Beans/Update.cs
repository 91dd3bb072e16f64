using System;
using System.IO;
using Tvt.FileDownloader;
using Tvt.XmlPackageProcessor;

namespace Tvsu.Beans
{
    /// <summary>
    /// One update: its package descriptor, where its files are and where it stands. The files of
    /// a downloaded package lie in LocalPath, its descriptor as Id + ".xml".
    /// </summary>
    public class Update
    {
        private Package package;
        private string id;
        private string title;
        /// <summary>
        /// New updates start on the pick list until DataBase.ChangeStatus or the setter moves them
        /// on.
        /// </summary>
        private UpdateStatus status = UpdateStatus.PICK_LIST;
        private long installDate;
        private long deferredDate;
        /// <summary>
        /// Downloaded unless set, so the installers take files from LocalPath rather than from
        /// ServerURL.
        /// </summary>
        private RepositoryTypes repositoryType = RepositoryTypes.DOWNLOADED;
        private string serverURL;
        private string localPath;
        /// <summary>
        /// Starts as an empty Detector, so CoreqUpdates reads null, meaning no coreqs, until
        /// detection fills it.
        /// </summary>
        private Detector detector = new Detector();
        private long downloadSize;
        private long diskSpaceNeeded;

        public Update()
        {
        }

        public Package Package
        {
            get { return package; }
            set { package = value; }
        }
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public UpdateStatus Status
        {
            get { return status; }
            set { status = value; }
        }
        /// <summary>
        /// Ticks.
        /// </summary>
        public long InstallDate
        {
            get { return installDate; }
            set { installDate = value; }
        }
        /// <summary>
        /// Ticks.
        /// </summary>
        public long DeferredDate
        {
            get { return deferredDate; }
            set { deferredDate = value; }
        }
        public RepositoryTypes RepositoryType
        {
            get { return repositoryType; }
            set { repositoryType = value; }
        }
        public string ServerURL
        {
            get { return serverURL; }
            set { serverURL = value; }
        }
        /// <summary>
        /// The package folder, without a trailing separator.
        /// </summary>
        public string LocalPath
        {
            get { return localPath; }
            set { localPath = value; }
        }
        public Detector Detector
        {
            get { return detector; }
            set { detector = value; }
        }
        public long DownloadSize
        {
            get { return downloadSize; }
            set { downloadSize = value; }
        }
        public long DiskSpaceNeeded
        {
            get { return diskSpaceNeeded; }
            set { diskSpaceNeeded = value; }
        }

        public FileToDownloadBean[] GetInstallerFiles()
        {
            return ToDownloadBeans(package.Files.Installer);
        }

        public FileToDownloadBean[] GetExternalFiles()
        {
            return ToDownloadBeans(package.Files.Externals);
        }

        public FileToDownloadBean[] GetLicenseFiles()
        {
            return ToDownloadBeans(package.Files.License);
        }

        public FileToDownloadBean[] GetReadmeFiles()
        {
            return ToDownloadBeans(package.Files.Readme);
        }

        public FileToDownloadBean[] GetXmlDescriptorFile()
        {
            FileToDownloadBean descriptor = new FileToDownloadBean();
            // With LocalPath C:\pkg\abc12 and Id abc12 this gives C:\pkg\abc12\abc12.xml, because
            // Path.Combine adds the separator that LocalPath lacks. GUR2 opens the last bean's
            // path, and this array holds only this one.
            descriptor.LocalPath = Path.Combine(localPath, id + ".xml");
            return new FileToDownloadBean[] { descriptor };
        }

        /// <summary>
        /// A null Package, Files or list throws NullReferenceException here. An empty list gives an
        /// empty array.
        /// </summary>
        private FileToDownloadBean[] ToDownloadBeans(FileElement[] files)
        {
            // One bean per element, kept in the descriptor's order.
            FileToDownloadBean[] beans = new FileToDownloadBean[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                beans[i] = new FileToDownloadBean();
                // For example, LocalPath C:\pkg\abc12 and Name setup.exe give
                // C:\pkg\abc12\setup.exe.
                beans[i].LocalPath = Path.Combine(localPath, files[i].Name);
                // Each bean carries the descriptor's CRC for its file; the bean from
                // GetXmlDescriptorFile has none.
                beans[i].CRC = files[i].CRC;
            }
            return beans;
        }
    }
}
