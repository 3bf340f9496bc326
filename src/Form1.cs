/*
 * Builds polygon map XML for a browser-based map viewer from four sources: shapefiles with their
 * dBase attribute tables, existing map XML files, image-map pages fetched by URL, and local HTML
 * image-map files. Each source produces a temp XML file made from MapTemplate.xml, whose path is
 * kept in m_XmlFilePath, and may also produce a temp image copy, kept in m_ImgFilePath. PreviewMap
 * then loads MapViewer.htm into the embedded browser and passes it that XML path. Saving copies
 * the temp XML, plus the image, to a user-chosen folder. On the XML tab, clicks in the viewer are
 * read back through hidden page elements, and edits to code, name and action are written into the
 * temp XML through a cached XmlDocument. Switching tabs clears all of this state.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Geotools.Data;
using Geotools.Geometries;
using System.Xml;
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using mshtml;

namespace Map
{
	/// <summary>
	/// Holds the state shared by all four tabs: the loaded shapefile data, the current temp XML and
	/// image paths, and the entity being edited in the viewer.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        #region Declarations
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtFile;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtWidth;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtHeight;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cboCode;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.ComboBox cboName;
		private System.Windows.Forms.GroupBox groupBox2;
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox txtXmlFile;
		private System.Windows.Forms.Button btnOpenXmlFile;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.TabControl tcTabControl1;
		private System.Windows.Forms.TextBox txtURL;
		private System.Windows.Forms.Button btnURL;
		private System.Windows.Forms.TextBox txtHtmlFile;
		private System.Windows.Forms.Button btnHtmlFile;
		private System.Windows.Forms.Button btnUrlSave;
		private System.Windows.Forms.Button btnHtmlSave;
		private System.Windows.Forms.Button btnMapEdit;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button btnXmlFileSave;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button btnOpenXmlFileImg;
		private System.Windows.Forms.Button btnHtmlFilePreview;
		private System.Windows.Forms.TextBox txtImageFileName0;
		private System.Windows.Forms.TextBox txtImageFileName2;
		private System.Windows.Forms.TextBox txtImageFileName3;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem miFile;
        private System.Windows.Forms.MenuItem miOpen;
        private System.Windows.Forms.MenuItem miSave;
        private System.Windows.Forms.MenuItem miExit;
        private System.Windows.Forms.MenuItem miTools;
        private System.Windows.Forms.MenuItem miOptions;
        private System.Windows.Forms.MenuItem miHelp;
        private System.Windows.Forms.MenuItem miOnlineHelp;
        private System.Windows.Forms.MenuItem miAbout;
        private System.Windows.Forms.TextBox txtMapAction;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtPolyName;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.TextBox txtPolyCode;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.MenuItem miNew;
        private System.Windows.Forms.Button btnPolyAction;
        private System.Windows.Forms.ComboBox cboProjection;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Bounds from the shapefile header. Both XML builders use it to fit the drawing into the
		/// requested width and height.
		/// </summary>
		private Envelope m_Extent;
		/// <summary>
		/// Attribute rows from the .dbf file. Row i describes geometry i of m_Shapes, and both
		/// builders rely on that index match.
		/// </summary>
		private System.Data.DataTable m_DataTable;
		private GeometryCollection m_Shapes;
		/// <summary>
		/// Lazily loaded copy of the temp XML, used for entity edits. It is set back to null
		/// whenever a different file becomes current, so the next click reloads it.
		/// </summary>
		private XmlDocument m_oDoc;
		/// <summary>
		/// An empty string means no map exists yet. PreviewMap returns without navigating and
		/// SaveXmlFile refuses to save while it is empty.
		/// </summary>
		private string m_XmlFilePath = "";
		/// <summary>
		/// Temp copy of the map image. An empty string means the map has no image, and
		/// UpdateTempImageFile then writes an empty image element.
		/// </summary>
		private string m_ImgFilePath = "";
		/// <summary>
		/// Subfolder of the system temp path that holds every temp file. Form1_Load deletes it so
		/// files from earlier runs do not pile up.
		/// </summary>
		private string m_TempFolderName = "XmlaMapSdk";
		/// <summary>
		/// Position of the selected entity among //root/entity. While it is -1, UpdateEntity writes
		/// nothing back.
		/// </summary>
		private int m_iEntityId = -1;
        /// <summary>
        /// Starting folder for the XML open dialogs in OpenXmlFile and btnPolyAction_Click.
        /// </summary>
        private string m_InitialOlapDirectory = @"C:\Inetpub\wwwroot\EldaRen\olap\Maps";
        #endregion
        #region Constructor

		public Form1()
		{
            InitializeComponent();
        }
        #endregion
        #region Windows Form Designer generated code

		/// <summary>
		/// Releases the designer's component container, if one was created, before the base form
		/// cleans up.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Tab pages are added in the order XML Viewer, SHP Converter, URL Image Map, File Image
		/// Map, so SelectedIndex 0 to 3 means xml, shapefile, url and html file. GetImageFileName
		/// and miOpen_Click switch on those indexes. The projection combo lists "No Projection"
		/// first, and its index is passed straight to Projection. Index 0 selects the unprojected
		/// path in btnExport_Click.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.btnExport = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.cboCode = new System.Windows.Forms.ComboBox();
			this.cboName = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.txtHeight = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtWidth = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.cboProjection = new System.Windows.Forms.ComboBox();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.tcTabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.btnOpenXmlFileImg = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.txtImageFileName0 = new System.Windows.Forms.TextBox();
			this.btnXmlFileSave = new System.Windows.Forms.Button();
			this.btnOpenXmlFile = new System.Windows.Forms.Button();
			this.txtXmlFile = new System.Windows.Forms.TextBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.btnPolyAction = new System.Windows.Forms.Button();
			this.txtPolyCode = new System.Windows.Forms.TextBox();
			this.txtPolyName = new System.Windows.Forms.TextBox();
			this.txtMapAction = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.txtImageFileName2 = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.btnUrlSave = new System.Windows.Forms.Button();
			this.btnURL = new System.Windows.Forms.Button();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.txtImageFileName3 = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.btnMapEdit = new System.Windows.Forms.Button();
			this.btnHtmlSave = new System.Windows.Forms.Button();
			this.btnHtmlFile = new System.Windows.Forms.Button();
			this.txtHtmlFile = new System.Windows.Forms.TextBox();
			this.btnHtmlFilePreview = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miFile = new System.Windows.Forms.MenuItem();
			this.miNew = new System.Windows.Forms.MenuItem();
			this.miOpen = new System.Windows.Forms.MenuItem();
			this.miSave = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.miTools = new System.Windows.Forms.MenuItem();
			this.miOptions = new System.Windows.Forms.MenuItem();
			this.miHelp = new System.Windows.Forms.MenuItem();
			this.miOnlineHelp = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.miAbout = new System.Windows.Forms.MenuItem();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.tcTabControl1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnExport
			// 
			this.btnExport.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnExport.Enabled = false;
			this.btnExport.Location = new System.Drawing.Point(640, 48);
			this.btnExport.Name = "btnExport";
			this.btnExport.Size = new System.Drawing.Size(75, 24);
			this.btnExport.TabIndex = 0;
			this.btnExport.Text = "Preview";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox1.Controls.Add(this.btnOpen);
			this.groupBox1.Controls.Add(this.btnSave);
			this.groupBox1.Controls.Add(this.btnExport);
			this.groupBox1.Controls.Add(this.progressBar1);
			this.groupBox1.Controls.Add(this.cboCode);
			this.groupBox1.Controls.Add(this.cboName);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtHeight);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtWidth);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtFile);
			this.groupBox1.Controls.Add(this.cboProjection);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(728, 144);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "SHP File";
			// 
			// btnOpen
			// 
			this.btnOpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnOpen.Location = new System.Drawing.Point(640, 16);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.TabIndex = 1;
			this.btnOpen.Text = "Open";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnSave
			// 
			this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnSave.Enabled = false;
			this.btnSave.Location = new System.Drawing.Point(640, 80);
			this.btnSave.Name = "btnSave";
			this.btnSave.TabIndex = 11;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.progressBar1.Location = new System.Drawing.Point(8, 120);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(712, 8);
			this.progressBar1.TabIndex = 10;
			// 
			// cboCode
			// 
			this.cboCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboCode.Location = new System.Drawing.Point(336, 80);
			this.cboCode.Name = "cboCode";
			this.cboCode.Size = new System.Drawing.Size(216, 21);
			this.cboCode.TabIndex = 9;
			// 
			// cboName
			// 
			this.cboName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboName.Location = new System.Drawing.Point(56, 80);
			this.cboName.Name = "cboName";
			this.cboName.Size = new System.Drawing.Size(216, 21);
			this.cboName.TabIndex = 8;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(288, 80);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(32, 24);
			this.label4.TabIndex = 7;
			this.label4.Text = "Code";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Name";
			// 
			// txtHeight
			// 
			this.txtHeight.Location = new System.Drawing.Point(200, 48);
			this.txtHeight.Name = "txtHeight";
			this.txtHeight.Size = new System.Drawing.Size(72, 20);
			this.txtHeight.TabIndex = 5;
			this.txtHeight.Text = "200";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(136, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 24);
			this.label2.TabIndex = 4;
			this.label2.Text = "Height";
			// 
			// txtWidth
			// 
			this.txtWidth.Location = new System.Drawing.Point(56, 48);
			this.txtWidth.Name = "txtWidth";
			this.txtWidth.Size = new System.Drawing.Size(72, 20);
			this.txtWidth.TabIndex = 3;
			this.txtWidth.Text = "200";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Width";
			// 
			// txtFile
			// 
			this.txtFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtFile.Location = new System.Drawing.Point(8, 16);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(616, 20);
			this.txtFile.TabIndex = 0;
			this.txtFile.Text = "";
			// 
			// cboProjection
			// 
			this.cboProjection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboProjection.Items.AddRange(new object[] {
				"No Projection",
				"Mercator",
				"Transverse Mercator",
				"Albers Conic Equal Area",
				"Lambert Conformal Conic"});
			this.cboProjection.Location = new System.Drawing.Point(336, 48);
			this.cboProjection.Name = "cboProjection";
			this.cboProjection.Size = new System.Drawing.Size(216, 21);
			this.cboProjection.TabIndex = 12;
			this.cboProjection.SelectedIndexChanged += new System.EventHandler(this.cboProjection_SelectedIndexChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox2.Controls.Add(this.axWebBrowser1);
			this.groupBox2.Location = new System.Drawing.Point(16, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(752, 232);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Preview";
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.axWebBrowser1.ContainingControl = this;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(8, 16);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(736, 208);
			this.axWebBrowser1.TabIndex = 0;
			this.axWebBrowser1.CommandStateChange += new AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEventHandler(this.axWebBrowser1_CommandStateChange);
			// 
			// tcTabControl1
			// 
			this.tcTabControl1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tcTabControl1.Controls.Add(this.tabPage2);
			this.tcTabControl1.Controls.Add(this.tabPage1);
			this.tcTabControl1.Controls.Add(this.tabPage3);
			this.tcTabControl1.Controls.Add(this.tabPage4);
			this.tcTabControl1.Location = new System.Drawing.Point(16, 248);
			this.tcTabControl1.Name = "tcTabControl1";
			this.tcTabControl1.SelectedIndex = 0;
			this.tcTabControl1.Size = new System.Drawing.Size(752, 192);
			this.tcTabControl1.TabIndex = 4;
			this.tcTabControl1.SelectedIndexChanged += new System.EventHandler(this.tcTabControl1_SelectedIndexChanged);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.groupBox3);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(744, 166);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "XML Viewer";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox3.Controls.Add(this.btnOpenXmlFileImg);
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.Controls.Add(this.txtImageFileName0);
			this.groupBox3.Controls.Add(this.btnXmlFileSave);
			this.groupBox3.Controls.Add(this.btnOpenXmlFile);
			this.groupBox3.Controls.Add(this.txtXmlFile);
			this.groupBox3.Controls.Add(this.groupBox6);
			this.groupBox3.Location = new System.Drawing.Point(8, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(720, 152);
			this.groupBox3.TabIndex = 0;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "XML File";
			// 
			// btnOpenXmlFileImg
			// 
			this.btnOpenXmlFileImg.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnOpenXmlFileImg.Location = new System.Drawing.Point(632, 56);
			this.btnOpenXmlFileImg.Name = "btnOpenXmlFileImg";
			this.btnOpenXmlFileImg.Size = new System.Drawing.Size(80, 24);
			this.btnOpenXmlFileImg.TabIndex = 7;
			this.btnOpenXmlFileImg.Text = "Open";
			this.btnOpenXmlFileImg.Click += new System.EventHandler(this.btnOpenXmlFileImg_Click);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 40);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(144, 16);
			this.label7.TabIndex = 6;
			this.label7.Text = "Image File Name";
			// 
			// txtImageFileName0
			// 
			this.txtImageFileName0.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtImageFileName0.Location = new System.Drawing.Point(8, 56);
			this.txtImageFileName0.Name = "txtImageFileName0";
			this.txtImageFileName0.Size = new System.Drawing.Size(608, 20);
			this.txtImageFileName0.TabIndex = 5;
			this.txtImageFileName0.Text = "";
			this.txtImageFileName0.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtImageFileName0_KeyUp);
			// 
			// btnXmlFileSave
			// 
			this.btnXmlFileSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnXmlFileSave.Location = new System.Drawing.Point(632, 96);
			this.btnXmlFileSave.Name = "btnXmlFileSave";
			this.btnXmlFileSave.Size = new System.Drawing.Size(80, 23);
			this.btnXmlFileSave.TabIndex = 4;
			this.btnXmlFileSave.Text = "Save";
			this.btnXmlFileSave.Click += new System.EventHandler(this.btnXmlFileSave_Click);
			// 
			// btnOpenXmlFile
			// 
			this.btnOpenXmlFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnOpenXmlFile.Location = new System.Drawing.Point(632, 16);
			this.btnOpenXmlFile.Name = "btnOpenXmlFile";
			this.btnOpenXmlFile.Size = new System.Drawing.Size(80, 24);
			this.btnOpenXmlFile.TabIndex = 1;
			this.btnOpenXmlFile.Text = "Open";
			this.btnOpenXmlFile.Click += new System.EventHandler(this.btnOpenXmlFile_Click);
			// 
			// txtXmlFile
			// 
			this.txtXmlFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtXmlFile.Location = new System.Drawing.Point(8, 16);
			this.txtXmlFile.Name = "txtXmlFile";
			this.txtXmlFile.Size = new System.Drawing.Size(608, 20);
			this.txtXmlFile.TabIndex = 0;
			this.txtXmlFile.Text = "";
			// 
			// groupBox6
			// 
			this.groupBox6.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox6.Controls.Add(this.btnPolyAction);
			this.groupBox6.Controls.Add(this.txtPolyCode);
			this.groupBox6.Controls.Add(this.txtPolyName);
			this.groupBox6.Controls.Add(this.txtMapAction);
			this.groupBox6.Controls.Add(this.label8);
			this.groupBox6.Controls.Add(this.label9);
			this.groupBox6.Controls.Add(this.label10);
			this.groupBox6.Location = new System.Drawing.Point(8, 80);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.Size = new System.Drawing.Size(608, 64);
			this.groupBox6.TabIndex = 11;
			this.groupBox6.TabStop = false;
			this.groupBox6.Text = "Poligon";
			// 
			// btnPolyAction
			// 
			this.btnPolyAction.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnPolyAction.Location = new System.Drawing.Point(576, 32);
			this.btnPolyAction.Name = "btnPolyAction";
			this.btnPolyAction.Size = new System.Drawing.Size(24, 24);
			this.btnPolyAction.TabIndex = 14;
			this.btnPolyAction.Text = "...";
			this.btnPolyAction.Click += new System.EventHandler(this.btnPolyAction_Click);
			// 
			// txtPolyCode
			// 
			this.txtPolyCode.Location = new System.Drawing.Point(8, 32);
			this.txtPolyCode.Name = "txtPolyCode";
			this.txtPolyCode.Size = new System.Drawing.Size(112, 20);
			this.txtPolyCode.TabIndex = 11;
			this.txtPolyCode.Text = "";
			this.txtPolyCode.Leave += new System.EventHandler(this.txtPolyCode_Leave);
			// 
			// txtPolyName
			// 
			this.txtPolyName.Location = new System.Drawing.Point(128, 32);
			this.txtPolyName.Name = "txtPolyName";
			this.txtPolyName.Size = new System.Drawing.Size(280, 20);
			this.txtPolyName.TabIndex = 10;
			this.txtPolyName.Text = "";
			this.txtPolyName.Leave += new System.EventHandler(this.txtPolyName_Leave);
			// 
			// txtMapAction
			// 
			this.txtMapAction.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtMapAction.Location = new System.Drawing.Point(416, 32);
			this.txtMapAction.Name = "txtMapAction";
			this.txtMapAction.Size = new System.Drawing.Size(152, 20);
			this.txtMapAction.TabIndex = 8;
			this.txtMapAction.Text = "";
			this.txtMapAction.Leave += new System.EventHandler(this.txtMapAction_Leave);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(416, 16);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(80, 16);
			this.label8.TabIndex = 9;
			this.label8.Text = "Action";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(128, 16);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(192, 16);
			this.label9.TabIndex = 12;
			this.label9.Text = "Name";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 16);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(104, 16);
			this.label10.TabIndex = 13;
			this.label10.Text = "Code";
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.groupBox1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(744, 166);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "SHP Converter";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.groupBox4);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(744, 166);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "URL Image Map";
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox4.Controls.Add(this.txtImageFileName2);
			this.groupBox4.Controls.Add(this.label5);
			this.groupBox4.Controls.Add(this.btnUrlSave);
			this.groupBox4.Controls.Add(this.btnURL);
			this.groupBox4.Controls.Add(this.txtURL);
			this.groupBox4.Location = new System.Drawing.Point(8, 8);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(728, 144);
			this.groupBox4.TabIndex = 0;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Image Map URL";
			// 
			// txtImageFileName2
			// 
			this.txtImageFileName2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtImageFileName2.Location = new System.Drawing.Point(8, 64);
			this.txtImageFileName2.Name = "txtImageFileName2";
			this.txtImageFileName2.Size = new System.Drawing.Size(616, 20);
			this.txtImageFileName2.TabIndex = 3;
			this.txtImageFileName2.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 48);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(256, 16);
			this.label5.TabIndex = 4;
			this.label5.Text = "Image File Name";
			// 
			// btnUrlSave
			// 
			this.btnUrlSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnUrlSave.Location = new System.Drawing.Point(640, 64);
			this.btnUrlSave.Name = "btnUrlSave";
			this.btnUrlSave.Size = new System.Drawing.Size(80, 24);
			this.btnUrlSave.TabIndex = 2;
			this.btnUrlSave.Text = "Save";
			this.btnUrlSave.Click += new System.EventHandler(this.btnUrlSave_Click);
			// 
			// btnURL
			// 
			this.btnURL.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnURL.Location = new System.Drawing.Point(640, 16);
			this.btnURL.Name = "btnURL";
			this.btnURL.Size = new System.Drawing.Size(80, 24);
			this.btnURL.TabIndex = 1;
			this.btnURL.Text = "Open";
			this.btnURL.Click += new System.EventHandler(this.btnURL_Click);
			// 
			// txtURL
			// 
			this.txtURL.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtURL.Location = new System.Drawing.Point(8, 16);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(616, 20);
			this.txtURL.TabIndex = 0;
			this.txtURL.Text = "http://uscis.gov/graphics/fieldoffices/statemap.htm";
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.groupBox5);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(744, 166);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "File Image Map";
			// 
			// groupBox5
			// 
			this.groupBox5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.groupBox5.Controls.Add(this.txtImageFileName3);
			this.groupBox5.Controls.Add(this.label6);
			this.groupBox5.Controls.Add(this.btnMapEdit);
			this.groupBox5.Controls.Add(this.btnHtmlSave);
			this.groupBox5.Controls.Add(this.btnHtmlFile);
			this.groupBox5.Controls.Add(this.txtHtmlFile);
			this.groupBox5.Location = new System.Drawing.Point(8, 8);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(728, 144);
			this.groupBox5.TabIndex = 0;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "Image Map File";
			// 
			// txtImageFileName3
			// 
			this.txtImageFileName3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtImageFileName3.Location = new System.Drawing.Point(8, 64);
			this.txtImageFileName3.Name = "txtImageFileName3";
			this.txtImageFileName3.Size = new System.Drawing.Size(616, 20);
			this.txtImageFileName3.TabIndex = 5;
			this.txtImageFileName3.Text = "";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 48);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(120, 16);
			this.label6.TabIndex = 4;
			this.label6.Text = "Image File Name";
			// 
			// btnMapEdit
			// 
			this.btnMapEdit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnMapEdit.Location = new System.Drawing.Point(640, 64);
			this.btnMapEdit.Name = "btnMapEdit";
			this.btnMapEdit.Size = new System.Drawing.Size(80, 24);
			this.btnMapEdit.TabIndex = 3;
			this.btnMapEdit.Text = "MapEdit";
			this.btnMapEdit.Click += new System.EventHandler(this.btnMapEdit_Click);
			// 
			// btnHtmlSave
			// 
			this.btnHtmlSave.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnHtmlSave.Location = new System.Drawing.Point(640, 104);
			this.btnHtmlSave.Name = "btnHtmlSave";
			this.btnHtmlSave.Size = new System.Drawing.Size(80, 24);
			this.btnHtmlSave.TabIndex = 2;
			this.btnHtmlSave.Text = "Save";
			this.btnHtmlSave.Click += new System.EventHandler(this.btnHtmlSave_Click);
			// 
			// btnHtmlFile
			// 
			this.btnHtmlFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnHtmlFile.Location = new System.Drawing.Point(640, 16);
			this.btnHtmlFile.Name = "btnHtmlFile";
			this.btnHtmlFile.Size = new System.Drawing.Size(80, 24);
			this.btnHtmlFile.TabIndex = 1;
			this.btnHtmlFile.Text = "Open";
			this.btnHtmlFile.Click += new System.EventHandler(this.btnHtmlFile_Click);
			// 
			// txtHtmlFile
			// 
			this.txtHtmlFile.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtHtmlFile.Location = new System.Drawing.Point(8, 16);
			this.txtHtmlFile.Name = "txtHtmlFile";
			this.txtHtmlFile.Size = new System.Drawing.Size(616, 20);
			this.txtHtmlFile.TabIndex = 0;
			this.txtHtmlFile.Text = "";
			// 
			// btnHtmlFilePreview
			// 
			this.btnHtmlFilePreview.Location = new System.Drawing.Point(0, 0);
			this.btnHtmlFilePreview.Name = "btnHtmlFilePreview";
			this.btnHtmlFilePreview.TabIndex = 0;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.miFile,
				this.miTools,
				this.miHelp});
			// 
			// miFile
			// 
			this.miFile.Index = 0;
			this.miFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.miNew,
				this.miOpen,
				this.miSave,
				this.menuItem8,
				this.miExit});
			this.miFile.Text = "&File";
			// 
			// miNew
			// 
			this.miNew.Index = 0;
			this.miNew.Text = "&New";
			this.miNew.Click += new System.EventHandler(this.miNew_Click);
			// 
			// miOpen
			// 
			this.miOpen.Index = 1;
			this.miOpen.Text = "&Open";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// miSave
			// 
			this.miSave.Index = 2;
			this.miSave.Text = "&Save";
			this.miSave.Click += new System.EventHandler(this.miSave_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 3;
			this.menuItem8.Text = "-";
			// 
			// miExit
			// 
			this.miExit.Index = 4;
			this.miExit.Text = "&Exit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// miTools
			// 
			this.miTools.Index = 1;
			this.miTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.miOptions});
			this.miTools.Text = "&Tools";
			// 
			// miOptions
			// 
			this.miOptions.Index = 0;
			this.miOptions.Text = "&Options...";
			this.miOptions.Click += new System.EventHandler(this.miOptions_Click);
			// 
			// miHelp
			// 
			this.miHelp.Index = 2;
			this.miHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.miOnlineHelp,
				this.menuItem11,
				this.miAbout});
			this.miHelp.Text = "&Help";
			// 
			// miOnlineHelp
			// 
			this.miOnlineHelp.Index = 0;
			this.miOnlineHelp.Text = "Online Help";
			this.miOnlineHelp.Click += new System.EventHandler(this.miOnlineHelp_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 1;
			this.menuItem11.Text = "-";
			// 
			// miAbout
			// 
			this.miAbout.Index = 2;
			this.miAbout.Text = "About Map Maker";
			this.miAbout.Click += new System.EventHandler(this.miAbout_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(784, 449);
			this.Controls.Add(this.tcTabControl1);
			this.Controls.Add(this.groupBox2);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Map Maker for EldaRen";
			this.Resize += new System.EventHandler(this.Form1_Resize);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.tcTabControl1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.ResumeLayout(false);
		}
        #endregion
        #region Form Events

        /// <summary>
        /// The embedded browser is an ActiveX control, so the UI thread must be single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		/// <summary>
		/// Sets the default output size from the browser size, clears the temp folder left by
		/// earlier runs, and selects "No Projection" so a first export uses raw coordinates.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			SetWidthHeight();
			DeleteTempFolder();
            cboProjection.SelectedIndex = 0;
        }
        #endregion
        #region shp file functions

		/// <summary>
		/// Makes the output box 15 pixels smaller than the browser in each direction. A browser of
		/// 736 by 208 gives 721 and 193.
		/// </summary>
		private void SetWidthHeight()
		{
            txtWidth.Text = (axWebBrowser1.Width - 15).ToString();
            txtHeight.Text = (axWebBrowser1.Height - 15).ToString();
        }
		/// <summary>
		/// Loads geometries and bounds from the .shp file, then the attribute table from the .dbf
		/// file with the same base name. A read error on either file shows a message and stops
		/// before the combos and the Preview button change.
		/// </summary>
		private void OpenShpFile()
		{
			openFileDialog1.Filter = "Shapefiles (*.shp)|*.shp";
			if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				txtFile.Text = openFileDialog1.FileName;
				string sFileName = txtFile.Text;
				//Read .shp file
				try
				{
					ShapefileReader r = new ShapefileReader(sFileName, new GeometryFactory());
					this.m_Extent = r.Header.Bounds;
					this.m_Shapes = r.ReadAll();
				}
				catch(Exception ex)
				{
					MessageBox.Show( "Error reading " + sFileName + ", " + ex.Message);
					return;
				}
				//Read .dbf file
				sFileName = Path.ChangeExtension(txtFile.Text, ".dbf");
				try
				{
					this.m_DataTable = GetDataTable(sFileName);
				}
				catch(Exception ex)
				{
					MessageBox.Show( "Error reading " + sFileName + ", " + ex.Message);
					return;
				}
				// Clears any earlier preview, because it no longer matches the loaded shapes.
				BlankBrowser();
				//Display text fields
				cboName.Items.Clear();
				// Both combos list every column. The user chooses which column supplies entity
				// names and which supplies codes.
				cboCode.Items.Clear();
				for (int i=0; i < m_DataTable.Columns.Count; i++)
				{
					string sName = m_DataTable.Columns[i].ColumnName;
					cboName.Items.Add(sName);
					cboCode.Items.Add(sName);
				}
				// Selects the first column for both combos by default. A table with no columns
				// leaves both unselected.
				if (cboName.Items.Count > 0)
				{
					cboName.SelectedIndex = 0;
					cboCode.SelectedIndex = 0;
				}
				// Preview becomes available only after both files were read.
				btnExport.Enabled = true;
			}
		}
		/// <summary>
		/// Builds entity XML from the loaded shapefile, writes it into a new temp map file, shows
		/// it, and then allows saving. Does nothing until OpenShpFile has filled the extent, shapes
		/// and table.
		/// </summary>
		private void btnExport_Click(object sender, System.EventArgs e)
		{
			if (m_DataTable == null || m_Extent == null || m_Shapes == null)
            {
                return;
            }
			BlankBrowser();
            string sXml = "";
            // Index 0 ("No Projection") scales the raw shapefile coordinates. Any other index
            // first converts degrees through Projection.
            if (cboProjection.SelectedIndex == 0)
            {
                sXml = GetPolyXml();
            }
            else
            {
                sXml = GetMercatorPolyXml();
            }
			//Create temp file
			CreateFileFromEntities(sXml);
			//Preview in IE
			PreviewMap();
			btnSave.Enabled = true;
		}
        /// <summary>
        /// Copies a dBase file into a DataTable with one string column per field, in field order.
        /// Any read error is passed on to the caller, and OpenShpFile shows it.
        /// </summary>
        public System.Data.DataTable GetDataTable(string sFileName)
        {
            System.Data.DataTable dataTable = new System.Data.DataTable();
            try
            {
                DbaseFileReader r = new DbaseFileReader(sFileName);
                DbaseFileHeader h = r.GetHeader();
                System.Data.DataColumn dataColumn;
                foreach (DbaseFieldDescriptor field in h.Fields)
                {
                    dataColumn = new System.Data.DataColumn(field.Name, System.Type.GetType("System.String"));
                    dataTable.Columns.Add(dataColumn);
                }
                // Each record comes as an ArrayList of values in field order, and values are
                // copied into the row by position.
                foreach (ArrayList a in r)
                {
                    System.Data.DataRow row = dataTable.NewRow();
                    for (int i = 0; i < dataTable.Columns.Count; i++)
                    {
                        row[i] = a[i];
                    }
                    dataTable.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            return dataTable;
        }
		/// <summary>
		/// Projects the two extent corners, then fits the projected extent into the width and
		/// height boxes while keeping its aspect ratio. Example: a box of 721 by 193 and an extent
		/// of 2000 by 1000 m give a first scale of 0.3605. The height of 360.5 exceeds 193, so the
		/// scale becomes 0.193 and the output is 386 by 193 after Math.Ceiling.
		/// </summary>
		public string GetMercatorPolyXml()
		{
            double dWidth = Convert.ToDouble(txtWidth.Text);
            double dHeight = Convert.ToDouble(txtHeight.Text);

            Projection p = new Projection(cboProjection.SelectedIndex);
            Point pMin = p.DegreesToMeters(m_Extent.MinimumX, m_Extent.MinimumY);
            Point pMax = p.DegreesToMeters(m_Extent.MaximumX, m_Extent.MaximumY);
			//determine the output width and height
			double dXtntW = Math.Abs(pMax.X - pMin.X);
			double dXtntH = Math.Abs(pMax.Y - pMin.Y);
			// Math.Min is used because projection may change which corner holds the smaller value.
			double dMinX = Math.Min(pMax.X, pMin.X);
			double dMinY = Math.Min(pMax.Y, pMin.Y);
			double dScale = dWidth/dXtntW;
			double dOW = 0, dOH = 0;
            if (dXtntH * dScale > dHeight)
            {
                dScale = dHeight / dXtntH;
				dOW = dXtntW * dScale;
				dOH = dHeight;
            }
            else
            {
				dOW = dWidth;
				dOH = dXtntH * dScale;
            }
			int iOutputWidth = (int)Math.Ceiling(dOW);
            int iOutputHeight = (int)Math.Ceiling(dOH);
            return GetMercatorPolyXml(iOutputWidth, iOutputHeight, dXtntW, dXtntH, dMinX, dMinY);
        }
        /// <summary>
        /// Turns every shape into pixel paths. The minimum corner is shifted to 0 and the result is
        /// multiplied by the scales. When the output is wider than the extent's proportion allows,
        /// the X scale is taken from the height so the map is not stretched. Example: an output of
        /// 386 by 193 and an extent of 2000 by 1000 take the else branch and give 0.193 for both
        /// scales.
        /// </summary>
        public string GetMercatorPolyXml(double iOutputWidth, double iOutputHeight, double iExtentWidth, double iExtentHeight, double iMinimumX, double iMinimumY)
		{
			int iColNameIndex = cboName.SelectedIndex;
			int iColCodeIndex = cboCode.SelectedIndex;
			double iTranslateX = iMinimumX * -1;
			double iTranslateY = iMinimumY * -1;

            double iScaleX;
            double iScaleY;
            double dExtentProportion = iExtentWidth/iExtentHeight;
            if (iOutputWidth > (iOutputHeight * dExtentProportion))
            {
                iScaleX = iOutputHeight * dExtentProportion / iExtentWidth;
                iScaleY = iOutputHeight / iExtentHeight;
            }
            else
            {
                iScaleX = iOutputWidth / iExtentWidth;
                iScaleY = iOutputHeight / iExtentHeight;
            }

            // Keyed by the value of the name column. Records with the same name are merged into
            // one set of paths.
            Hashtable hPaths = new Hashtable();
			progressBar1.Maximum = m_Shapes.Count;
			for (int i=0; i < m_Shapes.Count; i++)
			{
				// Row i of the table belongs to shape i. The progress bar counts shapes.
				string sKey = m_DataTable.Rows[i][iColNameIndex].ToString();
				progressBar1.Value = i;
				Geometry oGeometry = m_Shapes[i];
				// A MultiPolygon gives one path per member polygon. Any other geometry is turned
				// into a single path from all of its coordinates.
				if (oGeometry.GetGeometryType().Equals( "MultiPolygon"))
				{
					MultiPolygon oMultiPolygon = (MultiPolygon)oGeometry;
					foreach (Polygon oPolygon in oMultiPolygon)
					{
						CoordinateCollection oCoordinates = oPolygon.GetCoordinates();
                        string sPath = GetMercatorPath(ref oCoordinates, iScaleX, iScaleY, iTranslateX, iTranslateY, iOutputHeight);
						if (sPath != "")
						{
							if (hPaths.ContainsKey(sKey))
							{
								// Later paths for the same key are appended after the first one.
								// Paths that come back empty are not added at all.
								hPaths[sKey] += "<path>" + sPath + "</path>\n";
							}
							else
							{
								hPaths[sKey] = "<path>" + sPath + "</path>";
							}
						}
					}
				}
				else
				{
					CoordinateCollection oCoordinates = oGeometry.GetCoordinates();
                    string sPath = GetMercatorPath(ref oCoordinates, iScaleX, iScaleY, iTranslateX, iTranslateY, iOutputHeight);
					if (sPath != "")
					{
						if (hPaths.ContainsKey(sKey))
						{
							hPaths[sKey] += "<path>" + sPath + "</path>\n";
						}
						else
						{
							hPaths[sKey] = "<path>" + sPath + "</path>";
						}
					}
				}
			}
			//Create the output xml
			string sXml = "";
			// Writes one entity per record, in record order. Records sharing a name each receive
			// the full merged path set. A name with no path adds no path element.
			for (int i=0; i < m_Shapes.Count; i++)
			{
				string sName = m_DataTable.Rows[i][iColNameIndex].ToString();
				string sCode = m_DataTable.Rows[i][iColCodeIndex].ToString();
				string sPath = (string)hPaths[sName];
				sXml += "<entity>\n" 
					+ EncloseTagT( "code", sCode)
					+ EncloseTagT( "name", sName)
					+ "\n"
					+ sPath
					+ "</entity>\n";
			}
			// Returns the bar to empty once the XML is built.
			progressBar1.Value = 0;
			return sXml;
        }
        /// <summary>
        /// Works like GetPath except that each coordinate is first projected to meters. Y is
        /// subtracted from the output height so that larger map Y values end up nearer the top of
        /// the image. The int casts cut off the fraction.
        /// </summary>
        private string GetMercatorPath(ref CoordinateCollection coordinates, double iScaleX, double iScaleY, double iTranslateX, double iTranslateY, double iOutputHeight)
        {
            Projection p = new Projection(cboProjection.SelectedIndex);

			bool bReject = true;
			string sPath = "";
			float fPrevSlope = 0;
			float fSlope = 0;
			// Start values that the first point is taken not to hit, so that point is always kept.
			int iPrevX = -100;
			int iPrevY = -100;
			ArrayList lstPoints = new ArrayList();
			for (int i=0; i < coordinates.Count; i++)
			{
			    Point pTemp = p.DegreesToMeters(coordinates[i].X, coordinates[i].Y);
                int iX = (int)((pTemp.X + iTranslateX) * iScaleX);
				int iY = (int)(iOutputHeight - (pTemp.Y + iTranslateY) * iScaleY);
				// Drops repeats that round to the same pixel. The sequence (10,5),(10,5),(11,5)
				// keeps two points.
				if (iX != iPrevX || iY != iPrevY)
				{
					iPrevX = iX;
					iPrevY = iY;
					int[] coords = new int[2]{iX, iY};
					lstPoints.Add(coords);
				}
			}
			for (int i=0; i < lstPoints.Count; i++)
			{
				bool bStraight = false;
				int[] coords = (int[])lstPoints[i];
				int x2 = coords[0];
				int y2 = coords[1];
				// Points 0 and 1 and the last point are always written. Each other point is
				// skipped when its slope to the next point equals the previous point's slope to
				// the next point, so straight runs shrink to their ends.
				if (i > 1 && i < lstPoints.Count - 1)
				{
					int[] coordsp = (int[])lstPoints[i - 1];
					int[] coordsn = (int[])lstPoints[i + 1];
					iPrevX = coordsp[0];
					iPrevY = coordsp[1];
					int iNextX = coordsn[0];
					int iNextY = coordsn[1];
					float fDX = x2 - iNextX;
					float fDY = y2 - iNextY;
					float fPrevDX = iPrevX - iNextX;
					float fPrevDY = iPrevY - iNextY;
					fPrevSlope = fPrevDX == 0 ? float.MaxValue : fPrevDY / fPrevDX;
					fSlope = fDX == 0 ? float.MaxValue : fDY / fDX;
					if (fPrevSlope == fSlope)
					{
						bStraight = true;
					}					
				}
				// Writes a flat comma list of x,y pairs. Three points give "0,0,4,0,4,3".
				if (!bStraight)
				{
					if (sPath != "")
					{
						sPath += ",";
						// Cleared only when a second point is written, so a path with fewer than
						// two kept points comes back as "" and its caller drops it.
						bReject = false;
					}
					sPath += x2 + "," + y2;
				}
			}
			if  (bReject)
			{
				return "";
			}
			return sPath;
		}
		/// <summary>
		/// Does the same aspect-ratio fit as GetMercatorPolyXml, but on the unprojected shapefile
		/// extent, in the shapefile's own units.
		/// </summary>
		public string GetPolyXml()
		{
            double dWidth = Convert.ToDouble(txtWidth.Text);
            double dHeight = Convert.ToDouble(txtHeight.Text);
			double dOW = 0, dOH = 0;

            double dScale = dWidth / m_Extent.Width;
            if (m_Extent.Height * dScale > dHeight)
            {
                dScale = dHeight / m_Extent.Height;
                dOW = m_Extent.Width * dScale;
                dOH = dHeight;
            }
            else
            {
                dOH = m_Extent.Height * dScale;
                dOW = dWidth;
            }
			int iOutputWidth = (int)Math.Ceiling(dOW);
            int iOutputHeight = (int)Math.Ceiling(dOH);
            return GetPolyXml(iOutputWidth, iOutputHeight);
        }
		/// <summary>
		/// Uses the same translation, scale and grouping as the projected overload, but takes its
		/// bounds from m_Extent and passes raw coordinates to GetPath.
		/// </summary>
		public string GetPolyXml( double iOutputWidth, double iOutputHeight)
		{
			int iColNameIndex = cboName.SelectedIndex;
			int iColCodeIndex = cboCode.SelectedIndex;
			double iTranslateX = m_Extent.MinimumX * -1;
			double iTranslateY = m_Extent.MinimumY * -1;

            double iScaleX;
            double iScaleY;
            double dExtentProportion = m_Extent.Width / m_Extent.Height;
            if (iOutputWidth > (iOutputHeight * dExtentProportion))
            {
                iScaleX = iOutputHeight * dExtentProportion / m_Extent.Width;
                iScaleY = iOutputHeight / m_Extent.Height;
            }
            else
            {
                iScaleX = iOutputWidth / m_Extent.Width;
                iScaleY = iOutputHeight / m_Extent.Height;
            }

            Hashtable hPaths = new Hashtable();
			progressBar1.Maximum = m_Shapes.Count;
			for (int i=0; i < m_Shapes.Count; i++)
			{
				string sKey = m_DataTable.Rows[i][iColNameIndex].ToString();
				progressBar1.Value = i;
				Geometry oGeometry = m_Shapes[i];
				if (oGeometry.GetGeometryType().Equals( "MultiPolygon"))
				{
					MultiPolygon oMultiPolygon = (MultiPolygon)oGeometry;
					foreach (Polygon oPolygon in oMultiPolygon)
					{
						CoordinateCollection oCoordinates = oPolygon.GetCoordinates();
						string sPath = GetPath(ref oCoordinates, iScaleX, iScaleY, iTranslateX, iTranslateY, iOutputHeight);
						if (sPath != "")
						{
							if (hPaths.ContainsKey(sKey))
							{
								hPaths[sKey] += "<path>" + sPath + "</path>\n";
							}
							else
							{
								hPaths[sKey] = "<path>" + sPath + "</path>";
							}
						}
					}
				}
				else
				{
					CoordinateCollection oCoordinates = oGeometry.GetCoordinates();
					string sPath = GetPath(ref oCoordinates, iScaleX, iScaleY, iTranslateX, iTranslateY, iOutputHeight);
					if (sPath != "")
					{
						if (hPaths.ContainsKey(sKey))
						{
							hPaths[sKey] += "<path>" + sPath + "</path>\n";
						}
						else
						{
							hPaths[sKey] = "<path>" + sPath + "</path>";
						}
					}
				}

			}
			//Create the output xml
			string sXml = "";
			for (int i=0; i < m_Shapes.Count; i++)
			{
				string sName = m_DataTable.Rows[i][iColNameIndex].ToString();
				string sCode = m_DataTable.Rows[i][iColCodeIndex].ToString();
				string sPath = (string)hPaths[sName];
				sXml += "<entity>\n" 
					+ EncloseTagT( "code", sCode)
					+ EncloseTagT( "name", sName)
					+ "\n"
					+ sPath
					+ "</entity>\n";
			}
			progressBar1.Value = 0;
			return sXml;
		}
		/// <summary>
		/// Converts one ring of coordinates into a pixel path string. It drops repeated pixels and
		/// middle points on straight runs, and returns "" when fewer than two points remain.
		/// </summary>
		private string GetPath(ref CoordinateCollection coordinates, double iScaleX, double iScaleY, double iTranslateX, double iTranslateY, double iOutputHeight)
		{
			bool bReject = true;
			string sPath = "";
			float fPrevSlope = 0;
			float fSlope = 0;
			int iPrevX = -100;
			int iPrevY = -100;
			ArrayList lstPoints = new ArrayList();
			for (int i=0; i < coordinates.Count; i++)
			{
				int iX = (int) ((coordinates[i].X + iTranslateX) * iScaleX);
				// Subtracting from the output height turns map Y, which grows upward, into image
				// Y, which grows downward.
				int iY = (int)(iOutputHeight - (coordinates[i].Y + iTranslateY) * iScaleY);
				if (iX != iPrevX || iY != iPrevY)
				{
					iPrevX = iX;
					iPrevY = iY;
					int[] coords = new int[2]{iX, iY};
					lstPoints.Add(coords);
				}
			}
			for (int i=0; i < lstPoints.Count; i++)
			{
				bool bStraight = false;
				int[] coords = (int[])lstPoints[i];
				int x2 = coords[0];
				int y2 = coords[1];
				if (i > 1 && i < lstPoints.Count - 1)
				{
					int[] coordsp = (int[])lstPoints[i - 1];
					int[] coordsn = (int[])lstPoints[i + 1];
					iPrevX = coordsp[0];
					iPrevY = coordsp[1];
					int iNextX = coordsn[0];
					int iNextY = coordsn[1];
					float fDX = x2 - iNextX;
					float fDY = y2 - iNextY;
					float fPrevDX = iPrevX - iNextX;
					float fPrevDY = iPrevY - iNextY;
					// Signed slopes to the next point are compared, with float.MaxValue standing
					// for a vertical step. For prev (0,0), current (1,1) and next (2,2) both are
					// 1, so the current point is left out.
					fPrevSlope = fPrevDX == 0 ? float.MaxValue : fPrevDY / fPrevDX;
					fSlope = fDX == 0 ? float.MaxValue : fDY / fDX;
					if (fPrevSlope == fSlope)
					{
						bStraight = true;
					}					
				}
				if (!bStraight)
				{
					if (sPath != "")
					{
						sPath += ",";
						bReject = false;
					}
					sPath += x2 + "," + y2;
				}
			}
			if  (bReject)
			{
				return "";
			}
			return sPath;
		}
		/// <summary>
		/// Wraps the value in CDATA so names containing characters such as &amp; or &lt; need no
		/// escaping. ("code", "A&amp;B") gives
		/// "&lt;code&gt;&lt;![CDATA[A&amp;B]]&gt;&lt;/code&gt;".
		/// </summary>
		private string EncloseTagT(string sTag, string sValue)
		{
			return "<" + sTag + "><![CDATA[" + sValue + "]]></" + sTag + ">" ;
		}

		/// <summary>
		/// Keeps the size boxes in step with the browser. When the XML tab names an image, it also
		/// asks the viewer page to line the image up again through its SyncImagePosition script.
		/// </summary>
		private void Form1_Resize(object sender, System.EventArgs e)
		{
			SetWidthHeight();
			//Refresh the image map.
			if (txtImageFileName0.Text != "")
			{
				ExecuteScript( "SyncImagePosition()");
			}
		}
        #endregion
        #region Url file functions

		/// <summary>
		/// On a failed request the exception message is shown and "" is returned in place of page
		/// text. Later parsing then finds no map and no image.
		/// </summary>
		private string GetPage( string sURL)
		{
			HttpWebResponse response;
			HttpWebRequest req = (HttpWebRequest)System.Net.WebRequest.Create(sURL);
            try
            {
                response = (HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
			{
				MessageBox.Show( ex.Message + "; " + sURL);
				return "";
			}
			// Reads the whole response body as text with StreamReader's default encoding.
			StreamReader reader = new StreamReader(response.GetResponseStream());
			string sResponse = reader.ReadToEnd();
			reader.Close();
			response.Close();
			req.Abort();
			return sResponse;
		}
		/// <summary>
		/// Saves the image at the URL into a new temp file with the given extension, so
		/// m_ImgFilePath points at it. Bytes are copied in 256-byte blocks until Read returns 0.
		/// Request errors are passed on, and OpenUrlFile shows them.
		/// </summary>
		private void DownloadImage(string sUrl, string sExt)
		{
			m_ImgFilePath = GetTempFileName(sExt);
			HttpWebRequest req = (HttpWebRequest)System.Net.WebRequest.Create(sUrl);
			HttpWebResponse res = (HttpWebResponse)req.GetResponse();
			Stream st = res.GetResponseStream();
			FileStream fs = new FileStream(m_ImgFilePath, FileMode.Create, FileAccess.Write);
			const int BUFF_SIZE = 256;
			byte[] buff = new byte[BUFF_SIZE];
			int nBytesRead;
			do
			{
				nBytesRead = st.Read( buff, 0, BUFF_SIZE);
				fs.Write( buff, 0, nBytesRead);
			}while (nBytesRead > 0);
			fs.Close();
			st.Close();
			res.Close();
			req.Abort();
		}

		private string GetFileNameFromUrl( string sUrl)
		{
			int pos = sUrl.LastIndexOf( "/");
			if (pos != -1) sUrl = sUrl.Substring(pos+1);
			pos = sUrl.IndexOf( "?");
			if (pos != -1) sUrl = sUrl.Substring(0, pos);
			pos = sUrl.IndexOf( "#");
			if (pos != -1) sUrl = sUrl.Substring(0, pos);
			return sUrl;
		}
		/// <summary>
		/// Resolves src against the page URL as a browser does. A page "http://x/maps/us.htm" with
		/// src "img/us.gif" gives "http://x/maps/img/us.gif". Returns "" when the page URL has no
		/// slash.
		/// </summary>
		private string GetImageUrl( string sUrl, string sFileName)
		{
			int pos = sUrl.LastIndexOf( "/");
			if (pos == -1) return "";
			// Combining through Uri also resolves "../" parts and absolute src values.
			return new Uri(new Uri(sUrl), sFileName).AbsoluteUri;
		}
		/// <summary>
		/// Fetches the page, finds the image that uses a map, downloads that image to temp, then
		/// builds the map XML from the page's map element and shows it. A failed download only
		/// shows a message; the map is still built without an image.
		/// </summary>
		private void OpenUrlFile()
		{
			string sHtml = GetPage(txtURL.Text);
			// Clears any earlier image first, so a page without a usemap image yields an empty
			// image element.
			m_ImgFilePath = "";
			// Find the image file name
			string sImgSrc = FindImage( sHtml);
			if (sImgSrc != "")
			{
				txtImageFileName2.Text = GetFileNameFromUrl( sImgSrc);
				// Download the image file
				string sImgUrl = GetImageUrl( txtURL.Text, sImgSrc);
				// Takes the extension without its dot, so "us.gif" gives "gif", and the temp copy
				// keeps the image type.
				string sExt = Path.GetExtension(txtImageFileName2.Text).TrimStart('.');
				try
				{
					DownloadImage( sImgUrl, sExt);
				}
				catch( Exception ex)
				{
					MessageBox.Show( ex.Message + "; " + sImgUrl); 
				}
			}
			ReadImageMap( sHtml);
			PreviewMap();
		}
		/// <summary>
		/// Lowercases the whole page and takes the text between its first "&lt;map" and
		/// "&lt;/map&gt;", so entity names come out in lowercase. CreateFileFromEntities must run
		/// before UpdateTempImageFile, because the latter edits the file the former creates.
		/// </summary>
		private void ReadImageMap( string sMapHtml)
		{
			string sMap = "<map" + Utility.RetriveNodeText( sMapHtml.ToLower(), "<map", "</map>") + "</map>";
			string sXml = GetEntities(sMap);
			//Create temp file
			CreateFileFromEntities(sXml);
			//update the image file
			UpdateTempImageFile();
		}
		/// <summary>
		/// Returns the src value, lowercased, of the first img tag that has a usemap attribute, or
		/// "" when there is none. The scan stops after 10000 tags.
		/// </summary>
		private string FindImage(string sHtml)
		{
			sHtml = sHtml.ToLower();
			// n1 starts at -4 so the first search for "<img" begins at the page's first character.
			int n1=-4, n2=0;
			string sImgTag;
			for (int i=0; i<10000; i++)
			{
				n1 = sHtml.IndexOf( "<img", n1 + 4);
				if (n1 == -1) break;
				n2 = sHtml.IndexOf( ">", n1 + 4);
				if (n2 == -1) break;
				// The tag's attribute text, between "<img" and the next ">".
				sImgTag = sHtml.Substring( n1+4, n2 - n1 - 4);
				if (sImgTag.IndexOf( "usemap") != -1)
				{
					return Utility.GetInnerText( sImgTag, "src");
				}
			}
			return "";
		}
		/// <summary>
		/// Removes line breaks and splits the map on "&lt;area ", a match that depends on the
		/// lowercasing done in ReadImageMap. Each area takes its alt text as its name, else its
		/// title, else its href, and that name is also used as the code. The coords value is copied
		/// unchanged as the path.
		/// </summary>
		private string GetEntities( string sText)
		{
			sText = sText.Replace( "\n", "");
			sText = sText.Replace( "\r", "");
            string[] sWords = System.Text.RegularExpressions.Regex.Split(sText, "<area ");
			string sPath;
			string sXml = "";
			//strings
			string sAlt;
			string sTtl;
			string sRef;
			string sName;
			foreach (string sWord in sWords)
			{
				sAlt = Utility.GetInnerText( sWord, "alt");
				sTtl = Utility.GetInnerText( sWord, "title");
				sRef = Utility.GetInnerText( sWord, "href");
				sName = (sAlt != "") ? sAlt : sTtl;
				sName = (sName != "") ? sName : sRef;
				// Areas whose name is empty or is "nohref" are skipped without a message.
				if (sName != "" && sName != "nohref")
				{
					// Any piece that does not contain "poly" is reported and skipped, so only
					// polygon areas become entities.
					if (sWord.IndexOf( "poly") == -1)
					{
						MessageBox.Show( sName + " is not a polygon.");
						continue;
					}
					sPath = Utility.RetriveNodeText( sWord, "coords=\"", "\"");
					sXml += "<entity>\n" 
						+ EncloseTagT( "code", sName)
						+ "\n"
						+ EncloseTagT( "name", sName)
						+ "\n<path>" + sPath + "</path>\n"
						+ "</entity>\n";
				}
			}
			return sXml;
		}

        #endregion
        #region Saving code

		/// <summary>
		/// Copies the current temp XML to a chosen file, overwriting it. When a temp image exists,
		/// UpdateImageFile then puts the current tab's image name into the saved copy and copies
		/// the image beside it.
		/// </summary>
		private void SaveXmlFile()
		{
			if (m_XmlFilePath == "")
			{
				MessageBox.Show( "There is no map to save.");
				return;
			}
			saveFileDialog1.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*" ;
			saveFileDialog1.FilterIndex = 1;
			saveFileDialog1.InitialDirectory = Utility.GetAppPath() + "\\xml";
			DialogResult oResult = saveFileDialog1.ShowDialog();
			string sSaveAsFilePath = saveFileDialog1.FileName;
			// Cancelling or leaving the name empty writes nothing.
			if (oResult == DialogResult.Cancel || sSaveAsFilePath == "")
			{
				return;
			}
			//Copy the xml file to sSaveAsFilePath
			FileInfo f = new FileInfo( m_XmlFilePath);
			if (!f.Exists)
			{
				MessageBox.Show( "File is missing: " + m_XmlFilePath);
				return;
			}
			f.CopyTo(sSaveAsFilePath, true);
			if (m_ImgFilePath != "")
			{
				UpdateImageFile(sSaveAsFilePath);
			}
		}

		/// <summary>
		/// Retrieve the template and insert the polygon xml.
		/// </summary>
		/// <param name="sXml">The polygon xml</param>
		private void CreateFileFromEntities( string sXml)
		{
			//retrieve the template and insert the entities.
			string sAppPath = Utility.GetAppPath();
			string sTemplate = Utility.GetTextFile( sAppPath + @"\MapTemplate.xml");
			// The template must contain "#placeholder#" where the entities go. Each call creates a
			// new temp file, and older ones remain until the temp folder is next deleted.
			string sMapBody = sTemplate.Replace( "#placeholder#", sXml);
			m_XmlFilePath = GetTempFileName(@"xml");
			Utility.CreateTextFile(m_XmlFilePath, sMapBody);
		}

        #endregion
        #region Methods

		/// <summary>
		/// Navigate2 takes its arguments as ref objects, so the values are boxed in locals first.
		/// </summary>
		private void BlankBrowser()
		{
			object oEmpty = "about:blank";
			object oNull = "";
			axWebBrowser1.Navigate2( ref oEmpty, ref oNull, ref oNull, ref oNull, ref oNull);
		}
		/// <summary>
		/// Clears the file paths, the text boxes, the cached document and the selected entity. The
		/// loaded shapefile data and its column combos are left as they are.
		/// </summary>
		private void ResetApp()
		{
			BlankBrowser();
			m_XmlFilePath = "";
			m_ImgFilePath = "";
			txtXmlFile.Text = "";
			txtFile.Text = "";
			txtHtmlFile.Text = "";
			txtImageFileName0.Text = "";
			txtImageFileName2.Text = "";
			txtImageFileName3.Text = "";
			txtPolyName.Text = "";
			txtPolyCode.Text = "";
			txtMapAction.Text = "";
			m_oDoc = null;
			m_iEntityId = -1;
		}
		/// <summary>
		/// Points the browser at MapViewer.htm in the application folder and passes the temp XML as
		/// a file URL in the map query value. The path is added unencoded.
		/// </summary>
		private void PreviewMap()
		{
			if (m_XmlFilePath == "")
			{
				return;
			}
			string sXmlFileUrl = "file://" + m_XmlFilePath;
			string sAppPath = Utility.GetAppPath();
			object sURL = "file://" + sAppPath + @"\MapViewer.htm?map=" + sXmlFileUrl;
			object sNull = "";
			axWebBrowser1.Navigate2( ref sURL, ref sNull, ref sNull, ref sNull, ref sNull);
		}
		/// <summary>
		/// Get the image file name from the current tab
		/// </summary>
		private string GetImageFileName()
		{
			string sImageFileName = "";
			// Index 1, the shapefile tab, has no image box, so that tab returns "".
			switch (tcTabControl1.SelectedIndex)
			{
				case 0:		//xml file
					sImageFileName = txtImageFileName0.Text;
					break;
				case 2:		//url
					sImageFileName = txtImageFileName2.Text;
					break;
				case 3:		//html file
					sImageFileName = txtImageFileName3.Text;
					break;
			}
			return sImageFileName;
		}
		/// <summary>
		/// Rewrites the saved XML's image element to the bare file name from the current tab. It
		/// then copies the temp image into the saved file's folder under that name, so the viewer
		/// finds it next to the XML. SaveXmlFile calls it only when a temp image exists.
		/// </summary>
		private void UpdateImageFile( string sXmlFilePath)
		{
			string sImageFileName = GetImageFileName();
			string sXml = Utility.GetTextFile(sXmlFilePath);
			if (sImageFileName == "")
			{
				sXml = Utility.InsertNodeText( sXml, "<image>", "</image>", "");
			}
			else
			{
				sXml = Utility.InsertNodeText( sXml, "<image>", "</image>", sImageFileName);
			}
			FileInfo f = new FileInfo( sXmlFilePath );
			string sImgFileName = f.DirectoryName + "\\" + sImageFileName;
			//Copy the image file
			File.Copy( m_ImgFilePath, sImgFileName, true);
			Utility.CreateTextFile(sXmlFilePath, sXml);
		}
		/// <summary>
		/// Update the xml with a new image file name
		/// </summary>
		private void UpdateTempImageFile()
		{
			string sXml = Utility.GetTextFile(m_XmlFilePath);
			if (m_ImgFilePath == "")
			{
				sXml = Utility.InsertNodeText( sXml, "<image>", "</image>", "");
			}
			else
			{
				// The temp copy is referenced through a file URL so the viewer loads it from the
				// temp folder, while saved copies use only the bare name.
				sXml = Utility.InsertNodeText( sXml, "<image>", "</image>", @"file://" + m_ImgFilePath);
			}
			Utility.CreateTextFile(m_XmlFilePath, sXml);
		}
        #endregion
        #region Actions

		/// <summary>
		/// Attaches an image to the opened XML file. Because the saved XML refers to the image by
		/// bare name, the image has to sit in the XML's folder. A picked file from that folder is
		/// used directly. A file from elsewhere is copied there after the user confirms, with a
		/// second question before replacing an existing file. Declining leaves the map unchanged,
		/// but the preview is refreshed in every case after the dialog.
		/// </summary>
		private void btnOpenXmlFileImg_Click(object sender, System.EventArgs e)
		{
            if (txtXmlFile.Text == "")
            {
                return;
            }
            FileInfo fXml = new FileInfo(txtXmlFile.Text);
            if (!fXml.Exists)
            {
                return;
            }
            openFileDialog1.Reset();
			openFileDialog1.Filter = "Images (*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|All files (*.*)|*.*";
            openFileDialog1.InitialDirectory = fXml.DirectoryName;
			if (openFileDialog1.ShowDialog() == DialogResult.Cancel)
			{
				return;
			}
            FileInfo fImg = new FileInfo(openFileDialog1.FileName);
            // Compares the two folder paths as exact strings.
            if (fImg.DirectoryName == fXml.DirectoryName)
            {
                txtImageFileName0.Text = fImg.Name;
                CopyImageToTemp(fImg.Name);
                UpdateTempImageFile();
            }
            else
            {
                string sPath = fXml.DirectoryName + "\\" + fImg.Name;
                if (MessageBox.Show("Copy file to " + sPath + "?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    try
                    {
                        if (File.Exists(sPath))
                        {
                            if (MessageBox.Show("Replace file " + sPath + "?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                            {
                                fImg.CopyTo(sPath, true);
                                txtImageFileName0.Text = fImg.Name;
                                CopyImageToTemp(fImg.Name);
                                UpdateTempImageFile();
                            }
                        }
                        else
                        {
                            fImg.CopyTo(sPath, true);
                            txtImageFileName0.Text = fImg.Name;
                            CopyImageToTemp(fImg.Name);
                            UpdateTempImageFile();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            PreviewMap();
		}

		/// <summary>
		/// Works on a temp copy, so edits never touch the chosen file until it is saved. The image,
		/// the cached document and the selected entity are reset before the copy, so the next
		/// viewer click reloads the document from the new temp file. The image element is read from
		/// the original file and resolved against that file's folder.
		/// </summary>
		private void OpenXmlFile()
		{
			openFileDialog1.Reset();
			openFileDialog1.InitialDirectory = m_InitialOlapDirectory;
			openFileDialog1.Filter = "Xml files (*.xml)|*.xml";
			if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				txtXmlFile.Text = openFileDialog1.FileName;
				FileInfo f = new FileInfo(txtXmlFile.Text);
				m_XmlFilePath = GetTempFileName("xml");
				m_ImgFilePath = "";
				m_oDoc = null;
				m_iEntityId = -1;
				f.CopyTo(m_XmlFilePath, true);
				string sXml = Utility.GetTextFile(txtXmlFile.Text);
				txtImageFileName0.Text = Utility.RetriveNodeText( sXml, "<image>", "</image>");
				if (txtImageFileName0.Text != "")
				{
					CopyImageToTemp(txtImageFileName0.Text);
					UpdateTempImageFile();
				}
				PreviewMap();
			}
		}
		/// <summary>
		/// Resolves an image name against the folder of the file named in the XML path box.
		/// </summary>
		private void CopyImageToTemp( string sFileName)
		{
			FileInfo fXml = new FileInfo(txtXmlFile.Text);
			string sPath = fXml.DirectoryName + "\\" + sFileName;
			CopyImageToTempPath( sPath);
		}
		/// <summary>
		/// A missing image only shows a message and leaves m_ImgFilePath as it was. The temp copy
		/// keeps the extension of the path.
		/// </summary>
		private void CopyImageToTempPath( string sFilePath)
		{
			FileInfo fImg = new FileInfo(sFilePath);
			if (!fImg.Exists)
			{
				MessageBox.Show( "Image file does not exist: " + sFilePath);
				return;
			}
			string sExt = Path.GetExtension(sFilePath).TrimStart('.');
			m_ImgFilePath = GetTempFileName(sExt);
			fImg.CopyTo(m_ImgFilePath, true);
		}
		/// <summary>
		/// Errors are ignored, for example a file still held open, and the leftover files then
		/// remain.
		/// </summary>
		private void DeleteTempFolder()
		{
			string sDir = Path.GetTempPath() + m_TempFolderName;
			if (Directory.Exists(sDir))
			{
				try
				{
					Directory.Delete(sDir, true);
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// Retrieves a unique file name in the temporary folder.
		/// </summary>
		private string GetTempFileName( string sExt)
		{
			string sDir = Path.GetTempPath() + m_TempFolderName;
			if (!Directory.Exists(sDir))
			{
				Directory.CreateDirectory(sDir);
			}
			// The "N" format gives 32 hex digits with no hyphens, so each call returns a new name.
			string sFileName = System.Guid.NewGuid().ToString("N") + "." + sExt;
			return sDir + "\\" + sFileName;
		}
		/// <summary>
		/// Starts the external map editor when it is installed at the fixed path, and otherwise
		/// opens its download page in a browser.
		/// </summary>
		private void btnMapEdit_Click(object sender, System.EventArgs e)
		{
			string sProgram = @"C:\Program Files\Mapedit\map32.exe";
			if (File.Exists(sProgram))
			{
				System.Diagnostics.Process.Start( sProgram);
			} else
			{
				System.Diagnostics.Process.Start( "IExplore", @"http://www.boutell.com/mapedit/download.html");
			}
		}
		/// <summary>
		/// Reads the local HTML file, takes the usemap image's src relative to the HTML file's
		/// folder, copies that image to temp, and builds and shows the map. When no usemap image
		/// exists, the combined path is the folder itself, so CopyImageToTempPath only reports a
		/// missing file.
		/// </summary>
		private void OpenHtmlFile()
		{
			openFileDialog1.Filter = "HTML files (*.htm)|*.htm";
			if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
			{
				txtHtmlFile.Text = openFileDialog1.FileName;
				string sHtml = Utility.GetTextFile(txtHtmlFile.Text);
				string sImgSrc = this.FindImage( sHtml);
				txtImageFileName3.Text = Path.GetFileName(sImgSrc);
				m_ImgFilePath = "";
				CopyImageToTempPath(Path.Combine(Path.GetDirectoryName(txtHtmlFile.Text), sImgSrc));
				ReadImageMap( sHtml);
				PreviewMap();
			}
		}

        /// <summary>
        /// Starts over by clearing all files and fields, as a tab switch does.
        /// </summary>
        private void miNew_Click(object sender, System.EventArgs e)
        {
            this.ResetApp();
        }

        /// <summary>
        /// Passes the temp XML path to the options dialog only on the XML tab, and reloads the
        /// preview once the modal dialog closes.
        /// </summary>
        private void miOptions_Click(object sender, System.EventArgs e)
        {
            Options opt = new Options();
            if (tcTabControl1.SelectedIndex == 0)
            {
                opt.XmlFilePath = m_XmlFilePath;
            }
            opt.ShowDialog(this);
            PreviewMap();
        }
        private void btnOpenXmlFile_Click(object sender, System.EventArgs e)
        {
            OpenXmlFile();
        }

        private void btnOpen_Click(object sender, System.EventArgs e)
        {
            OpenShpFile();
        }

        private void btnURL_Click(object sender, System.EventArgs e)
        {
            OpenUrlFile();	
        }

        private void btnHtmlFile_Click(object sender, System.EventArgs e)
        {
            this.OpenHtmlFile();
        }

        /// <summary>
        /// Runs the open action of the current tab, using the tab indexes set in
        /// InitializeComponent.
        /// </summary>
        private void miOpen_Click(object sender, System.EventArgs e)
        {
            int iIndex = tcTabControl1.SelectedIndex;
            switch (iIndex)
            {
                case 0: this.OpenXmlFile();
                    break;
                case 1: this.OpenShpFile();
                    break;
                case 2: this.OpenUrlFile();
                    break;
                case 3: this.OpenHtmlFile();
                    break;
            }
        }

        /// <summary>
        /// All five save commands share SaveXmlFile, which acts on whichever temp map is current.
        /// </summary>
        private void btnHtmlSave_Click(object sender, System.EventArgs e)
        {
            this.SaveXmlFile();
        }

        private void btnUrlSave_Click(object sender, System.EventArgs e)
        {
            this.SaveXmlFile();
        }
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            this.SaveXmlFile();
        }
        private void btnXmlFileSave_Click(object sender, System.EventArgs e)
        {
            this.SaveXmlFile();
        }
        private void miSave_Click(object sender, System.EventArgs e)
        {
            this.SaveXmlFile();
        }
        private void miExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }
        private void miOnlineHelp_Click(object sender, System.EventArgs e)
        {
            System.Diagnostics.Process.Start("IExplore", "http://www.mapsdk-help.example/help/mapSdk/MapSdk.htm");
        }

        private void miAbout_Click(object sender, System.EventArgs e)
        {
            About about = new About();
            about.ShowDialog(this);
        }

        /// <summary>
        /// Every tab change discards the current map and edits, so work must be saved before
        /// switching.
        /// </summary>
        private void tcTabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                this.ResetApp();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Clearing the box removes the image from the temp XML and refreshes the preview at once.
        /// Typing a name does not load an image.
        /// </summary>
        private void txtImageFileName0_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtImageFileName0.Text == "")
            {
                m_ImgFilePath = "";
                UpdateTempImageFile();
                PreviewMap();
            }
        }
        #endregion
        #region IE functions

        /// <summary>
        /// Runs script in the loaded page's window. Any failure is ignored, such as having no page
        /// loaded yet.
        /// </summary>
        private void ExecuteScript(string sScript)
        {
            try
            {
                IHTMLDocument2 doc = (IHTMLDocument2)axWebBrowser1.Document;
                IHTMLWindow2 win = doc.parentWindow;
                win.execScript(sScript, "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Used as a polling hook. The viewer page writes the clicked entity's index into
        /// idEntityId and "1" into idDataReady. The flag is cleared before the entity is read, so
        /// each click is handled once.
        /// </summary>
        private void axWebBrowser1_CommandStateChange(object sender, AxSHDocVw.DWebBrowserEvents2_CommandStateChangeEvent e)
        {
            HTMLDocumentClass doc = (HTMLDocumentClass)axWebBrowser1.Document;
            IHTMLElement idEntity = doc.getElementById("idEntityId");
            IHTMLElement idReady = doc.getElementById("idDataReady");
            if (idEntity != null && idReady != null & idReady.innerHTML == "1")
            {
                ExecuteScript("idDataReady.innerHTML = ''");
                int iEntityId = Convert.ToInt32(idEntity.innerHTML);
                this.ReadXmlEntity(iEntityId);
            }
        }

        /// <summary>
        /// i is the zero-based position of the entity among //root/entity in the temp XML. The
        /// document is loaded once and kept until ResetApp or until another XML file is opened. If
        /// loading fails it stays null, so the next click tries again.
        /// </summary>
        private void ReadXmlEntity(int i)
        {
            if (m_oDoc == null)
            {
                m_oDoc = new XmlDocument();
                try
                {
                    m_oDoc.Load(m_XmlFilePath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    m_oDoc = null;
                    return;
                }
            }
            // Writes back the text boxes of the previously selected entity before m_iEntityId
            // moves to the new one; reversing these two steps would store the old text under the
            // new entity.
            UpdateEntity();
            m_iEntityId = i;
            XmlNodeList oNodes = m_oDoc.SelectNodes("//root/entity");
            XmlNode oNode = oNodes[i];
            txtPolyName.Text = GetNodeText(oNode, "name");
            txtPolyCode.Text = GetNodeText(oNode, "code");
            txtMapAction.Text = GetNodeText(oNode, "action");
        }

        /// <summary>
        /// A missing child element reads as "", so entities without an action show an empty box.
        /// </summary>
        private string GetNodeText(XmlNode oNode, string id)
        {
            XmlNode oChildNode = oNode.SelectSingleNode(id);
            if (oChildNode == null)
            {
                return "";
            }
            return oChildNode.InnerText;
        }

        /// <summary>
        /// Saves all three boxes into the current entity. ReadXmlEntity calls it before changing
        /// the selection.
        /// </summary>
        private void UpdateEntity()
        {
            UpdateEntity("code", txtPolyCode.Text);
            UpdateEntity("name", txtPolyName.Text);
            UpdateEntity("action", txtMapAction.Text);
        }

        /// <summary>
        /// Does nothing until an entity is selected. A missing child is created only for a
        /// non-empty value, and the file is saved only when the text actually changes. Leaving an
        /// empty action box therefore adds no action element.
        /// </summary>
        private void UpdateEntity(string sChildName, string sValue)
        {
            if (m_iEntityId != -1)
            {
                XmlNodeList nodelst = m_oDoc.SelectNodes("//root/entity");
                XmlNode nodeEntity = nodelst[m_iEntityId];
                if (nodeEntity == null)
                {
                    return;
                }
                XmlNode nodeChild = nodeEntity.SelectSingleNode(sChildName);
                if (nodeChild == null && sValue != "")
                {
                    nodeChild = m_oDoc.CreateElement(sChildName);
                    nodeEntity.AppendChild(nodeChild);
                }
                if (nodeChild != null && nodeChild.InnerText != sValue)
                {
                    nodeChild.InnerText = sValue;
                    m_oDoc.Save(m_XmlFilePath);
                }
            }
        }

        /// <summary>
        /// Each edit box writes its own field when it loses focus, so edits reach the temp file
        /// without pressing Save.
        /// </summary>
        private void txtPolyCode_Leave(object sender, System.EventArgs e)
        {
            UpdateEntity("code", txtPolyCode.Text);
        }

        private void txtPolyName_Leave(object sender, System.EventArgs e)
        {
            UpdateEntity("name", txtPolyName.Text);
        }

        private void txtMapAction_Leave(object sender, System.EventArgs e)
        {
            UpdateEntity("action", txtMapAction.Text);
        }

        #endregion
        /// <summary>
        /// Picks another XML file and stores it in the action box as a lowercased path relative to
        /// the current XML's folder, using forward slashes. With a folder of "c:\maps" and a pick
        /// of "c:\maps\states\ny.xml", the result is "states/ny.xml". A file outside that folder
        /// keeps its whole lowercased path, with slashes flipped.
        /// </summary>
        private void btnPolyAction_Click(object sender, System.EventArgs e)
        {
            if (txtXmlFile.Text == "")
            {
                return;
            }
            openFileDialog1.Reset();
            openFileDialog1.InitialDirectory = m_InitialOlapDirectory;
            openFileDialog1.Filter = "Xml files (*.xml)|*.xml";
            if (openFileDialog1.ShowDialog() != DialogResult.Cancel)
            {
                FileInfo fXml = new FileInfo(txtXmlFile.Text);
                string sName = openFileDialog1.FileName.ToLower();
                // make path relative
                string sPath = fXml.DirectoryName.ToLower() + Path.DirectorySeparatorChar;
                sName = sName.Replace(sPath, "");
                sName = sName.Replace("\\","/");
                txtMapAction.Text = sName;
            }
        }

        /// <summary>
        /// The projection choice is read from the combo when Preview runs, so nothing happens on
        /// change.
        /// </summary>
        private void cboProjection_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }
    }
}
