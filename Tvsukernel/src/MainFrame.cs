using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Tvsukernel
{
    /**
     *  Project : System Update
     *  Class Name : MainFrame
     *  Description : The window of the kernel. The current screen sits in
     *                cc_screen, and the screen drives the three buttons
     *                btn_1, btn_2 and btn_3 below it.
     */
    public partial class MainFrame : System.Windows.Window
    {
        private static MainFrame instance = null;
        // The handlers AddButtonEvent added, so ClearButtonEvent can remove them.
        private static Dictionary<Button, List<RoutedEventHandler>> buttonEvents = new Dictionary<Button, List<RoutedEventHandler>>();

        public MainFrame()
        {
            InitializeComponent();
            instance = this;
        }

        // The frame created last.
        public static MainFrame Instance
        {
            get { return instance; }
        }

        public static void AddButtonEvent(Button button, RoutedEventHandler handler)
        {
            if (!buttonEvents.ContainsKey(button))
            {
                buttonEvents[button] = new List<RoutedEventHandler>();
            }
            buttonEvents[button].Add(handler);
            button.Click += handler;
        }

        public static void ClearButtonEvent(Button button)
        {
            if (buttonEvents.ContainsKey(button))
            {
                foreach (RoutedEventHandler handler in buttonEvents[button])
                {
                    button.Click -= handler;
                }
                buttonEvents.Remove(button);
            }
        }
    }
}
