using System.ComponentModel;
using System.Windows.Forms;
using FrogDMG.Datasets;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinChart;
using Infragistics.Win.UltraWinTabControl;

namespace FrogDMG
{
	/// <summary>
	/// Description of MainForm.
	/// </summary>
	public partial class MainForm : Form
	{
		private const string REGISTRY_ROOT = "Software\\Cyvadex\\FrogDMG!";
		private const string REGISTRY_LASTPROFILEPATH = "LastProfilePath";
		private const short IGNORE_FIGHTS_SHORTER_THAN = 5;
		private const uint KEEP_NDAYS_OF_FIGHTS_IN_PROFILE = 30u;
		private const uint MIN_DAMAGE_FOR_BIG_ENCOUNTERS = 500u;
		private const uint REFRESH_CURRENT_FIGHTS_EVERY = 4u;
		private const uint ASKFOR_INITIAL_POSITION_ADJUST = 100u;

		private IContainer components;
		private TextBox m_txtLogFile;
		private Label label1;
		private Button m_btnSearchLog;
		private Button m_btnGO;
		private Label label2;
		private TextBox m_txtCharName;
		private Fights m_dsClosedFights;
		private BindingSource encounterBindingSource;
		private BindingSource fKEncounterParticipantsEQBindingSource;
		private BindingSource fkParticipantHitsParticipantEQBindingSource;
		private UltraGrid m_ugClosedEncounters;
		private UltraChart m_uchartDPS;
		private DisplayableEncounter m_dsDisplayableEncounter;
		private SplitContainer splitContainer1;
		private UltraChart m_uchartDMG;
		private ToolStripPanel BottomToolStripPanel;
		private ToolStripPanel TopToolStripPanel;
		private ToolStripPanel RightToolStripPanel;
		private ToolStripPanel LeftToolStripPanel;
		private ToolStripContentPanel ContentPanel;
		private ToolStripMenuItem m_mnuFile;
		private UltraChart ultraChart2;
		private UltraChart ultraChart1;
		private UltraTabControl m_utabCharts;
		private UltraTabSharedControlsPage ultraTabSharedControlsPage1;
		private UltraTabPageControl ultraTabPageControl1;
		private UltraTabPageControl ultraTabPageControl2;
		private UltraChart m_uchartCurrentDMG;
		private UltraChart m_uchartCurrentDPS;
		private System.Windows.Forms.Timer m_timerCurrentFight;
		private DisplayableEncounter m_dsCurrentDisplayableEncounter;

		private string m_sLogFile;
		private LogParser.ParserType m_ptGameParsed;
		private LogParser m_lgTheParser;
		private bool m_bParsing;
		private bool m_bAutoSort;
		private string m_sActualProfilePath;
		private bool m_bProfileModified;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
