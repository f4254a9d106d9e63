// Stand-in for the Infragistics controls: a TabControl with tabs and pages.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTabControl
{
    /// <summary>
    /// TabControl whose tabs are reached through Tabs[i].
    /// </summary>
    public class UltraTabControl : TabControl
    {
        /// <summary>
        /// One tab per page, in order.
        /// </summary>
        public UltraTab[] Tabs
        {
            get
            {
                UltraTab[] autTabs = new UltraTab[TabPages.Count];

                for (int i = 0; i < autTabs.Length; i++) autTabs[i] = new UltraTab(TabPages[i]);
                return autTabs;
            }
        }
    }

    /// <summary>
    /// One tab: its page's text and whether it is the selected one.
    /// </summary>
    public class UltraTab
    {
        private TabPage m_tpPage;

        internal UltraTab(TabPage tpPage)
        {
            m_tpPage = tpPage;
        }

        public string Text { get { return m_tpPage.Text; } set { m_tpPage.Text = value; } }
        public UltraTabPageControl TabPage { get { return m_tpPage as UltraTabPageControl; } }
        /// <summary>
        /// Setting true selects this tab and shows its page.
        /// </summary>
        public bool Selected
        {
            get { return ((TabControl)m_tpPage.Parent).SelectedTab == m_tpPage; }
            set { if (value) ((TabControl)m_tpPage.Parent).SelectedTab = m_tpPage; }
        }
    }

    /// <summary>
    /// A page of an UltraTabControl.
    /// </summary>
    public class UltraTabPageControl : TabPage
    {
    }

    /// <summary>
    /// A panel for controls shared by all pages.
    /// </summary>
    public class UltraTabSharedControlsPage : Panel
    {
    }
}
