using System;
using System.Windows;

namespace Tvsukernel.FlowScreens
{
    /**
     *  Project : System Update
     *  Class Name : FocusScreen
     *  Description : A screen of the flow that MainFrame shows and whose
     *                back, next and cancel actions drive its three buttons.
     */
    public interface FocusScreen
    {
        void SetFocusScreen();

        // eh holds the back, next and cancel handlers, in that order.
        void SetActions(RoutedEventHandler[] eh);
    }
}
