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
		private MenuStrip m_mnuMain;
		private ToolStripMenuItem m_mnuFileOpen;
		private ToolStripMenuItem m_mnuFileSave;

		private string m_sLogFile;
		private LogParser.ParserType m_ptGameParsed;
		private LogParser m_lgTheParser;
		private bool m_bParsing;
		private bool m_bAutoSort;
		private string m_sActualProfilePath;
		private bool m_bProfileModified;

		#region Windows Forms Designer generated code
		/// <summary>
		/// Creates and lays out the window's controls and wires their handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_mnuMain = new System.Windows.Forms.MenuStrip();
			this.m_mnuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.m_mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
			this.m_mnuFileSave = new System.Windows.Forms.ToolStripMenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.m_txtLogFile = new System.Windows.Forms.TextBox();
			this.m_btnSearchLog = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.m_txtCharName = new System.Windows.Forms.TextBox();
			this.m_btnGO = new System.Windows.Forms.Button();
			this.m_dsClosedFights = new FrogDMG.Datasets.Fights();
			this.m_dsDisplayableEncounter = new FrogDMG.Datasets.DisplayableEncounter();
			this.m_dsCurrentDisplayableEncounter = new FrogDMG.Datasets.DisplayableEncounter();
			this.encounterBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.fKEncounterParticipantsEQBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.fkParticipantHitsParticipantEQBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.m_ugClosedEncounters = new Infragistics.Win.UltraWinGrid.UltraGrid();
			this.m_utabCharts = new Infragistics.Win.UltraWinTabControl.UltraTabControl();
			this.ultraTabPageControl1 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.ultraTabPageControl2 = new Infragistics.Win.UltraWinTabControl.UltraTabPageControl();
			this.m_uchartDPS = new Infragistics.Win.UltraWinChart.UltraChart();
			this.m_uchartDMG = new Infragistics.Win.UltraWinChart.UltraChart();
			this.m_uchartCurrentDPS = new Infragistics.Win.UltraWinChart.UltraChart();
			this.m_uchartCurrentDMG = new Infragistics.Win.UltraWinChart.UltraChart();
			this.m_timerCurrentFight = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.m_dsClosedFights)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.encounterBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fKEncounterParticipantsEQBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fkParticipantHitsParticipantEQBindingSource)).BeginInit();
			this.m_mnuMain.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.m_utabCharts.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_mnuMain
			// 
			this.m_mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_mnuFile});
			this.m_mnuMain.Location = new System.Drawing.Point(0, 0);
			this.m_mnuMain.Name = "m_mnuMain";
			this.m_mnuMain.Size = new System.Drawing.Size(900, 24);
			this.m_mnuMain.TabIndex = 0;
			// 
			// m_mnuFile
			// 
			this.m_mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_mnuFileOpen,
			this.m_mnuFileSave});
			this.m_mnuFile.Name = "m_mnuFile";
			this.m_mnuFile.Text = "&File";
			// 
			// m_mnuFileOpen
			// 
			this.m_mnuFileOpen.Name = "m_mnuFileOpen";
			this.m_mnuFileOpen.Text = "&Open...";
			this.m_mnuFileOpen.Click += new System.EventHandler(this.OnMenu_File_Open);
			// 
			// m_mnuFileSave
			// 
			this.m_mnuFileSave.Name = "m_mnuFileSave";
			this.m_mnuFileSave.Text = "&Save...";
			this.m_mnuFileSave.Click += new System.EventHandler(this.OnMenu_File_Save);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 34);
			this.label1.Name = "label1";
			this.label1.Text = "Log File:";
			// 
			// m_txtLogFile
			// 
			this.m_txtLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_txtLogFile.Location = new System.Drawing.Point(90, 31);
			this.m_txtLogFile.Name = "m_txtLogFile";
			this.m_txtLogFile.Size = new System.Drawing.Size(760, 20);
			this.m_txtLogFile.TabIndex = 1;
			// 
			// m_btnSearchLog
			// 
			this.m_btnSearchLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnSearchLog.Location = new System.Drawing.Point(856, 29);
			this.m_btnSearchLog.Name = "m_btnSearchLog";
			this.m_btnSearchLog.Size = new System.Drawing.Size(32, 23);
			this.m_btnSearchLog.TabIndex = 2;
			this.m_btnSearchLog.Text = "...";
			this.m_btnSearchLog.Click += new System.EventHandler(this.OnBtnSearchLog_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 62);
			this.label2.Name = "label2";
			this.label2.Text = "Character:";
			// 
			// m_txtCharName
			// 
			this.m_txtCharName.Location = new System.Drawing.Point(90, 59);
			this.m_txtCharName.Name = "m_txtCharName";
			this.m_txtCharName.Size = new System.Drawing.Size(200, 20);
			this.m_txtCharName.TabIndex = 3;
			// 
			// m_btnGO
			// 
			this.m_btnGO.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnGO.Location = new System.Drawing.Point(300, 57);
			this.m_btnGO.Name = "m_btnGO";
			this.m_btnGO.Size = new System.Drawing.Size(588, 25);
			this.m_btnGO.TabIndex = 4;
			this.m_btnGO.Text = "B E G I N    P A R S E";
			this.m_btnGO.Click += new System.EventHandler(this.OnBtnGO_Click);
			// 
			// m_dsClosedFights, m_dsDisplayableEncounter, m_dsCurrentDisplayableEncounter
			// 
			this.m_dsClosedFights.DataSetName = "Fights";
			this.m_dsDisplayableEncounter.DataSetName = "DisplayableEncounter";
			this.m_dsCurrentDisplayableEncounter.DataSetName = "DisplayableEncounter";
			// 
			// encounterBindingSource
			// 
			this.encounterBindingSource.DataMember = "Encounter";
			this.encounterBindingSource.DataSource = this.m_dsClosedFights;
			// 
			// fKEncounterParticipantsEQBindingSource
			// 
			this.fKEncounterParticipantsEQBindingSource.DataMember = "FK_Encounter_ParticipantsEQ";
			this.fKEncounterParticipantsEQBindingSource.DataSource = this.encounterBindingSource;
			// 
			// fkParticipantHitsParticipantEQBindingSource
			// 
			this.fkParticipantHitsParticipantEQBindingSource.DataMember = "fk_Participant_HitsParticipantEQ";
			this.fkParticipantHitsParticipantEQBindingSource.DataSource = this.fKEncounterParticipantsEQBindingSource;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.Location = new System.Drawing.Point(12, 90);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.m_ugClosedEncounters);
			this.splitContainer1.Panel2.Controls.Add(this.m_utabCharts);
			this.splitContainer1.Size = new System.Drawing.Size(876, 518);
			this.splitContainer1.SplitterDistance = 420;
			this.splitContainer1.TabIndex = 5;
			// 
			// m_ugClosedEncounters
			// 
			this.m_ugClosedEncounters.CaptionText = "Closed Fights";
			this.m_ugClosedEncounters.DataSource = this.encounterBindingSource;
			this.m_ugClosedEncounters.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_ugClosedEncounters.Name = "m_ugClosedEncounters";
			this.m_ugClosedEncounters.TabIndex = 0;
			this.m_ugClosedEncounters.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnDataViewGrid_MouseUp);
			this.m_ugClosedEncounters.ClickCell += new Infragistics.Win.UltraWinGrid.ClickCellEventHandler(this.OnDataViewGrid_ClickCell);
			// 
			// m_utabCharts
			// 
			this.m_utabCharts.Controls.Add(this.ultraTabPageControl1);
			this.m_utabCharts.Controls.Add(this.ultraTabPageControl2);
			this.m_utabCharts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_utabCharts.Name = "m_utabCharts";
			this.m_utabCharts.TabIndex = 0;
			// 
			// ultraTabPageControl1
			// 
			this.ultraTabPageControl1.Controls.Add(this.m_uchartDMG);
			this.ultraTabPageControl1.Controls.Add(this.m_uchartDPS);
			this.ultraTabPageControl1.Name = "ultraTabPageControl1";
			this.ultraTabPageControl1.Text = "Selected Fights";
			// 
			// m_uchartDPS
			// 
			this.m_uchartDPS.DataSource = this.m_dsDisplayableEncounter;
			this.m_uchartDPS.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_uchartDPS.Name = "m_uchartDPS";
			this.m_uchartDPS.Size = new System.Drawing.Size(440, 240);
			this.m_uchartDPS.ChartDrawItem += new Infragistics.UltraChart.Shared.Events.ChartDrawItemEventHandler(this.OnDpsChart_DrawItem);
			// 
			// m_uchartDMG
			// 
			this.m_uchartDMG.DataSource = this.m_dsDisplayableEncounter;
			this.m_uchartDMG.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uchartDMG.Name = "m_uchartDMG";
			this.m_uchartDMG.TitleTop.Text = "Damage (thousands)";
			this.m_uchartDMG.ChartDrawItem += new Infragistics.UltraChart.Shared.Events.ChartDrawItemEventHandler(this.OnDpsChart_DrawItem);
			// 
			// ultraTabPageControl2
			// 
			this.ultraTabPageControl2.Controls.Add(this.m_uchartCurrentDMG);
			this.ultraTabPageControl2.Controls.Add(this.m_uchartCurrentDPS);
			this.ultraTabPageControl2.Name = "ultraTabPageControl2";
			this.ultraTabPageControl2.Text = "Current Fight";
			// 
			// m_uchartCurrentDPS
			// 
			this.m_uchartCurrentDPS.DataSource = this.m_dsCurrentDisplayableEncounter;
			this.m_uchartCurrentDPS.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_uchartCurrentDPS.Name = "m_uchartCurrentDPS";
			this.m_uchartCurrentDPS.Size = new System.Drawing.Size(440, 240);
			this.m_uchartCurrentDPS.ChartDrawItem += new Infragistics.UltraChart.Shared.Events.ChartDrawItemEventHandler(this.OnDpsCurrentChart_DrawItem);
			// 
			// m_uchartCurrentDMG
			// 
			this.m_uchartCurrentDMG.DataSource = this.m_dsCurrentDisplayableEncounter;
			this.m_uchartCurrentDMG.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_uchartCurrentDMG.Name = "m_uchartCurrentDMG";
			this.m_uchartCurrentDMG.TitleTop.Text = "Damage (thousands)";
			this.m_uchartCurrentDMG.ChartDrawItem += new Infragistics.UltraChart.Shared.Events.ChartDrawItemEventHandler(this.OnDpsCurrentChart_DrawItem);
			// 
			// m_timerCurrentFight
			// 
			this.m_timerCurrentFight.Tick += new System.EventHandler(this.OnTimerInterval_Tick);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(900, 620);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.m_btnGO);
			this.Controls.Add(this.m_txtCharName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_btnSearchLog);
			this.Controls.Add(this.m_txtLogFile);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.m_mnuMain);
			this.MainMenuStrip = this.m_mnuMain;
			this.Name = "MainForm";
			this.Text = "FrogDMG!";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			((System.ComponentModel.ISupportInitialize)(this.m_dsClosedFights)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.encounterBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fKEncounterParticipantsEQBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fkParticipantHitsParticipantEQBindingSource)).EndInit();
			this.m_mnuMain.ResumeLayout(false);
			this.m_mnuMain.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.m_utabCharts.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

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
