/*
 * A clickable text link made of a hyperlink inside a text block. Callers set its text, alignment
 * and click handler through write-only properties, and may store an owner object in MyParent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tvsukernel.CustomControls;

namespace Tvsukernel.CustomControls
{
    /**
     *  Project : System Update
     *  Created on 2009-9-24 15:00
     */
    /// <summary>
    /// Interaction logic for SULinkLabel.xaml
    /// </summary>
    public partial class SULinkLabel : System.Windows.Controls.UserControl
    {
        public HorizontalAlignment SULinkLabelHorizontalAlignment
        {
            set { tb_hide.HorizontalAlignment = value; }
        }

        public string TextContent
        {
            // Clears the hyperlink's existing inlines first, so each assignment replaces the shown
            // text instead of appending to it.
            set
            {
                hl_hide.Inlines.Clear();
                hl_hide.Inlines.Add(value.ToString());
            }
        }

        private object myParent = null;
        public object MyParent
        {
            get { return myParent; }
            set { myParent = value; }
        }

        public RoutedEventHandler LinkClick
        {
            // Each assignment subscribes one more handler to the hyperlink's Click event, and
            // earlier handlers stay attached. Reading the property returns null, not the handlers.
            set
            {
                hl_hide.Click += value;
            }
            get
            {
                return null;
            }
        }
        
        #region private variables
        private string strContent = string.Empty;
        #endregion

        public SULinkLabel()
        {
            InitializeComponent();
        }
    }
}
