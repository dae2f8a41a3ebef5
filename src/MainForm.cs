using System;
using System.IO;
using System.Windows.Forms;
using PrireLor.Components;

namespace PrireLor
{
	/// <summary>
	/// The main window: shows how many chapters and cards the dictionary holds, and opens the
	/// import and export screens.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// The open dictionary.
		/// </summary>
		public static Dictionary Dictionary;

		/// <summary>
		/// The open dictionary, under the name that the import and export code uses.
		/// </summary>
		public static Dictionary Wordbase { get { return Dictionary; } }

		private string dictionaryPath;

		public MainForm(string dictionaryPath)
		{
			this.dictionaryPath = dictionaryPath;
			InitializeComponent();
		}

		private void MainForm_Load(object sender, EventArgs e)
		{
			// Loaded inside the running message loop, so that an error in the file reaches the
			// error dialog.
			Dictionary = new Dictionary(dictionaryPath);
			// The title shows only the file name of the dictionary, not its folder.
			Text = AssemblyData.Title + " - " + Path.GetFileName(dictionaryPath);
			ShowCounts();
		}

		private void ShowCounts()
		{
			labelCounts.Text = string.Format("{0} chapters, {1} cards", Dictionary.Chapters.Chapters.Count, Dictionary.Cards.Cards.Count);
		}

		private void importToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new ImportDic().ShowDialog(this);
			// An import can add cards, so the counts are shown again; an export changes nothing,
			// so it does not refresh them.
			ShowCounts();
		}

		private void exportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new ExportDic().ShowDialog(this);
		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Dictionary stays null when loading the file failed in MainForm_Load; the user is
			// then not asked to save.
			if (Dictionary != null && MessageBox.Show(MSG.SAVE_REQUEST_TEXT, MSG.SAVE_REQUEST_CAPTION, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				Dictionary.Save();
		}

		#region Windows Form Designer generated code
		private MenuStrip menuStrip;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem importToolStripMenuItem;
		private ToolStripMenuItem exportToolStripMenuItem;
		private Label labelCounts;

		private void InitializeComponent()
		{
			this.menuStrip = new MenuStrip();
			this.fileToolStripMenuItem = new ToolStripMenuItem();
			this.importToolStripMenuItem = new ToolStripMenuItem();
			this.exportToolStripMenuItem = new ToolStripMenuItem();
			this.labelCounts = new Label();
			this.menuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip
			// 
			this.menuStrip.Items.Add(this.fileToolStripMenuItem);
			this.menuStrip.Name = "menuStrip";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.importToolStripMenuItem, this.exportToolStripMenuItem });
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// importToolStripMenuItem
			// 
			this.importToolStripMenuItem.Text = "&Import...";
			this.importToolStripMenuItem.Click += new EventHandler(this.importToolStripMenuItem_Click);
			// 
			// exportToolStripMenuItem
			// 
			this.exportToolStripMenuItem.Text = "&Export...";
			this.exportToolStripMenuItem.Click += new EventHandler(this.exportToolStripMenuItem_Click);
			// 
			// labelCounts
			// 
			this.labelCounts.Location = new System.Drawing.Point(12, 40);
			this.labelCounts.Name = "labelCounts";
			this.labelCounts.Size = new System.Drawing.Size(360, 20);
			// 
			// MainForm
			// 
			this.ClientSize = new System.Drawing.Size(384, 120);
			this.Controls.Add(this.labelCounts);
			this.Controls.Add(this.menuStrip);
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MainForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "PrireLor";
			this.Load += new EventHandler(this.MainForm_Load);
			this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
