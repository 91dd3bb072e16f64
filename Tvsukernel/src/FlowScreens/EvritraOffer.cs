/*
 * Shows an offer screen inside the update wizard, built from the offer package held by
 * EnvironmentManager. Its title, description, radio labels and image come from that package,
 * chosen by the active language with English as fallback. The user picks one of two radio buttons,
 * tracked in bTryForFree, or declines the offer. Declining disables the radios and records the
 * offer id in the comma-separated DeclinedOffer setting. The choice and the pick-list data live in
 * static fields, so they outlive each instance of the screen and are shared with other screens
 * through static properties.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;

using Tvsu.Environment;
using Tvsu.Util;
using Tvsu.Beans;
using Tvsukernel.Dialogs;
using Tvsu.Util.Log;
using RJPick;
using Tvt.XmlPackageProcessor;
using Tvsukernel.Logic;

namespace Tvsukernel.FlowScreens
{
    /**
     *  Project : System Update
     *  Class Name : EvritraOffer
     *  Created Date : 14/06/2010
    **/

    public partial class EvritraOffer : System.Windows.Controls.UserControl, FocusScreen
    {
        private static Tvsu.Util.UpdateDetails[] criticalDetails;
        private static Tvsu.Util.UpdateDetails[] recommendedDetails;
        private static Tvsu.Util.UpdateDetails[] optionalDetails;
        private static Tvsu.Util.UpdateDetails[] allUpdateDetailsFromReviewUpdate;
        private static PickList.PickListMode mode;
        private static long diskSpaceNeeded;
        /// <summary>
        /// Static, so a choice made on one visit is restored when the screen is built again. It
        /// defaults to the yes option.
        /// </summary>
        private static bool bTryForFree = true;
        /// <summary>
        /// Static decline state, which AdjustComponent reads to restore the checkbox when the
        /// screen is shown again.
        /// </summary>
        private static bool bDeclined = false;

        // ***** PickList static variables ***** //
        // This is an array that holds all critical updates in one list, this includes downloaded and downloadable.
        public static Tvsu.Util.UpdateDetails[] CriticalDetails
        {
            get { return EvritraOffer.criticalDetails; }
            set { EvritraOffer.criticalDetails = value; }
        }
        
        // This is an array that holds all recommended updates in one list, this includes downloaded and downloadable.
        public static Tvsu.Util.UpdateDetails[] RecommendedDetails
        {
            get { return EvritraOffer.recommendedDetails; }
            set { EvritraOffer.recommendedDetails = value; }
        }

        // This is an array that holds all optional updates in one list, this includes downloaded and downloadable.
        public static Tvsu.Util.UpdateDetails[] OptionalDetails
        {
            get { return EvritraOffer.optionalDetails; }
            set { EvritraOffer.optionalDetails = value; }
        }

        // This is an array that holds the updates passed from the Review screen.
        public static Tvsu.Util.UpdateDetails[] AllUpdateDetailsFromReviewUpdate
        {
            get { return EvritraOffer.allUpdateDetailsFromReviewUpdate; }
            set { EvritraOffer.allUpdateDetailsFromReviewUpdate = value; }
        }

        // This is used to set the current mode of the pick list
        public static PickList.PickListMode Mode
        {
            get { return EvritraOffer.mode; }
            set { EvritraOffer.mode = value; }
        }

        public static long DiskSpaceNeeded
        {
            get { return EvritraOffer.diskSpaceNeeded; }
            set { EvritraOffer.diskSpaceNeeded = value; }
        }

        public static bool BTryForFree
        {
            get { return EvritraOffer.bTryForFree; }
            set { EvritraOffer.bTryForFree = value; }
        }
        // END PickList static variables //

        public static UpdateDetails[] AllUpdateDetails
        {
            get
            {
                // Concatenates critical, recommended and optional updates, in that order, into one
                // new array. All three arrays must already be set, because AddRange throws on a
                // null collection.
                ArrayList temp = new ArrayList();
                temp.AddRange(criticalDetails);
                temp.AddRange(recommendedDetails);
                temp.AddRange(optionalDetails);
                return (UpdateDetails[])temp.ToArray(typeof(UpdateDetails));
            }
        }

        public static bool BDeclined
        {
            get { return EvritraOffer.bDeclined; }
            set { EvritraOffer.bDeclined = value; }
        }
        // BEGIN: Methods //
        
        // Constructor
        public EvritraOffer()
        {
            InitializeComponent();
            
            AdjustComponent();
            InitializeContent();
        }


        private void AdjustComponent()
        {
            // Makes all three frame buttons visible and focusable for this screen.
            MainFrame.Instance.btn_1.Visibility = Visibility.Visible;
            MainFrame.Instance.btn_2.Visibility = Visibility.Visible;
            MainFrame.Instance.btn_3.Visibility = Visibility.Visible;
            MainFrame.Instance.btn_1.Focusable = true;
            MainFrame.Instance.btn_2.Focusable = true;
            MainFrame.Instance.btn_3.Focusable = true;

            // Checking a radio button fires its Checked handler, which writes the same value back
            // into bTryForFree.
            if (bTryForFree)
            {
                rb_yes.IsChecked = true;
            }
            else
            {
                rb_no.IsChecked = true;
            }
            // Restores a decline made on an earlier visit. Checking cb_decline here also runs
            // cb_decline_Checked, which calls SetDeclinedOffer; the Contains test there stops the
            // id from being added twice.
            if (bDeclined)
            {
                rb_yes.IsEnabled = false;
                rb_no.IsEnabled = false;
                cb_decline.IsChecked = true;
            }
        }

        private void InitializeContent()
        {
            // Each localized field is found by scanning its entries. An entry whose Id equals
            // langUsed wins and ends the loop. An English entry seen before it is kept as the
            // fallback. If nothing matches, the English value is used, and if neither exists the
            // text stays empty.
            string strLangACP = EnvironmentManager.Instance.ActiveLanguage;
            Tvt.XmlPackageProcessor.Language langUsed = Tvt.XmlPackageProcessor.Language.en;

            //Try to Parse the active language string to a package Language
            try
            {
                // Enum.Parse ignores case here. If the active language names no Language member,
                // the exception is swallowed and langUsed stays en.
                langUsed = (Tvt.XmlPackageProcessor.Language)System.Enum.Parse(typeof(Tvt.XmlPackageProcessor.Language), strLangACP, true);
            }
            catch (Exception)
            {
            }
            // The image is the first external file of the package, resolved against the offer's
            // local folder, so the Externals list needs at least one entry.
            FileElement imgFile = EnvironmentManager.OfferPackage.Package.Files.Externals[0];
            string imgPath = System.IO.Path.Combine(EnvironmentManager.OfferPackage.LocalPath, imgFile.Name);

            string descriptionUsed = "";
            string descriptionDefault = "";
            string titleUsed = "";
            string titleDefault = "";
            string yesTextUsed = "";
            string yesTextDefault = "";
            string noTextUsed = "";
            string noTextDefault = "";

            //Get Description
            foreach (Tvt.XmlPackageProcessor.TextElement desc in EnvironmentManager.OfferPackage.Package.Summary.Descs)
            {
                if (desc.Id == langUsed)
                {
                    descriptionUsed = desc.Desc;
                    break;
                }
                else if (desc.Id == Tvt.XmlPackageProcessor.Language.en)
                {
                    descriptionDefault = desc.Desc;
                }
            }

            // An empty string, not null, marks "not found". An entry whose localized text is empty
            // therefore also falls back to English.
            if ("" == descriptionUsed)
            {
                descriptionUsed = descriptionDefault;
            }

            //Get Title
            for (int i = 0; i < EnvironmentManager.OfferPackage.Package.Title.Descs.Length; i++)
            {
                if (langUsed == EnvironmentManager.OfferPackage.Package.Title.Descs[i].Id)
                {
                    titleUsed = EnvironmentManager.OfferPackage.Package.Title.Descs[i].Value;
                    break;
                }
                else if (EnvironmentManager.OfferPackage.Package.Title.Descs[i].Id == Tvt.XmlPackageProcessor.Language.en)
                {
                    titleDefault = EnvironmentManager.OfferPackage.Package.Title.Descs[i].Value;
                }
            }

            if ("" == titleUsed)
            {
                titleUsed = titleDefault;
            }

            // The radio labels are optional in the package. When OfferRadio1 or OfferRadio2 is
            // absent, its text stays empty and the resource label is used below.
            if (null != EnvironmentManager.OfferPackage.Package.OfferRadio1)
            {
                foreach (Tvt.XmlPackageProcessor.TextElement radio1 in EnvironmentManager.OfferPackage.Package.OfferRadio1.Descs)
                {
                    if (radio1.Id == langUsed)
                    {
                        yesTextUsed = radio1.Desc;
                        break;
                    }
                    else if (radio1.Id == Tvt.XmlPackageProcessor.Language.en)
                    {
                        yesTextDefault = radio1.Desc;
                    }
                }

                if ("" == yesTextUsed)
                {
                    yesTextUsed = yesTextDefault;
                }
            }

            if (null != EnvironmentManager.OfferPackage.Package.OfferRadio2)
            {
                foreach (Tvt.XmlPackageProcessor.TextElement radio2 in EnvironmentManager.OfferPackage.Package.OfferRadio2.Descs)
                {
                    if (radio2.Id == langUsed)
                    {
                        noTextUsed = radio2.Desc;
                        break;
                    }
                    else if (radio2.Id == Tvt.XmlPackageProcessor.Language.en)
                    {
                        noTextDefault = radio2.Desc;
                    }
                }

                if ("" == noTextUsed)
                {
                    noTextUsed = noTextDefault;
                }
            }

            if ("" == yesTextUsed)
            {
                rb_yes.Content = ResourceManager.GetString("EvritraOffer_YES");
            }
            else
            {
                // WPF treats the character after an underscore in string content as the access
                // key, so this label answers to T. The no button uses O the same way.
                rb_yes.Content = yesTextUsed + "(_T)";
            }

            if ("" == noTextUsed)
            {
                rb_no.Content = ResourceManager.GetString("EvritraOffer_NO");
            }
            else
            {
                rb_no.Content = noTextUsed + "(_O)";
            }

            tb_description.Text = descriptionUsed;
            tb_title.Text = titleUsed;

            // UriKind.Absolute requires imgPath to be a full path. A relative LocalPath makes the
            // Uri constructor throw.
            BitmapImage imgSource = new BitmapImage(new Uri(imgPath, UriKind.Absolute));
            img_ad.Source = imgSource;
            cb_decline.Content = ResourceManager.GetString("EvritraOffer_DECLINE");

        }

        #region FocusScreen Members

        /// <summary>
        /// Empty, so this screen moves focus nowhere when asked.
        /// </summary>
        public void SetFocusScreen()
        {
        }

        // Sets the events for the back, next and cancel buttons references
        public void SetActions(RoutedEventHandler[] eh)
        {
            // Handlers eh[0], eh[1] and eh[2] go to btn_1, btn_2 and btn_3, which are labeled
            // back, next and cancel below. eh needs at least three entries, and each button goes
            // through ClearButtonEvent before its handler is added.
            MainFrame.ClearButtonEvent(MainFrame.Instance.btn_1);
            MainFrame.AddButtonEvent(MainFrame.Instance.btn_1, eh[0]);

            MainFrame.ClearButtonEvent(MainFrame.Instance.btn_2);

            MainFrame.AddButtonEvent(MainFrame.Instance.btn_2, eh[1]);

            MainFrame.ClearButtonEvent(MainFrame.Instance.btn_3);
            MainFrame.AddButtonEvent(MainFrame.Instance.btn_3, eh[2]);
            MainFrame.Instance.btn_1.Content = ResourceManager.GetString("BACK_TEXT", "0");
            MainFrame.Instance.btn_2.Content = ResourceManager.GetString("NEXT_TEXT", "0");
            MainFrame.Instance.btn_3.Content = ResourceManager.GetString("CANCEL_TEXT", "0");
        }

        #endregion

        private void cb_decline_Checked(object sender, RoutedEventArgs e)
        {
            // The branch follows IsChecked rather than the event that fired, so the same handler
            // can both lock and unlock the radio buttons.
            if (cb_decline.IsChecked == true)
            {
                rb_yes.IsEnabled = false;
                rb_no.IsEnabled = false;
                bDeclined = true;
            }
            else
            {
                rb_yes.IsEnabled = true;
                rb_no.IsEnabled = true;
                bDeclined = false;
            }
            // Writes the new state into DeclinedOffer right away, not when the user leaves the
            // screen.
            SetDeclinedOffer();
        }

        private void SetDeclinedOffer()
        {
            // A leading comma lets every id, the first one too, be matched whole as ",id,", so
            // a declined id 2 is not found inside "12,".
            string declined = "," + EnvironmentManager.Instance.DeclinedOffer;
            string offerId = "," + EnvironmentManager.OfferPackage.Id + ",";
            if (bDeclined)
            {
                if (!declined.Contains(offerId))
                {
                    // Appends the id with a trailing comma, keeping the "id," form that the
                    // Contains and Replace steps rely on. For example, "12," plus id 34 becomes
                    // "12,34,".
                    EnvironmentManager.Instance.DeclinedOffer += EnvironmentManager.OfferPackage.Id + ",";
                }
            }
            else
            {
                // Removes this offer's own id wherever it stands. For "12,34," and id 12 the
                // result is "34,".
                EnvironmentManager.Instance.DeclinedOffer = declined.Replace(offerId, ",").Substring(1);
            }
        }

        private void rb_yes_Checked(object sender, RoutedEventArgs e)
        {
            // The radio handlers only record the choice. The decline flag is kept separately, so a
            // declined offer still keeps its earlier yes or no value.
            bTryForFree = true;
        }

        private void rb_no_Checked(object sender, RoutedEventArgs e)
        {
            bTryForFree = false;
        }
        
    }
}
