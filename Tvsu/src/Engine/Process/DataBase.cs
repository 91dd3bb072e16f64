/*
 * Keeps one XML element per update id and rewrites the whole file on every change. The single
 * instance loads the file on first use, or starts from an empty Updates root when there is no
 * file. ChangeStatus and ChangeInstallDate both go through Record, which adds or updates the
 * element and saves at once. ChangeInstallDate stores the InstallDate already on the update, so
 * the caller must set it first.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tvsu.Beans;
using Tvsu.Environment;

namespace Tvsu.Engine.Process
{
    /// <summary>
    /// The record of every update's status and install date, kept in UpdatesDB.xml in the
    /// application data folder as one Update element per update id.
    /// </summary>
    public class DataBase
    {
        private static DataBase instance = null;
        /// <summary>
        /// GetAppDataFolder ends in a separator, so plain concatenation gives a path inside that
        /// folder.
        /// </summary>
        private string fileName = EnvironmentManager.GetAppDataFolder() + "UpdatesDB.xml";
        private XDocument document;

        private DataBase()
        {
            if (File.Exists(fileName))
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // An existing file that is not XML makes this throw, and with it the first
                    // read of Instance.
                    document = XDocument.Load(stream);
                }
            }
            else
            {
                document = new XDocument(new XElement("Updates"));
            }
        }

        public static DataBase Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataBase();
                }
                return instance;
            }
        }

        /// <summary>
        /// Sets the update's status and records it.
        /// </summary>
        public void ChangeStatus(Update update, UpdateStatus status)
        {
            update.Status = status;
            Record(update);
        }

        public void ChangeInstallDate(Update update)
        {
            Record(update);
        }

        private void Record(Update update)
        {
            // Serializes writers, which share both the document and the file.
            lock (document)
            {
                // The first element whose Id matches is reused. An element without an Id attribute
                // casts to null and never matches.
                XElement element = document.Root.Elements("Update").FirstOrDefault(e => (string)e.Attribute("Id") == update.Id);
                if (element == null)
                {
                    element = new XElement("Update", new XAttribute("Id", update.Id));
                    document.Root.Add(element);
                }
                element.SetAttributeValue("Title", update.Title);
                // Written as the enum name, for example INSTALL_SUCCESSFUL; InstallDate is written
                // as its tick count.
                element.SetAttributeValue("Status", update.Status);
                element.SetAttributeValue("InstallDate", update.InstallDate);
                // Needed because the folder may not exist yet when the constructor found no file.
                Directory.CreateDirectory(EnvironmentManager.GetAppDataFolder());
                using (FileStream stream = File.Create(fileName))
                {
                    document.Save(stream);
                }
            }
        }
    }
}
