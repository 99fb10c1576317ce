/*
 * Tracks which InnerWindow on a form was entered last and paints all the others inactive. The
 * windows are collected once, when the form raises Load. The manager must therefore be created
 * before Load, and windows added later are not tracked. Entering a window resets the others and
 * records it as CurrentWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace torneTec.FlexRayMM.GUI.CommonControls
{
    public class FocusManager
    {
        private List<InnerWindow> Windows;
        private InnerWindow m_CurrentWindow;
        public FocusManager(Form mainForm)
        {
            Windows = new List<InnerWindow>();
            m_CurrentWindow = null;
            if (mainForm != null)
            {
                mainForm.Load += mainForm_Load;
            }
        }

        private void Add(InnerWindow Window)
        {
            Windows.Add(Window);
            Window.Enter += Window_Enter;
            // A window that already has focus when it is registered becomes current without an
            // Enter event.
            if (Window.Focused)
            {
                m_CurrentWindow = Window;
            }
        }

        private void Window_Enter(Object sender, EventArgs e)
        {
            InnerWindow CurrentWindow = sender as InnerWindow;
            if (CurrentWindow != null)
            {
                // The entered window paints itself active in its own Enter handler, so only the
                // other windows are reset here.
                LeavesAllOtherWindows(CurrentWindow);
                m_CurrentWindow = CurrentWindow;
            }
        }

        private void LeavesAllOtherWindows(InnerWindow CurrentWindow)
        {
            foreach (InnerWindow window in Windows)
            {
                if (window != CurrentWindow)
                {
                    window.SetWindowFocus(false);
                }
            }
        }

        private void mainForm_Load(Object sender, EventArgs e)
        {
            Form mainForm = sender as Form;
            if (mainForm != null)
            {
                RegisterAllInnerWindowsOnForm(mainForm);
            }
        }

        private void RegisterAllInnerWindowsOnForm(Form form)
        {
            foreach (InnerWindow window in InnerWindowToolStripMenuItem.GetAllInnerWindows(form))
            {
                this.Add(window);
            }
        }

        public InnerWindow CurrentWindow
        {
            get
            {
                return m_CurrentWindow;
            }
        }
    }
}
