using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Tvsu;
using Tvsu.Beans;
using Tvsu.Util;
using Tvsu.Util.Log;
using Tvsu.Environment;
using Tvsukernel.Logic;

namespace Tvsukernel.CustomControls
{
    /**
     *  Project : System Update
     *  Class Name : CoreqUpdate
     *  Description : This is the control that is used to represent
     *                an update in the UpdateDetail page. It will display
     *                the title, version, download size, and disk size of
     *                the update. 
     */
    public partial class CoreqUpdate : System.Windows.Controls.UserControl
    {
        // Private Variables
        private Update update;

        // BEGIN: Properties
        
        public long DiskSize
        {
            // The value is read from the Update on every call, so it is only valid after the
            // constructor that takes an Update has run.
            get { return update.Package.DiskSpaceNeeded.Space; }
        }

        // END: Properties

        // Variables
        private Tvsu.Util.Log.TvsuLogger logger = Tvsu.Util.Log.TvsuLogger.Instance;

        // BEGIN: Methods //

        // Constructor
        public CoreqUpdate()
        {
            logger.Fine("Creating CoreqUpdate");
            InitializeComponent();
            AdjustComponent();
        }

        /// <summary>
        /// The update is stored before UseDetails runs, because UseDetails reads it. The
        /// parameterless constructor never sets it, and its text fields stay empty.
        /// </summary>
        public CoreqUpdate(Update up)
        {
            logger.Fine("Creating CoreqUpdate, Update received");
            InitializeComponent();

            update = up;

            UseDetails();
            AdjustComponent();
        }
             
        // EOMETHED: CoreqUpdate Constructor
        private void AdjustComponent()
        {
            logger.Finer("Adjusting UpdatePanel");

            SetNLSTexts();
        }
        
        // EOMETHED: AdjustComponent

        private void SetNLSTexts()
        {
            logger.Finer("Loading CoreqUpdate NLS Strings");
        }

        // This method will use the update details to build
        // the contents of the UpdatePanel.
        private void UseDetails()
        {
            logger.Finer("Populating CoreqUpdate with Update details.");

            tb_title.Text = update.Title;
            tb_title.ToolTip = update.Title;
            tb_version.Text = ResourceManager.GetString("VERSION_TEXT", update.Package.Version);
            tb_downloadSize.Text = ResourceManager.GetString("DOWNLOAD_SIZE_TEXT", ResourceManager.GetByteSize(update.DownloadSize));
            tb_diskspace.Text = ResourceManager.GetString("SIZE_TEXT", ResourceManager.GetByteSize(update.DiskSpaceNeeded));
            tb_status.Text = ResourceManager.GetString("STATUS_TEXT", GetStatus(update.Status));
        }
        
        /// <summary>
        /// Only the deferred and hidden states get localized text. Every other state is shown by
        /// its enum name.
        /// </summary>
        private string GetStatus(Tvsu.Beans.UpdateStatus status)
        {
            string name = status.ToString();
            switch (status)
            {
                case UpdateStatus.S_EXCLUDED:
                    name = ResourceManager.GetString("DEFERRED_TEXT");
                    break;
                case UpdateStatus.IGNORE:
                    name = ResourceManager.GetString("HIDDEN_TEXT");
                    break;
            }
            return name;
        }
    }
}
