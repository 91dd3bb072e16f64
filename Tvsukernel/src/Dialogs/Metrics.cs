/*
 * Shows a dialog where the user turns usage-metrics collection on or off. IsMetricsEnabledByPolicy
 * returns a nullable answer. Null means no policy, so the checkbox mirrors the stored
 * MetricsEnabled setting and stays editable. True or false forces the checkbox to that value and
 * locks it. On OK, only the no-policy case writes the setting back, and a status update is sent
 * only when the stored value actually changes. The dialog also opens a privacy page chosen by the
 * active language.
 */
using System;
using System.Data;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.ComponentModel; 

using Tvsu.Beans;
using Tvsu.Nls;
using Tvsu.Util;
using Tvsu;
using Tvsu.Util.Log;
using Tvsu.Environment;
using Tvsukernel.Logic;

namespace Tvsukernel.Dialogs
{
    /* 
     *  Project : System Update
     *  Class Name : Metrics* 
     *  Description : This dialog lets the user choose whether usage metrics
     *                are collected, unless a policy already decides it.
     *  Created Date : 1/11/2006
     */
    public partial class Metrics : System.Windows.Window
    {
        // Variables
        private Tvsu.Util.Log.TvsuLogger logger = Tvsu.Util.Log.TvsuLogger.Instance;

        // BEGIN: Methods //
        
        // Constructor
        public Metrics()
        {
            logger.Fine("Creating Metrics Dialog");
            InitializeComponent();
            AdjustComponent();
        }

        private void AdjustComponent()
        {
            if (EnvironmentManager.IsMetricsEnabledByPolicy() == null)
            {
                // Only the exact text "YES" counts as enabled. Any other stored value, including
                // an empty one, leaves the box unchecked.
                if (EnvironmentManager.Instance.MetricsEnabled == "YES")
                {
                    cb_accept.IsChecked = true;
                }
                else
                {
                    cb_accept.IsChecked = false;
                }
            }
            else if (EnvironmentManager.IsMetricsEnabledByPolicy() == true)
            {
                 cb_accept.IsChecked = true;
                 cb_accept.IsEnabled = false;
            }
            else if (EnvironmentManager.IsMetricsEnabledByPolicy() == false)
            {
                cb_accept.IsChecked = false;
                 cb_accept.IsEnabled = false;
            }
            btn_OK.Content = ResourceManager.GetString("OK_TEXT");
            at_accept.Text = ResourceManager.GetString("EvritraMetrics_content");

            hl_policy.TextContent = ResourceManager.GetString("EvritraMetrics_policy");
            hl_policy.ToolTip = ResourceManager.GetString("EvritraMetrics_policy");
            tb_statement.Text = ResourceManager.GetString("EvritraMetrics_statement");

            // MyParent records this window as the link's owner. Assigning LinkClick subscribes
            // hl_policy_Click to the link's Click event, once per call of AdjustComponent, which
            // the constructor makes once.
            hl_policy.MyParent = this;
            hl_policy.LinkClick = hl_policy_Click;
        }

        private void Btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // When a policy decides metrics, the checkbox is locked and nothing is written, so OK
            // only closes the dialog.
            if (EnvironmentManager.IsMetricsEnabledByPolicy() == null)
            {
                string strStateChange = "";
                bool bChanged = false;
                // IsChecked is a nullable bool, so comparing with true treats an indeterminate
                // state like unchecked, which stores NO.
                if (cb_accept.IsChecked == true)
                {
                    if (EnvironmentManager.Instance.MetricsEnabled != "YES")
                    {
                        bChanged = true;
                        strStateChange = "Enabled";
                        EnvironmentManager.Instance.MetricsEnabled = "YES";
                    }
                }
                else
                {
                    if (EnvironmentManager.Instance.MetricsEnabled != "NO")
                    {
                        bChanged = true;
                        strStateChange = "Disabled";
                        EnvironmentManager.Instance.MetricsEnabled = "NO";
                    }
                }
                // Reports only a real change. For example, saved YES with the box still checked
                // sends nothing, while saved NO with the box checked sends "Enabled".
                if (bChanged)
                {
                    Tvsu.Util.MetricCollection.UpdateMetricsStatus(strStateChange);
                }
            }
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            btn_OK.Focus();
        }

        private void OnWindowCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnWindowBKLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, so it is called only while the button is
            // still pressed.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void hl_policy_Click(object sender, RoutedEventArgs e)
        {
            // Matches on the lowercased ActiveLanguage. Seven codes have fixed pages, and "cht"
            // also splits on whether the current culture is zh-HK.
            string curLan = Tvsu.Environment.EnvironmentManager.Instance.ActiveLanguage.ToLower();
            string strUrl = "";
            if("ko" == curLan)
            {
                strUrl = "http://www.vendor.example/privacy/kr/";
            }
            else if ("da" == curLan)
            {
                strUrl = "http://www.vendor.example/privacy/dk/";
            }
            else if ("pt" == curLan)
            {
                strUrl = "http://www.vendor.example/privacy/br/pt/";
            }
            else if ("sv" == curLan)
            {
                strUrl = "http://www.vendor.example/privacy/se/sv/";
            }
            else if ("en" == curLan)
            {
                strUrl = "http://www.vendor.example/privacy/us/";
            }
            else if ("chs" == curLan)
            {
                strUrl = "http://www.vendor.example/privacy/cn/";
            }
            else if ("cht" == curLan)
            {
                if ("zh-hk" == System.Globalization.CultureInfo.CurrentCulture.Name.ToLower())
                {
                    strUrl = "http://www.vendor.example/privacy/hk/zh/";
                }
                else
                {
                    strUrl = "http://www.vendor.example/privacy/tw/zh/";
                }
            }
            else
            {
                // Any other language code is placed as-is into the page path, so the page depends
                // directly on that code's text.
                strUrl = "http://www.vendor.example/privacy/" + curLan + "/";
            }
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            System.Diagnostics.Process.Start(strUrl);
        }



    }
}
