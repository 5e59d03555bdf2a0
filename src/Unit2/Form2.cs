/*
 * Runs a handheld map window: a GpsViewNET map filling the 240x320 form, an NMEA parser whose
 * events drive the coordinate, speed and heading labels and the GPS indicator image, and a toolbar
 * of picture boxes. A project file lists layer files in DataSet; LoadProject resolves them and
 * loads the DET shapefile (with its .odx list into DataSet1), the map-sheet list (Maps) and the
 * EDIT shapefile. Map taps are handled by c_Action (what the label shows) and by
 * ActiveTool/ActiveSubTool (recentre, JPRL lookup, or line editing on ObjShape). JPRL and
 * ShowTheForest depend on DETshp and on the column indexes set when it is loaded, and
 * CreateDataset must run before any project is read.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using f_Layers;
using GpsToolsNET;
using GpsViewNET;
using GpsShapeNET;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System;
using System.Globalization;
using Garvezo.WindowsCE;
using SysUtils = Borland.Vcl.Units.SysUtils;

namespace Unit2 {
public partial class Form2 : Form {

	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label l_Coords;
	private System.Windows.Forms.OpenFileDialog OpenFileDialog1;
	private System.Windows.Forms.Button Button1;
	private System.Windows.Forms.CheckBox cb_Fix;
	private System.Windows.Forms.Button b_Gps;
	private System.Windows.Forms.Label l_Speed;
	private System.Windows.Forms.Label l_Alt;
	private System.Windows.Forms.Button b_Plus;
	private System.Windows.Forms.Button b_Minus;
	private System.Windows.Forms.Button Button2;
	private System.Windows.Forms.CheckBox cb_Rotate;
	private System.Windows.Forms.Label l_Heading;
	private System.Windows.Forms.Button b_SHP;
	private System.Windows.Forms.Button Button3;
	private System.Windows.Forms.ComboBox c_Action;
	private System.Windows.Forms.ImageList ImageList;
	private System.Windows.Forms.PictureBox pb_open;
	private System.Windows.Forms.PictureBox pb_gps;
	private System.Windows.Forms.PictureBox pb_point;
	private System.Windows.Forms.PictureBox pb_line;
	private System.Windows.Forms.PictureBox pb_fix;
	private System.Windows.Forms.PictureBox pb_Layers;
	private System.Windows.Forms.PictureBox pb_zoom_in;
	private System.Windows.Forms.PictureBox pb_zoom_out;
	private System.Data.DataSet DataSet;
	private System.Windows.Forms.ProgressBar ProgressBar;
	private System.Windows.Forms.Label l_progress;
	private System.Data.DataSet DataSet1;
	private System.Windows.Forms.PictureBox pb_zoom_1;
	private System.Windows.Forms.PictureBox pb_Setup;
	private System.Windows.Forms.PictureBox pb_psk;
	private System.Windows.Forms.PictureBox pb_move;
	private System.Windows.Forms.Button b_tools;
	private System.Windows.Forms.PictureBox pb_Power;
	private System.Windows.Forms.Button b_new;
	private System.Windows.Forms.Button b_record;
	private System.Windows.Forms.Button b_delete;
	private System.Windows.Forms.Button b_Color;
	/// <summary>
	/// Created in the constructor rather than in InitializeComponent, so it is not in the
	/// designer's control list and is sized by hand.
	/// </summary>
	internal GpsViewNET.Map Map1;
	internal string FAutoOpenProjectFile;
	internal bool FAutoOpenProject;
	/// <summary>
	/// Tracks whether the green indicator image is already shown, so objParser_OnGpsFix loads it
	/// only once per connection.
	/// </summary>
	internal bool FGPSFixed;

	public Form2()
	: base() {
		InitializeComponent();
		GpsToolsNET.License objLicense = null;
		try {

			// Start with follow and rotate off and the toolbar shown; b_tools_Click reads
			// ToolsVisible to pick the slide direction.
			Moving = false;
			Fix = false;
			GPSFixed = false;
			ToolsMoving = false;
			ToolsVisible = true;
			Rotate = false;
			// -1 means no cached position in Odds for FindOddIndex.
			iLastOdd = -1;

			l_Coords.Text = "OK !";

			objLicense = new GpsToolsNET.License();

		}
		catch (Exception E) {

			l_Coords.Text = "Component is not installed !";
		}

		objLicense.LicenseKey = "YOUR_GPSTOOLS_LICENSE_KEY";

		// Fills the whole 240x320 client area; Parent = this adds it to the form, so the toolbar
		// controls sit over it.
		Map1 = new GpsViewNET.Map();
		Map1.Location = new System.Drawing.Point(0, 0);
		Map1.Size = new System.Drawing.Size(240, 320);
		Map1.Parent = this;
		Map1.Enabled = true;
		aJTSK = false;

		// Both handlers are needed: taps on empty map raise OnMouseDown, while taps on a drawn
		// object raise OnObjectDown, which runs the same tap handling itself.
		Map1.OnMouseDown += map1_OnMouseDown;
		Map1.OnObjectDown += map1_OnObjectDown;

		objParser = new NmeaParser();
		objParser.Parent = this;
		b_Gps.Enabled = true;

		// Gives Table1 of both datasets their columns and primary keys; Rows.Find in FindLayerPath
		// and ShowTheForest needs a primary key, so this must precede LoadProject.
		CreateDataset();

		objParser.OnComStatus += objParser_OnComStatus;
		objParser.OnGpsFix += objParser_OnGpsFix;
		objParser.OnMovement += objParser_OnMovement;
		objParser.OnSatellites += objParser_OnSatellites;

	}

	/// <summary>
	/// Raised with null event arguments when a tap with the JPRL tool finds a DET shape under the
	/// point.
	/// </summary>
	public event EventHandler OnSelectJPRL;

	public bool AutoOpenProject {
		get {
			return FAutoOpenProject;
		}
		set {
			FAutoOpenProject = value;
		}
	}
	public string AutoOpenProjectFile {
		get {
			return FAutoOpenProjectFile;
		}
		set {
			FAutoOpenProjectFile = value;
		}
	}
	public bool GPSFixed {
		get {
			return FGPSFixed;
		}
		set {
			FGPSFixed = value;
		}
	}


	protected override void Dispose (bool Disposing) {
		if (Disposing) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(Disposing);
	}

	/// <summary>
	/// The two flags are shared by both JPRL calls below, so one tap does the shape lookup once:
	/// with c_Action on index 2 and ActiveTool 1, the second call only returns the first call's
	/// result.
	/// </summary>
	internal void map1_OnMouseDown(MouseButtons Button, short Shift, Position objPosition, GpsViewNET.Point objPoint) {
		string S = null;
		bool JPRLChecked = false;
		bool JPRLResult = false;

		// Setting Rotate first forces pb_fix_Click into its last branch, which turns both Fix and
		// Rotate off and resets rotation, so any tap ends follow mode whether or not rotation was
		// on.
		if (Fix) {
			Rotate = true;
			pb_fix_Click(null, null);
		}

		if (objPosition == null) {
			l_Coords.Text = "Invalid position.";
		}
		else {

			if (c_Action.SelectedIndex < 0) {
				// If the ComboBox doesn't have a selected item...
				c_Action.SelectedIndex = 0;
			}
			// aJTSK is true for every c_Action index except 0; switching the grid makes Easting
			// and Northing come out in MGI_KM.
			if (aJTSK) {
				objPosition.Grid = Grid.MGI_KM;
			}
			switch(c_Action.SelectedIndex) {
				case 0:
					l_Coords.Text = objPosition.LongitudeString(0) + ", " + objPosition.LatitudeString(0);
					break;
				case 1:
					// Up to two decimals, no trailing zeros: 1234.5 shows as 1234.5, 1234.567 as
					// 1234.57.
					S = "0.##";
					l_Coords.Text = "x:" + SysUtils.FormatFloat(S, objPosition.Easting) + " y:" + SysUtils.FormatFloat(S, objPosition.Northing);
					break;
				case 2:
					JPRL(objPosition, ref JPRLChecked, ref JPRLResult);
					break;
			}

			// A negative ActiveTool is handled like tool 0.
			switch(ActiveTool < 0 ? 0 : ActiveTool) {
				case 0:
					// Recentres on the tapped point after choosing the nearest map sheet for it,
					// and reapplies aScale so the zoom is kept.
					CheckMap(objPosition);
					Map1.Position = objPosition;
					Map1.Zoom = aScale;
					Map1.Update();
					break;
				case 1:
					if (JPRL(objPosition, ref JPRLChecked, ref JPRLResult) && OnSelectJPRL != null)
					{
						OnSelectJPRL(this, null);
					}
					break;
				case 2:
					// Only subtool 0 adds a node by tapping; subtool 1 adds nodes from GPS fixes
					// in objParser_OnGpsFix and subtool 2 deletes in map1_OnObjectDown.
					switch(ActiveSubTool) {
						case 0:
							ObjShape.NewNode(-1);
							ObjShape.Position = objPosition;
							break;
					}
					Map1.Update();
					break;
			}
		}
	}

	/// <summary>
	/// Finds the DET shape containing the point and reads its four fields by the column indexes
	/// found at load time. The values are kept in Oddeleni, Dilec, Porost and Skupina for
	/// ShowTheForest. Result starts from JPRLResult so a repeated call within one tap returns the
	/// first outcome without a new search.
	/// </summary>
	private bool JPRL(Position objPosition, ref bool JPRLChecked, ref bool JPRLResult) {
		string S;
		GpsShapeNET.Shape aShape;
		DataRecord aDataRecord;
		DataField aDataField;
		bool Result = JPRLResult;

		if (!JPRLChecked) {
			JPRLChecked = true;
			JPRLResult = false;
			S = "JPRL:";
			if (DETshp != null) {
				// Only the first shape returned by Read after the inside-point selection is used.
				DETshp.SelectByIsInside(objPosition);
				aShape = DETshp.Read();
				if (aShape != null) {
					aDataRecord = DETshp.GetAttribute(aShape.ShapeID);
					aDataField = aDataRecord.GetFieldByIndex(iOddeleni);
					// The number field is formatted with no decimals, so 12.0 becomes "12"; the
					// label then reads e.g. "JPRL: 12" followed by Dilec, Porost, a space and
					// Skupina.
					S = SysUtils.FormatFloat("0", aDataField.NumberField);
					Oddeleni = S;
					aDataField = aDataRecord.GetFieldByIndex(iDilec);
					Dilec = aDataField.StringField;
					S = S + aDataField.StringField;
					aDataField = aDataRecord.GetFieldByIndex(iPorost);
					Porost = aDataField.StringField;
					S = S + aDataField.StringField;
					aDataField = aDataRecord.GetFieldByIndex(iSkupina);
					Skupina = aDataField.StringField;
					S = S + " " + aDataField.StringField;
					l_Coords.Text = "JPRL: " + S;
					Result = true;
					JPRLResult = true;
				}
				else {
					l_Coords.Text = S + "???";
				}
			}
			else {
				l_Coords.Text = S + " Chybí DET!";
			}
		}
		return Result;
	}

	internal void map1_OnMouseMove(System.Windows.Forms.MouseButtons Button, short Shift, GpsToolsNET.Position objPosition, GpsViewNET.Point objPoint) {
	}

	/// <summary>
	/// A tap on a drawn object first runs the normal tap handling. In line-edit delete mode a tapped
	/// map shape is then highlighted with a red, 3-wide border and asked about before deleting it.
	/// </summary>
	internal void map1_OnObjectDown(MouseButtons Button, short Shift, Position objPosition, GpsViewNET.Point objPoint, IDrawObject objDrawObject) {
		short sColor;
		GpsViewNET.MapShape MS;
		DialogResult iRes;

		// The ordinary tap handling always runs first; in delete mode (subtool 2) it adds no node.
		map1_OnMouseDown(Button, Shift, objPosition, objPoint);
		if (ActiveTool == 2 && ActiveSubTool == 2 && objDrawObject is GpsViewNET.MapShape) {

			MS = objDrawObject as GpsViewNET.MapShape;

			// Only the red channel is saved; the restore below writes it to all three channels,
			// which matches the equal grey levels set by CreateNewShape and Button4_Click.
			sColor = MS.Border.Red;
			MS.Border.Width = 3;
			MS.Border.Red = 255;
			MS.Border.Green = 0;
			MS.Border.Blue = 0;
			Map1.Update();
			iRes = MessageBox.Show("Smazat tento objekt?", "Dotaz", MessageBoxButtons.YesNo,
             MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			if (iRes == System.Windows.Forms.DialogResult.Yes) {
				Map1.Delete(objDrawObject);
				Map1.Update();
			}
			else {
				MS.Border.Width = 2;
				MS.Border.Red = sColor;
				MS.Border.Green = sColor;
				MS.Border.Blue = sColor;
				Map1.Update();
			}

		}
	}

	/// <summary>
	/// Lays out the form. Most text buttons and labels are hidden, and the visible picture boxes
	/// form the toolbar: the bottom row at y=290 and a column at x=210. Several picture boxes reuse
	/// the hidden buttons' handlers (pb_zoom_in with b_Plus_Click, pb_zoom_1 with Button2_Click,
	/// pb_open with Button1_Click).
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		this.l_Coords = new System.Windows.Forms.Label();
		this.OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
		this.Button1 = new System.Windows.Forms.Button();
		this.cb_Fix = new System.Windows.Forms.CheckBox();
		this.b_Gps = new System.Windows.Forms.Button();
		this.l_Speed = new System.Windows.Forms.Label();
		this.l_Alt = new System.Windows.Forms.Label();
		this.b_Plus = new System.Windows.Forms.Button();
		this.b_Minus = new System.Windows.Forms.Button();
		this.Button2 = new System.Windows.Forms.Button();
		this.cb_Rotate = new System.Windows.Forms.CheckBox();
		this.l_Heading = new System.Windows.Forms.Label();
		this.b_SHP = new System.Windows.Forms.Button();
		this.Button3 = new System.Windows.Forms.Button();
		this.c_Action = new System.Windows.Forms.ComboBox();
		this.pb_open = new System.Windows.Forms.PictureBox();
		this.ImageList = ImageListHelper.Create(new System.Windows.Forms.ImageList(), components);
		this.pb_gps = new System.Windows.Forms.PictureBox();
		this.pb_point = new System.Windows.Forms.PictureBox();
		this.pb_line = new System.Windows.Forms.PictureBox();
		this.pb_fix = new System.Windows.Forms.PictureBox();
		this.pb_Layers = new System.Windows.Forms.PictureBox();
		this.pb_zoom_in = new System.Windows.Forms.PictureBox();
		this.pb_zoom_out = new System.Windows.Forms.PictureBox();
		this.DataSet = new System.Data.DataSet();
		this.ProgressBar = new System.Windows.Forms.ProgressBar();
		this.l_progress = new System.Windows.Forms.Label();
		this.DataSet1 = new System.Data.DataSet();
		this.pb_zoom_1 = new System.Windows.Forms.PictureBox();
		this.pb_Setup = new System.Windows.Forms.PictureBox();
		this.pb_psk = new System.Windows.Forms.PictureBox();
		this.pb_move = new System.Windows.Forms.PictureBox();
		this.b_tools = new System.Windows.Forms.Button();
		this.pb_Power = new System.Windows.Forms.PictureBox();
		this.b_new = new System.Windows.Forms.Button();
		this.b_record = new System.Windows.Forms.Button();
		this.b_delete = new System.Windows.Forms.Button();
		this.b_Color = new System.Windows.Forms.Button();
		this.SuspendLayout();
		// 
		// l_Coords
		// 
		this.l_Coords.Location = new System.Drawing.Point(0, 0);
		this.l_Coords.Name = "l_Coords";
		this.l_Coords.Size = new System.Drawing.Size(224, 16);
		this.l_Coords.TabIndex = 7;
		this.l_Coords.Text = "gps nepřipojena";
		// 
		// Button1
		// 
		this.Button1.Location = new System.Drawing.Point(80, 32);
		this.Button1.Name = "Button1";
		this.Button1.Size = new System.Drawing.Size(40, 23);
		this.Button1.TabIndex = 33;
		this.Button1.Text = "mapa";
		this.Button1.Visible = false;
		this.Button1.Click += Button1_Click;
		// 
		// cb_Fix
		// 
		this.cb_Fix.Location = new System.Drawing.Point(8, 56);
		this.cb_Fix.Name = "cb_Fix";
		this.cb_Fix.Size = new System.Drawing.Size(32, 16);
		this.cb_Fix.TabIndex = 32;
		this.cb_Fix.Text = "F";
		this.cb_Fix.Visible = false;
		this.cb_Fix.ThreeState = true;
		// 
		// b_Gps
		// 
		this.b_Gps.Location = new System.Drawing.Point(40, 32);
		this.b_Gps.Name = "b_Gps";
		this.b_Gps.Size = new System.Drawing.Size(32, 24);
		this.b_Gps.TabIndex = 31;
		this.b_Gps.Text = "gps";
		this.b_Gps.Visible = false;
		this.b_Gps.Click += b_Gps_Click;
		// 
		// l_Speed
		// 
		this.l_Speed.Location = new System.Drawing.Point(80, 56);
		this.l_Speed.Name = "l_Speed";
		this.l_Speed.Size = new System.Drawing.Size(40, 16);
		this.l_Speed.TabIndex = 30;
		this.l_Speed.Text = "rychlost";
		this.l_Speed.Visible = false;
		// 
		// l_Alt
		// 
		this.l_Alt.Location = new System.Drawing.Point(120, 56);
		this.l_Alt.Name = "l_Alt";
		this.l_Alt.Size = new System.Drawing.Size(40, 16);
		this.l_Alt.TabIndex = 29;
		this.l_Alt.Text = "výška n.m.";
		this.l_Alt.Visible = false;
		// 
		// b_Plus
		// 
		this.b_Plus.Location = new System.Drawing.Point(40, 80);
		this.b_Plus.Name = "b_Plus";
		this.b_Plus.Size = new System.Drawing.Size(16, 16);
		this.b_Plus.TabIndex = 28;
		this.b_Plus.Text = "+";
		this.b_Plus.Visible = false;
		this.b_Plus.Click += b_Plus_Click;
		// 
		// b_Minus
		// 
		this.b_Minus.Location = new System.Drawing.Point(64, 80);
		this.b_Minus.Name = "b_Minus";
		this.b_Minus.Size = new System.Drawing.Size(16, 18);
		this.b_Minus.TabIndex = 27;
		this.b_Minus.Text = "-";
		this.b_Minus.Visible = false;
		this.b_Minus.Click += b_Minus_Click;
		// 
		// Button2
		// 
		this.Button2.Location = new System.Drawing.Point(8, 80);
		this.Button2.Name = "Button2";
		this.Button2.Size = new System.Drawing.Size(30, 20);
		this.Button2.TabIndex = 26;
		this.Button2.Text = "1:1";
		this.Button2.Visible = false;
		this.Button2.Click += Button2_Click;
		// 
		// cb_Rotate
		// 
		this.cb_Rotate.Location = new System.Drawing.Point(40, 52);
		this.cb_Rotate.Name = "cb_Rotate";
		this.cb_Rotate.Size = new System.Drawing.Size(32, 24);
		this.cb_Rotate.TabIndex = 25;
		this.cb_Rotate.Text = "R";
		this.cb_Rotate.Visible = false;
		// 
		// l_Heading
		// 
		this.l_Heading.Location = new System.Drawing.Point(168, 56);
		this.l_Heading.Name = "l_Heading";
		this.l_Heading.Size = new System.Drawing.Size(40, 16);
		this.l_Heading.TabIndex = 24;
		this.l_Heading.Text = "směr";
		this.l_Heading.Visible = false;
		// 
		// b_SHP
		// 
		this.b_SHP.Location = new System.Drawing.Point(120, 32);
		this.b_SHP.Name = "b_SHP";
		this.b_SHP.Size = new System.Drawing.Size(40, 19);
		this.b_SHP.TabIndex = 23;
		this.b_SHP.Text = "shp";
		this.b_SHP.Visible = false;
		this.b_SHP.Click += b_SHP_Click;
		// 
		// Button3
		// 
		this.Button3.Location = new System.Drawing.Point(8, 32);
		this.Button3.Name = "Button3";
		this.Button3.Size = new System.Drawing.Size(24, 24);
		this.Button3.TabIndex = 22;
		this.Button3.Text = "?";
		this.Button3.Visible = false;
		this.Button3.Click += Button3_Click1;
		// 
		// c_Action
		// 
		this.c_Action.Items.AddRange(new object[] {
		"výpis souřadnic WGS 84",
		"výpis souřadnic JTSK",
		"výpis JPRL"});
		this.c_Action.Location = new System.Drawing.Point(0, -4);
		this.c_Action.Name = "c_Action";
		this.c_Action.Size = new System.Drawing.Size(240, 21);
		this.c_Action.TabIndex = 21;
		this.c_Action.Text = "ComboBox1";
		this.c_Action.SelectedIndexChanged += c_Action_SelectedIndexChanged;
		// 
		// pb_open
		// 
		this.pb_open.Location = new System.Drawing.Point(0, 290);
		this.pb_open.Name = "pb_open";
		this.pb_open.Size = new System.Drawing.Size(30, 30);
		this.pb_open.TabIndex = 20;
		this.pb_open.TabStop = false;
		this.pb_open.Click += Button1_Click;
		// 
		// pb_gps
		// 
		this.ImageList.ImageSize = new System.Drawing.Size(24, 24);
		ImageListHelper.set_TransparentColor(this.ImageList, System.Drawing.Color.Transparent);
		this.pb_gps.Location = new System.Drawing.Point(30, 290);
		this.pb_gps.Name = "pb_gps";
		this.pb_gps.Size = new System.Drawing.Size(30, 30);
		this.pb_gps.TabIndex = 19;
		this.pb_gps.TabStop = false;
		this.pb_gps.Click += b_Gps_Click;
		// 
		// pb_point
		// 
		this.pb_point.Location = new System.Drawing.Point(60, 290);
		this.pb_point.Name = "pb_point";
		this.pb_point.Size = new System.Drawing.Size(30, 30);
		this.pb_point.TabIndex = 18;
		this.pb_point.TabStop = false;
		this.pb_point.Click += pb_point_Click;
		// 
		// pb_line
		// 
		this.pb_line.Location = new System.Drawing.Point(90, 290);
		this.pb_line.Name = "pb_line";
		this.pb_line.Size = new System.Drawing.Size(30, 30);
		this.pb_line.TabIndex = 17;
		this.pb_line.TabStop = false;
		this.pb_line.Click += pb_line_Click;
		// 
		// pb_fix
		// 
		this.pb_fix.Location = new System.Drawing.Point(120, 290);
		this.pb_fix.Name = "pb_fix";
		this.pb_fix.Size = new System.Drawing.Size(30, 30);
		this.pb_fix.TabIndex = 16;
		this.pb_fix.TabStop = false;
		this.pb_fix.Click += pb_fix_Click;
		// 
		// pb_Layers
		// 
		this.pb_Layers.Location = new System.Drawing.Point(150, 290);
		this.pb_Layers.Name = "pb_Layers";
		this.pb_Layers.Size = new System.Drawing.Size(30, 30);
		this.pb_Layers.TabIndex = 15;
		this.pb_Layers.TabStop = false;
		this.pb_Layers.Click += pb_Layers_Click;
		// 
		// pb_zoom_in
		// 
		this.pb_zoom_in.Location = new System.Drawing.Point(210, 200);
		this.pb_zoom_in.Name = "pb_zoom_in";
		this.pb_zoom_in.Size = new System.Drawing.Size(30, 30);
		this.pb_zoom_in.TabIndex = 14;
		this.pb_zoom_in.TabStop = false;
		this.pb_zoom_in.Click += b_Plus_Click;
		// 
		// pb_zoom_out
		// 
		this.pb_zoom_out.Location = new System.Drawing.Point(210, 230);
		this.pb_zoom_out.Name = "pb_zoom_out";
		this.pb_zoom_out.Size = new System.Drawing.Size(30, 30);
		this.pb_zoom_out.TabIndex = 13;
		this.pb_zoom_out.TabStop = false;
		this.pb_zoom_out.Click += b_Minus_Click;
		// 
		// DataSet
		// 
		this.DataSet.DataSetName = "NewDataSet";
		this.DataSet.Locale = new System.Globalization.CultureInfo("cs-CZ");
		// 
		// ProgressBar
		// 
		this.ProgressBar.Location = new System.Drawing.Point(8, 144);
		this.ProgressBar.Name = "ProgressBar";
		this.ProgressBar.Size = new System.Drawing.Size(192, 16);
		this.ProgressBar.TabIndex = 6;
		this.ProgressBar.Visible = false;
		// 
		// l_progress
		// 
		this.l_progress.Location = new System.Drawing.Point(16, 112);
		this.l_progress.Name = "l_progress";
		this.l_progress.Size = new System.Drawing.Size(184, 32);
		this.l_progress.TabIndex = 12;
		this.l_progress.Text = "...";
		this.l_progress.Visible = false;
		// 
		// DataSet1
		// 
		this.DataSet1.DataSetName = "NewDataSet";
		this.DataSet1.Locale = new System.Globalization.CultureInfo("cs-CZ");
		// 
		// pb_zoom_1
		// 
		this.pb_zoom_1.Location = new System.Drawing.Point(210, 260);
		this.pb_zoom_1.Name = "pb_zoom_1";
		this.pb_zoom_1.Size = new System.Drawing.Size(30, 30);
		this.pb_zoom_1.TabIndex = 11;
		this.pb_zoom_1.TabStop = false;
		this.pb_zoom_1.Click += Button2_Click;
		// 
		// pb_Setup
		// 
		this.pb_Setup.Location = new System.Drawing.Point(180, 290);
		this.pb_Setup.Name = "pb_Setup";
		this.pb_Setup.Size = new System.Drawing.Size(30, 30);
		this.pb_Setup.TabIndex = 10;
		this.pb_Setup.TabStop = false;
		// 
		// pb_psk
		// 
		this.pb_psk.Location = new System.Drawing.Point(210, 170);
		this.pb_psk.Name = "pb_psk";
		this.pb_psk.Size = new System.Drawing.Size(30, 30);
		this.pb_psk.TabIndex = 9;
		this.pb_psk.TabStop = false;
		this.pb_psk.Click += pb_psk_Click;
		// 
		// pb_move
		// 
		this.pb_move.Location = new System.Drawing.Point(210, 140);
		this.pb_move.Name = "pb_move";
		this.pb_move.Size = new System.Drawing.Size(30, 30);
		this.pb_move.TabIndex = 8;
		this.pb_move.TabStop = false;
		this.pb_move.Click += pb_move_Click;
		// 
		// b_tools
		// 
		this.b_tools.Location = new System.Drawing.Point(195, 275);
		this.b_tools.Name = "b_tools";
		this.b_tools.Size = new System.Drawing.Size(15, 15);
		this.b_tools.TabIndex = 5;
		this.b_tools.Text = "-";
		this.b_tools.Click += b_tools_Click;
		// 
		// pb_Power
		// 
		this.pb_Power.Location = new System.Drawing.Point(210, 290);
		this.pb_Power.Name = "pb_Power";
		this.pb_Power.Size = new System.Drawing.Size(30, 30);
		this.pb_Power.TabIndex = 4;
		this.pb_Power.TabStop = false;
		this.pb_Power.Click += pb_Power_Click;
		// 
		// b_new
		// 
		this.b_new.Location = new System.Drawing.Point(96, 272);
		this.b_new.Name = "b_new";
		this.b_new.Size = new System.Drawing.Size(16, 16);
		this.b_new.TabIndex = 3;
		this.b_new.Text = "+";
		this.b_new.Visible = false;
		this.b_new.Click += b_new_Click;
		// 
		// b_record
		// 
		this.b_record.ForeColor = System.Drawing.Color.Red;
		this.b_record.Location = new System.Drawing.Point(80, 272);
		this.b_record.Name = "b_record";
		this.b_record.Size = new System.Drawing.Size(16, 16);
		this.b_record.TabIndex = 2;
		this.b_record.Text = "●";
		this.b_record.Visible = false;
		this.b_record.Click += b_record_Click;
		// 
		// b_delete
		// 
		this.b_delete.Location = new System.Drawing.Point(112, 272);
		this.b_delete.Name = "b_delete";
		this.b_delete.Size = new System.Drawing.Size(16, 16);
		this.b_delete.TabIndex = 1;
		this.b_delete.Text = "X";
		this.b_delete.Visible = false;
		this.b_delete.Click += b_delete_Click;
		// 
		// b_Color
		// 
		this.b_Color.BackColor = System.Drawing.Color.White;
		this.b_Color.ForeColor = System.Drawing.Color.LightGray;
		this.b_Color.Location = new System.Drawing.Point(64, 272);
		this.b_Color.Name = "b_Color";
		this.b_Color.Size = new System.Drawing.Size(16, 16);
		this.b_Color.TabIndex = 0;
		this.b_Color.Text = "/";
		this.b_Color.Visible = false;
		this.b_Color.Click += Button4_Click;
		// 
		// Form2
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(240, 320);
		this.Controls.Add(this.b_Color);
		this.Controls.Add(this.b_delete);
		this.Controls.Add(this.b_record);
		this.Controls.Add(this.b_new);
		this.Controls.Add(this.pb_Power);
		this.Controls.Add(this.b_tools);
		this.Controls.Add(this.ProgressBar);
		this.Controls.Add(this.l_Coords);
		this.Controls.Add(this.pb_move);
		this.Controls.Add(this.pb_psk);
		this.Controls.Add(this.pb_Setup);
		this.Controls.Add(this.pb_zoom_1);
		this.Controls.Add(this.l_progress);
		this.Controls.Add(this.pb_zoom_out);
		this.Controls.Add(this.pb_zoom_in);
		this.Controls.Add(this.pb_Layers);
		this.Controls.Add(this.pb_fix);
		this.Controls.Add(this.pb_line);
		this.Controls.Add(this.pb_point);
		this.Controls.Add(this.pb_gps);
		this.Controls.Add(this.pb_open);
		this.Controls.Add(this.c_Action);
		this.Controls.Add(this.Button3);
		this.Controls.Add(this.b_SHP);
		this.Controls.Add(this.l_Heading);
		this.Controls.Add(this.cb_Rotate);
		this.Controls.Add(this.Button2);
		this.Controls.Add(this.b_Minus);
		this.Controls.Add(this.b_Plus);
		this.Controls.Add(this.l_Alt);
		this.Controls.Add(this.l_Speed);
		this.Controls.Add(this.b_Gps);
		this.Controls.Add(this.cb_Fix);
		this.Controls.Add(this.Button1);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
		this.MinimizeBox = false;
		this.Name = "Form2";
		this.Text = "Mapa";
		this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		this.Closing += Form2_Closing;
		this.Load += Form2_Load;
		this.ResumeLayout(false);
	}
	public new System.Drawing.Size AutoScaleBaseSize {
		get { return FormHelper.get_AutoScaleBaseSize(this); }
		set { FormHelper.set_AutoScaleBaseSize(this, value); }
	}

	/// <summary>
	/// Also the click handler of pb_open; opens an .opx project and loads all of its layers.
	/// </summary>
	private void Button1_Click(object sender, EventArgs e) {
		OpenFileDialog1.Filter = "Projekt|*.opx";
		if (OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
			LoadProject(OpenFileDialog1.FileName);
		}
	}

	private void TrackBar1_Scroll(object sender, EventArgs e) {
	}

	/// <summary>
	/// Step size depends on the current scale: 0.01 below 0.1, 0.1 from 0.1 up to 1, and 1 from 1
	/// upward. The largest reachable value is 10 (9 steps to 10, then the guard stops). Rounding to
	/// two decimals removes float drift, e.g. 0.09 + 0.01 gives exactly 0.1 and the next step uses
	/// 0.1.
	/// </summary>
	private void b_Plus_Click(object sender, EventArgs e) {


		if (aScale <= 9.0) {

			if (aScale < 1.0) {
				if (aScale < 0.1) {
					aScale = aScale + 0.01;
				}
				else {
					aScale = aScale + 0.1;
				}
			}
			else {
				aScale = aScale + 1.0;
			}
			aScale = Math.Round(aScale, 2);

			Map1.Zoom = aScale;
			Map1.Update();
		}
	}

	/// <summary>
	/// Step size is 0.01 at or below 0.1, 0.1 above 0.1 up to 1, and 1 above 1, so 1.0 goes to 0.9
	/// while 2.0 goes to 1.0. The guard stops at 0.01: 0.02 becomes 0.01 and 0.01 fails the &gt;=
	/// 0.02 test.
	/// </summary>
	private void b_Minus_Click(object sender, EventArgs e) {


		if (aScale >= 0.02) {

			if (aScale <= 1.0) {
				if (aScale <= 0.1) {
					aScale = aScale - 0.01;
				}
				else {
					aScale = aScale - 0.1;
				}
			}
			else {
				aScale = aScale - 1.0;
			}
			aScale = Math.Round(aScale, 2);

			Map1.Zoom = aScale;
			Map1.Update();
		}
	}

	/// <summary>
	/// Resets zoom to 1:1; pb_zoom_1 uses the same handler.
	/// </summary>
	private void Button2_Click(object sender, EventArgs e) {

		aScale = 1.0;
		Map1.Zoom = aScale;
		Map1.Update();
	}

	/// <summary>
	/// Toggles the parser's port. GpsOn is set only after the PortEnabled assignment succeeds, so a
	/// failure leaves the toggle state unchanged and shows the message. The red image means port
	/// open and waiting; OnComStatus turns it yellow and a fix turns it green.
	/// </summary>
	private void b_Gps_Click(object sender, EventArgs e) {

		if (GpsOn == false) {
			try {
				objParser.PortEnabled = true;
				GpsOn = true;
				b_Gps.BackColor = Color.Red;
				LoadImage(pb_gps, "Miniled_gps_red.jpg");
				// Reset so the next fix loads the green image again.
				GPSFixed = false;
			}
			catch (Exception E) {
				MessageBox.Show(E.Message);
			}
		}
		else {
			try {
				objParser.PortEnabled = false;
				GpsOn = false;
				l_Coords.Text = "Port not opened";
				b_Gps.BackColor = Color.LightGray;
				LoadImage(pb_gps, "Miniled_gps.jpg");
			}
			catch (Exception E) {
				MessageBox.Show(E.Message);
			}
		}
	}

	private void Form2_Closing(object sender, CancelEventArgs e) {
		objParser.Dispose();
	}

	/// <summary>
	/// Opens a shapefile by hand and makes it DETshp for JPRL lookups. Unlike LoadDET, the column
	/// indexes are not reset first, so a column missing from this file keeps the index from the
	/// file loaded before.
	/// </summary>
	private void b_SHP_Click(object sender, EventArgs e) {

		int i;
		ShapeFile objShapeFile;
		DataRecord Attr;
		double B1X = 0;
		double B1Y = 0;
		double B2X = 0;
		double B2Y = 0;
		double dumyX = 0;
		double dumyY = 0;
		double dumyX1 = 0;
		double dumyY1 = 0;
		string DatumName;
		Position objPos;
		GpsViewNET.MapShapeFile MSF;
		GpsViewNET.Brush B;

		OpenFileDialog1.Filter = "shapefile|*.shp";
		if (OpenFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
			objShapeFile = new ShapeFile();
			DETshp = objShapeFile;
			objShapeFile.Open(OpenFileDialog1.FileName, GpsShapeNET.FileMode.fmOpenRead);
			// With no datum set on the file, it is guessed from the bounding box: if every bound
			// lies within ±180 in X and ±90 in Y it is WGS 84, otherwise S-JTSK on the MGI_KM
			// grid. A box with an X of -600000 fails the X >= -180 test and becomes JTSK.
			if (objShapeFile.DatumGridTemplate == null) {
				objShapeFile.GetBoundingBox(ref B1X, ref B2X, ref B1Y, ref B2Y, ref dumyX, ref dumyY, ref dumyX1, ref dumyY1);

				DatumName = "";
				objPos = new Position();
				if (B2Y <= 90.0 && B1Y >= -90.0 && B2X <= 180.0 && B1X >= -180.0) {
					objPos.Datum = Datum.WGS_84;
					DatumName = "WGS_84";
				}
				else {
					objPos.Datum = Datum.S_JTSK;
					DatumName = "JTSK";
					objPos.Grid = Grid.MGI_KM;
				}
				objShapeFile.DatumGridTemplate = objPos;
			}

			Attr = objShapeFile.GetAttribute(1);
			// Column indexes are 1-based and matched case-insensitively through ToUpper.
			for (i = 1; i <= Attr.Count; ++i) {
				DatumName = Attr.GetColumnNameByIndex(i);
				if (DatumName != null) {
					DatumName = DatumName.ToUpper();
				}
				else {
					DatumName = "";
				}
				switch(DatumName) {
					case "LHC":
						iLHC = i;
						break;
					case "ODDELENI":
						iOddeleni = i;
						break;
					case "DILEC":
						iDilec = i;
						break;
					case "POROST":
						iPorost = i;
						break;
					case "SKUPINA":
						iSkupina = i;
						break;
				}
			}

			MSF = Map1.NewMapShapeFile(objShapeFile);
			// Drawn at resolution 2 with an opaque green background, the same as in LoadDET and
			// LoadEdit.
			MSF.Resolution = 2;
			B = new GpsViewNET.Brush();
			B.Green = 255;
			B.Transparent = false;
			MSF.Background = B;
			Map1.Update();
		}
	}

	private void Button3_Click1(object sender, EventArgs e) {
		Close();
	}

	private void c_Action_SelectedIndexChanged(object sender, EventArgs e) {
		if (c_Action.SelectedIndex == 0) {
			aJTSK = false;
		}
		else {
			aJTSK = true;
		}
	}

	public void objParser_OnComStatus(ComStatus objComStatus) {

		int iBaud;
		int iPort;

		// Port -1 only changes the label; a real COM port also turns the indicator yellow and
		// clears GPSFixed.
		if (objComStatus.ValidNmea) {
			iBaud = objComStatus.BaudRate;
			iPort = objComStatus.ComPort;
			if (iPort == -1) {
				l_Coords.Text = "GpsGate Direct!";
			}
			else {
				l_Coords.Text = "GPS OK! COM" + iPort + ", " + iBaud;
				b_Gps.BackColor = Color.Yellow;
				LoadImage(pb_gps, "Miniled_gps_yellow.jpg");
				GPSFixed = false;
			}
		}
		else {
			l_Coords.Text = "Trying to connect...";
		}
	}

	/// <summary>
	/// Each fix updates the label, moves the red 10x10 position marker and, when following,
	/// recentres the map. In GPS recording mode (tool 2, subtool 1) a node is added only when the
	/// shape is empty or the fix is at least 2.0 from ObjShape.Position, which the code last set to
	/// the newest node. Fixes 1.5 apart are skipped until one lands 2.0 or more from the last node.
	/// </summary>
	public void objParser_OnGpsFix(GpsFix objFix) {

		Position objPosition;
		GpsViewNET.Rectangle objRect;

		double dDist = 0;
		objPosition = objFix.Position;

		b_Gps.BackColor = Color.Lime;
		// The image is loaded only on the first fix after GPSFixed was cleared; the button colour
		// is set on every fix.
		if (GPSFixed == false) {

			LoadImage(pb_gps, "Miniled_gps_green.jpg");
			GPSFixed = true;
		}

		l_Coords.Text = objPosition.LongitudeString(0) + ", " + objPosition.LatitudeString(0);
		// Altitude is shown only for FixType 3.
		if (objFix.FixType == 3) {
			l_Alt.Text = objPosition.Altitude(0).ToString();
		}

		// The marker is found by ID 1 and created only if missing, so one rectangle is reused for
		// all fixes.
		objRect = Map1.GetByID(1) as GpsViewNET.Rectangle;
		if (objRect == null) {
			objRect = Map1.NewRectangle();
			objRect.Width = 10;
			objRect.Height = 10;
			GpsViewNET.Pen Pe = new GpsViewNET.Pen();
			Pe.Width = 3;
			Pe.Red = 255;
			objRect.Pen = Pe;
			objRect.ID = 1;
		}

		objRect.Position = objPosition;

		if (Fix) {
			CheckMap(objPosition);
			Map1.Position = objPosition;
		}

		if (ActiveTool == 2 && ActiveSubTool == 1) {
			if (ObjShape.NodeCount > 0) {
				dDist = objPosition.Distance(ObjShape.Position, 1);
			}
			else {
				// Any value of at least 2.0 would do; with no nodes the NodeCount test already
				// adds the first node.
				dDist = 3;
			}
			if (ObjShape.NodeCount == 0 || dDist >= 2.0) {
				ObjShape.NewNode(-1);
				ObjShape.Position = objPosition;
			}
		}
		Map1.Update();
	}

	public void objParser_OnMovement(Movement objMove) {

		l_Speed.Text = objMove.Speed(2).ToString();
		l_Heading.Text = objMove.Heading.ToString();
		// The map turns with the heading only in the follow-and-rotate state of pb_fix_Click.
		if (Fix && Rotate) {
			Map1.Rotation = objMove.Heading;
		}
	}

	/// <summary>
	/// Counts satellites flagged UsedForFix (the collection is 1-based): 4 or more gives green,
	/// fewer gives yellow, so 3 used satellites show yellow. The image is reloaded on every
	/// satellite message.
	/// </summary>
	public void objParser_OnSatellites(Satellites objSats) {
		int i;
		int iFix = 0;
		Satellite Sat;
		for (i = 1; i <= objSats.Count; ++i) {
			Sat = objSats.Item((short)i);
			iFix += Sat.UsedForFix ? 1 : 0;
		}
		if (iFix >= 4) {
			b_Gps.BackColor = Color.Lime;
			LoadImage(pb_gps, "Miniled_gps_green.jpg");
		}
		else {
			b_Gps.BackColor = Color.Yellow;
			LoadImage(pb_gps, "Miniled_gps_yellow.jpg");
		}
	}

	/// <summary>
	/// Images are read from the executable's directory. The previous image is disposed before the
	/// new one is set; the finally block is empty, so a missing file throws to the caller.
	/// </summary>
	public void LoadImage(PictureBox aPB, string S) {

		string F;

		if (aPB.Image != null) {
			aPB.Image.Dispose();
		}

		F = GetExecutablePath();
		F = SysUtils.IncludeTrailingPathDelimiter(F);
		F = F + S;
		try {
			aPB.Image = new System.Drawing.Bitmap(F);
		}
		finally {
		}
	}

	private void pb_open_Click(object sender, EventArgs e) {

		MessageBox.Show("open");
	}

	/// <summary>
	/// CHeckActiveTool(2) also starts a new shape when the tool changes.
	/// </summary>
	private void pb_line_Click(object sender, EventArgs e) {
		CHeckActiveTool(2);
		l_Coords.Text = "Editace linií...";
		Map1.ActiveLayer("EDIT");
	}

	private void pb_point_Click(object sender, EventArgs e) {
	}

	private void pb_move_Click(object sender, EventArgs e) {
		CHeckActiveTool(0);
		l_Coords.Text = "Pozice...";
	}

	private void pb_psk_Click(object sender, EventArgs e) {
		CHeckActiveTool(1);
		l_Coords.Text = "JPRL: ";
	}

	/// <summary>
	/// Cycles three states: off, follow (map recentred on each fix), follow with rotation, then off
	/// again with rotation reset to 0.
	/// </summary>
	private void pb_fix_Click(object sender, EventArgs e) {

		if (!Fix) {
			Fix = true;
			LoadImage(pb_fix, "Miniled_Fix_on.jpg");
		}
		else if (!Rotate) {
			Rotate = true;
			LoadImage(pb_fix, "Miniled_Fix_on_rot.jpg");
		}
		else {
			Fix = false;
			Rotate = false;
			LoadImage(pb_fix, "Miniled_Fix.jpg");
			Map1.Rotation = 0;
		}
	}
	public bool Moving;

	/// <summary>
	/// Picks the map sheet whose bounds strictly contain the position and whose centre is nearest
	/// to it. At least two sheets are required; with one there is nothing to switch. Dist starts at
	/// 10000, so only sheets whose centre is closer than that can be picked. ActiveMapData is
	/// called on every containing sheet with the nearest name so far, so the last call names the
	/// nearest. E.g. containing sheets A at 800 and then B at 300: A is activated, then B.
	/// </summary>
	public void CheckMap(Position objPosition) {

		Position objPos = null;
		int j;
		RMap M = new RMap();
		double d;
		double Dist = 10000;
		string MapN;

		if (Maps != null && Maps.Length > 1 && objPosition != null) {
			objPos = new Position();
			MapN = "";
			for (j = 0; j <= Maps.Length - 1; ++j) {
				M = Maps[j];
				// M is a copy of the array element, so Calc affects only the copy used in this
				// loop.
				M.Calc();

				if (objPosition.Longitude > M.MinX && objPosition.Longitude < M.MaxX && objPosition.Latitude > M.MinY && objPosition.Latitude < M.MaxY) {
					objPos.Longitude = M.CenterX;
					objPos.Latitude = M.CenterY;
					d = objPosition.Distance(objPos, 3);
					if (d < Dist) {
						Dist = d;
						MapN = SysUtils.Trim(M.MapName);
					}

					if (string.CompareOrdinal(MapN, "") != 0) {
						Map1.ActiveMapData(MapN);
					}
				}
			}
			IDisposable disposablePos = objPos as IDisposable;
			if (disposablePos != null) {
				disposablePos.Dispose();
			}
		}
	}
	public int ActiveTool;
	public int ActiveSubTool;

	/// <summary>
	/// Does nothing when the tool is already active. Otherwise it switches the old tool's image off
	/// (for tool 2 also hiding the four editing buttons) and then switches the new tool on.
	/// Entering tool 2 resets the subtool to 0 and starts a fresh shape.
	/// </summary>
	public void CHeckActiveTool(int NewActive) {

		if (NewActive != ActiveTool) {
			switch(ActiveTool) {
				case 0:
					LoadImage(pb_move, "Miniled_move.jpg");
					break;
				case 1:
					LoadImage(pb_psk, "Miniled_psk.jpg");
					break;
				case 2:
					LoadImage(pb_line, "Miniled_line.jpg");
					b_new.Visible = false;
					b_record.Visible = false;
					b_delete.Visible = false;
					b_Color.Visible = false;
					break;
			}

			ActiveTool = NewActive;

			switch(ActiveTool) {
				case 0:
					LoadImage(pb_move, "Miniled_move_on.jpg");
					break;
				case 1:
					LoadImage(pb_psk, "Miniled_psk_on.jpg");
					break;
				case 2:
					LoadImage(pb_line, "Miniled_line_on.jpg");
					b_new.Visible = true;
					b_record.Visible = true;
					b_delete.Visible = true;
					b_Color.Visible = true;
					ActiveSubTool = 0;
					CreateNewShape();
					break;
			}
		}
	}

	/// <summary>
	/// Slides the toolbar off the bottom-right corner or back. ToolsMoving blocks re-entry, because
	/// DoEvents can deliver another click during the slide. The step grows by one every third
	/// frame: 1,1,1,2,2,2,3,3,3,4,4,4 adds up to 30 pixels on each axis, the size of one toolbar
	/// cell.
	/// </summary>
	private void b_tools_Click(object sender, EventArgs e) {


		if (!ToolsMoving) {

			ToolsMoving = true;

			int _move;
			int _step;
			short j;
			string S;

			// Hiding moves the controls down-right and shows "+"; showing moves them back and
			// shows "-".
			if (ToolsVisible) {
				_move = 1;
				S = "+";
				ToolsVisible = false;

			}
			else {
				_move = -1;
				S = "-";
				ToolsVisible = true;
			}

			_step = _move;
			for (j = 1; j <= 12; ++j) {
				MoveControl(pb_open, _move);
				MoveControl(pb_gps, _move);
				MoveControl(pb_point, _move);
				MoveControl(pb_line, _move);
				MoveControl(pb_fix, _move);
				MoveControl(pb_Layers, _move);
				MoveControl(pb_zoom_in, _move);
				MoveControl(pb_zoom_out, _move);
				MoveControl(pb_zoom_1, _move);
				MoveControl(pb_Setup, _move);
				MoveControl(pb_psk, _move);
				MoveControl(pb_move, _move);
				MoveControl(pb_Power, _move);
				MoveControl(b_tools, _move);
				MoveControl(b_Color, _move);
				MoveControl(b_record, _move);
				MoveControl(b_new, _move);
				MoveControl(b_delete, _move);

				Application.DoEvents();
				if (j % 3 == 0) {
					_move = _move + _step;
				}
			}
			b_tools.Text = S;
			ToolsMoving = false;
		}
	}

	/// <summary>
	/// With CloseIsVisible set, the power button only hides the form.
	/// </summary>
	private void pb_Power_Click(object sender, EventArgs e) {

		if (CloseIsVisible) {
			Visible = false;
		}
		else {
			Close();
		}
	}

	/// <summary>
	/// Opens the layer dialog with a reference to this map and one checkbox item per layer
	/// (1-based), checked when the layer is enabled.
	/// </summary>
	private void pb_Layers_Click(object sender, EventArgs e) {
		try {
			GpsViewNET.Layers L = Map1.Layers;
			Form_Layers F = new Form_Layers();
			F.Show();
			F.Map1 = Map1;
			F.LV.Items.Clear();
			F.LV.CheckBoxes = true;
			GpsViewNET.Layer Lay;
			ListViewItem LI;
			for (int i = 1; i <= L.Count; ++i) {
				Lay = L.GetByIndex(i);
				LI = ListViewItemHelper.Create(new System.Windows.Forms.ListViewItem(), Lay.Name);
				F.LV.Items.Add(LI);
				LI.Checked = Lay.Enabled;
			}
		}
		finally {
		}

	}

	/// <summary>
	/// Delete mode: a tapped map shape is handled in map1_OnObjectDown.
	/// </summary>
	private void b_delete_Click(object sender, EventArgs e) {
		ActiveSubTool = 2;
	}

	private void b_new_Click(object sender, EventArgs e) {
		ActiveSubTool = 0;
		CreateNewShape();
	}

	/// <summary>
	/// GPS recording mode: nodes are added in objParser_OnGpsFix.
	/// </summary>
	private void b_record_Click(object sender, EventArgs e) {
		ActiveSubTool = 1;
	}

	/// <summary>
	/// Flips the current shape's border between white and black; the button shows the opposite
	/// colour. White also sets the border colour of shapes made later by CreateNewShape.
	/// </summary>
	private void Button4_Click(object sender, EventArgs e) {
		if (ObjMapShape != null) {
			White = !White;
			short Col;
			if (White) {
				b_Color.BackColor = Color.Black;
				Col = 255;
			}
			else {
				b_Color.BackColor = Color.White;
				Col = 0;
			}
			ObjMapShape.Border.Red = Col;
			ObjMapShape.Border.Green = Col;
			ObjMapShape.Border.Blue = Col;
			Map1.Update();
		}
	}

	/// <summary>
	/// DETshp is the shapefile searched by JPRL and ShowTheForest; the i* fields are 1-based column
	/// indexes into its attributes.
	/// </summary>
	public ShapeFile DETshp;
	public ShapeFile EDITshp;
	public string Oddeleni;
	public string Dilec;
	public string Porost;
	public string Skupina;
	public int iLHC;
	public int iOddeleni;
	public int iDilec;
	public int iPorost;
	public int iSkupina;
	public bool CloseIsVisible;
	public bool OddListExists;

	/// <summary>
	/// Shifts a control diagonally by adi pixels on both axes.
	/// </summary>
	private static void MoveControl(System.Windows.Forms.Control aC, int adi) {
		aC.Top = aC.Top + adi;
		aC.Left = aC.Left + adi;
	}

	public bool Fix;
	public bool Rotate;
	public bool ToolsMoving;
	public bool ToolsVisible;
	public RMap[] Maps;
	public RODD[] Odds;
	public int iLastOdd;

	/// <summary>
	/// Returns the index of the Odds entry whose ODD matches exactly (ordinal, case-sensitive), or
	/// -1 when none matches or Odds is empty. The last hit is cached in iLastOdd, so looking up the
	/// same ODD again skips the scan; a different value clears the cache and scans again.
	/// </summary>
	public int FindOddIndex(string aOdd) {

		int i;
		int Result = -1;

		if (Odds != null && Odds.Length != 0) {
			if (iLastOdd > -1 && string.CompareOrdinal(Odds[iLastOdd].ODD, aOdd) == 0) {
			}
			else {
				iLastOdd = -1;
				for (i = 0; i <= Odds.Length - 1; ++i) {
					if (string.CompareOrdinal(Odds[i].ODD, aOdd) == 0) {
						iLastOdd = i;
						break;
					}
				}
			}
			Result = iLastOdd;
		}
		return Result;
	}

	public void CreateDataset () {

		DataTable dataTable;
		DataColumn[] Key = new DataColumn[1];

		// Create table 1
		dataTable = DataSet.Tables.Add("Table1");
		// Layer is the key used by FindLayerPath ("Map", "Det", "Edit"); File holds the path.
		dataTable.Columns.Add("Layer", typeof(string));
		dataTable.Columns.Add("File", typeof(string));
		Key[0] = dataTable.Columns["Layer"];
		dataTable.PrimaryKey = Key;
		// Create table 2
		dataTable = DataSet1.Tables.Add("Table1");
		// ODD is the key ShowTheForest looks up with Oddeleni; the four int columns give the
		// search box for that value.
		dataTable.Columns.Add("ODD", typeof(string));
		dataTable.Columns.Add("minx", typeof(int));
		dataTable.Columns.Add("miny", typeof(int));
		dataTable.Columns.Add("maxx", typeof(int));
		dataTable.Columns.Add("maxy", typeof(int));
		Key[0] = dataTable.Columns["ODD"];
		dataTable.PrimaryKey = Key;
	}

	/// <summary>
	/// A missing file is skipped silently. The key is set again after ReadXml so Rows.Find keeps
	/// working.
	/// </summary>
	public void LoadDataSet (string aFileName) {

		DataColumn[] Key = new DataColumn[1];

		if (File.Exists(aFileName)) {
			DataSet.ReadXml(aFileName);
			// Set primary key
			Key[0] = DataSet.Tables["Table1"].Columns["Layer"];
			DataSet.Tables["Table1"].PrimaryKey = Key;
		}
	}
	/// <summary>
	/// Set by ShowTheForest: 0 success, 1 no DET file, 2 no odd list, 3 value not in the list, 4 no
	/// matching shape.
	/// </summary>
	public int Error;
	public int m_Cnt;
	public NmeaParser objParser;
	public bool GpsOn;
	/// <summary>
	/// Current zoom level shared by the zoom buttons, map taps and ShowTheForest.
	/// </summary>
	public double aScale;
	public bool aJTSK;

	/// <summary>
	/// Returns "" when the layer has no row; LoadProject treats "" as not configured.
	/// </summary>
	public string FindLayerPath(string aLayer) {

		DataRow objDataRow;
		string Result = "";

		objDataRow = DataSet.Tables["Table1"].Rows.Find(aLayer);
		if (objDataRow != null) {
			Result = objDataRow["File"].ToString();
		}
		return Result;
	}

	public string GetExecutablePath() {

		return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
	}

	/// <summary>
	/// An empty root means the executable's directory. Path.Combine returns the second path
	/// unchanged when it is already rooted, so absolute layer paths pass through; root \data with
	/// det.shp gives \data\det.shp.
	/// </summary>
	public string GetAbsolutePath(string aRootPath, string aRelativePath) {
		if (string.CompareOrdinal(aRootPath, "") == 0) {
			aRootPath = GetExecutablePath();
		}
		return Path.Combine(aRootPath, aRelativePath);
	}

	/// <summary>
	/// The project path is resolved against the executable's directory, and each layer path against
	/// the project's own directory. Clearing DataSet1 and OddListExists first keeps a previous
	/// project's odd list from surviving when the new one has no DET. Loading order is DET, map
	/// sheets, then EDIT.
	/// </summary>
	public void LoadProject(string aFileName) {

		string S;
		string MapPath;
		string DETPath;
		string AbsPath;
		string DETPathOdd = "";
		string EDITPath;

		// Repaints before the long load so the form is not left half drawn.
		this.Refresh();
		Application.DoEvents();

		DataSet1.Clear();
		OddListExists = false;

		S = GetAbsolutePath("", aFileName);
		AbsPath = Path.GetDirectoryName(S);

		DataSet.Clear();
		DataSet.ReadXml(S);

		MapPath = FindLayerPath("Map");
		DETPath = FindLayerPath("Det");
		EDITPath = FindLayerPath("Edit");

		if (string.CompareOrdinal(MapPath, "") != 0) {
			MapPath = GetAbsolutePath(AbsPath, MapPath);
		}
		if (string.CompareOrdinal(DETPath, "") != 0) {
			DETPath = GetAbsolutePath(AbsPath, DETPath);
			// The odd list is looked for next to the DET file with the same name and the .odx
			// extension.
			DETPathOdd = Path.ChangeExtension(DETPath, ".odx");
		}
		if (string.CompareOrdinal(EDITPath, "") != 0) {
			EDITPath = GetAbsolutePath(AbsPath, EDITPath);
		}
		l_progress.Visible = true;
		ProgressBar.Visible = true;

		LoadDET(DETPath, DETPathOdd);
		LoadMap(MapPath);
		LoadEdit(EDITPath);

		l_progress.Visible = false;
		ProgressBar.Visible = false;

	}

	public void LoadDET(string aFileName, string aOddName) {

		int i;
		DataRecord Attr;
		double B1X = 0;
		double B1Y = 0;
		double B2X = 0;
		double B2Y = 0;
		double dumyX = 0;
		double dumyY = 0;
		double dumyX1 = 0;
		double dumyY1 = 0;
		string DatumName;
		Position objPos;
		GpsViewNET.MapShapeFile MSF;
		GpsViewNET.Brush B;

		// An empty name skips DET entirely. A missing odd list only shows a message and leaves
		// OddListExists false, so the DET still loads but ShowTheForest later reports error 2.
		if (string.CompareOrdinal(aFileName, "") != 0) {
			if (!File.Exists(aFileName)) {
				MessageBox.Show("Soubor " + aFileName + " neexistuje!");
			}
			else {
				l_progress.Text = "Čtení Oddělení";
				if (string.CompareOrdinal(aOddName, "") == 0) {
					MessageBox.Show("Chybí seznam oddělení!");
				}
				else if (!File.Exists(aOddName)) {
					MessageBox.Show("Soubor " + aOddName + " neexistuje!");
				}
				else {
					DataSet1.Clear();
					DataSet1.ReadXml(aOddName);
					OddListExists = true;
				}


				l_progress.Text = "Čtení DET";
				Application.DoEvents();

				DETshp = new ShapeFile();
				DETshp.Open(aFileName, GpsShapeNET.FileMode.fmOpenRead);

				l_progress.Text = "Čtení DET - atributy";
				Attr = DETshp.GetAttribute(1);
				// Reset to 0 so a column this file lacks is not taken from an earlier file.
				iOddeleni = 0;
				iDilec = 0;
				iPorost = 0;
				iSkupina = 0;
				Application.DoEvents();
				for (i = 1; i <= Attr.Count; ++i) {
					DatumName = Attr.GetColumnNameByIndex(i);
					if (DatumName != null) {
						DatumName = DatumName.ToUpper();
					}
					else {
						DatumName = "";
					}
					switch(DatumName) {
						case "LHC":
							iLHC = i;
							break;
						case "ODDELENI":
							iOddeleni = i;
							break;
						case "DILEC":
							iDilec = i;
							break;
						case "POROST":
							iPorost = i;
							break;
						case "SKUPINA":
							iSkupina = i;
							break;
					}
				}
				DETshp.Close();
				DETshp.Open(aFileName, GpsShapeNET.FileMode.fmOpenRead);

				if (DETshp.DatumGridTemplate == null) {
					DETshp.GetBoundingBox(ref B1X, ref B2X, ref B1Y, ref B2Y, ref dumyX, ref dumyY, ref dumyX1, ref dumyY1);

					DatumName = "";
					objPos = new Position();
					if (B2Y <= 90.0 && B1Y >= -90.0 && B2X <= 180.0 && B1X >= -180.0) {
						objPos.Datum = Datum.WGS_84;
						DatumName = "WGS_84";
					}
					else {
						objPos.Datum = Datum.S_JTSK;
						DatumName = "JTSK";
						objPos.Grid = Grid.MGI_KM;
					}
					DETshp.DatumGridTemplate = objPos;
				}


				MSF = Map1.NewMapShapeFile(DETshp);
				MSF.Resolution = 2;
				B = new GpsViewNET.Brush();
				B.Green = 255;
				B.Transparent = false;
				MSF.Background = B;
				Map1.Update();
			}
		}
	}

	/// <summary>
	/// Loads the EDIT shapefile as EDITshp and adds it to the map with the same datum guess and
	/// styling as the DET layer.
	/// </summary>
	public void LoadEdit(string aFileName) {

		ShapeFile objShapeFile;
		GpsViewNET.Brush B;
		string DatumName;
		Position objPos;
		double B1X = 0;
		double B1Y = 0;
		double B2X = 0;
		double B2Y = 0;
		double dumyX = 0;
		double dumyY = 0;
		double dumyX1 = 0;
		double dumyY1 = 0;
		GpsViewNET.MapShapeFile MSF;

		if (string.CompareOrdinal(aFileName, "") != 0) {
			if (!File.Exists(aFileName)) {
				MessageBox.Show("Soubor " + aFileName + " neexistuje!");
			}
			else {
				l_progress.Text = "Čtení EDIT";
				Application.DoEvents();

				objShapeFile = new ShapeFile();
				EDITshp = objShapeFile;
				objShapeFile.Open(aFileName, GpsShapeNET.FileMode.fmOpenRead);
				if (objShapeFile.DatumGridTemplate == null) {
					objShapeFile.GetBoundingBox(ref B1X, ref B2X, ref B1Y, ref B2Y, ref dumyX, ref dumyY, ref dumyX1, ref dumyY1);

					DatumName = "";
					objPos = new Position();
					if (B2Y <= 90.0 && B1Y >= -90.0 && B2X <= 180.0 && B1X >= -180.0) {
						objPos.Datum = Datum.WGS_84;
						DatumName = "WGS_84";
					}
					else {
						objPos.Datum = Datum.S_JTSK;
						DatumName = "JTSK";
						objPos.Grid = Grid.MGI_KM;
					}
					objShapeFile.DatumGridTemplate = objPos;
				}


				MSF = Map1.NewMapShapeFile(objShapeFile);
				MSF.Resolution = 2;
				B = new GpsViewNET.Brush();
				B.Green = 255;
				B.Transparent = false;
				MSF.Background = B;
				Map1.Update();
			}
		}
	}

	/// <summary>
	/// The map-sheet list: rows of Table1 with the sheet name (Map) and its extent in WGS 84
	/// degrees (minx, miny, maxx, maxy). The first sheet becomes active.
	/// </summary>
	public void LoadMap(string aFileName) {

		DataSet MapSet;
		DataRow objDataRow;
		int i;

		if (string.CompareOrdinal(aFileName, "") != 0) {
			if (!File.Exists(aFileName)) {
				MessageBox.Show("Soubor " + aFileName + " neexistuje!");
			}
			else {
				l_progress.Text = "Čtení map";
				Application.DoEvents();

				MapSet = new DataSet();
				MapSet.ReadXml(aFileName);
				Maps = new RMap[MapSet.Tables["Table1"].Rows.Count];
				for (i = 0; i <= Maps.Length - 1; ++i) {
					objDataRow = MapSet.Tables["Table1"].Rows[i];
					Maps[i].MapName = objDataRow["Map"].ToString();
					// Invariant culture makes a value such as "49.5" parse with a dot even though
					// the datasets use the cs-CZ locale.
					Maps[i].MinX = Convert.ToDouble(objDataRow["minx"], CultureInfo.InvariantCulture);
					Maps[i].MinY = Convert.ToDouble(objDataRow["miny"], CultureInfo.InvariantCulture);
					Maps[i].MaxX = Convert.ToDouble(objDataRow["maxx"], CultureInfo.InvariantCulture);
					Maps[i].MaxY = Convert.ToDouble(objDataRow["maxy"], CultureInfo.InvariantCulture);
				}
				if (Maps.Length > 0) {
					Map1.ActiveMapData(SysUtils.Trim(Maps[0].MapName));
				}
				Map1.Update();
			}
		}
	}

	/// <summary>
	/// ObjShape is the shape being edited; ObjMapShape is its drawing on the map, styled by
	/// Button4_Click.
	/// </summary>
	public GpsShapeNET.Shape ObjShape;
	public MapShape ObjMapShape;
	public bool White;

	/// <summary>
	/// Starts a fresh WGS 84 shape on the EDIT layer with a 2-wide border that is all 0 or all 255
	/// according to White, and a transparent fill. Later taps or GPS fixes add nodes to it.
	/// </summary>
	public void CreateNewShape() {

		Map1.ActiveLayer("EDIT");
		ObjShape = null;
		ObjShape = new GpsShapeNET.Shape();
		Position objPos = new Position();
		objPos.Datum = Datum.WGS_84;
		ObjShape.DatumGridTemplate = objPos;
		ObjMapShape = Map1.NewMapShape(ObjShape);
		ObjMapShape.Border.Width = 2;
		short Col;
		if (White) {
			Col = 255;
		}
		else {
			Col = 0;
		}
		ObjMapShape.Border.Red = Col;
		ObjMapShape.Border.Green = Col;
		ObjMapShape.Border.Blue = Col;
		ObjMapShape.Background.Transparent = true;
		ObjMapShape.NodeTemplate = null;
	}


	/// <summary>
	/// The move tool image is shown as on because ActiveTool starts at 0.
	/// </summary>
	private void Form2_Load(object sender, EventArgs e) {

		LoadImage(pb_Power, "Miniled_Power.jpg");
		LoadImage(pb_open, "Miniled_Open.jpg");
		LoadImage(pb_gps, "Miniled_gps.jpg");
		LoadImage(pb_point, "Miniled_point_off.jpg");
		LoadImage(pb_line, "Miniled_line_off.jpg");
		LoadImage(pb_fix, "Miniled_Fix.jpg");
		LoadImage(pb_Layers, "Miniled_Layers_off.jpg");
		LoadImage(pb_zoom_in, "Miniled_Zoom_in.jpg");
		LoadImage(pb_zoom_out, "Miniled_Zoom_out.jpg");
		LoadImage(pb_zoom_1, "Miniled_Zoom_1.jpg");
		LoadImage(pb_Setup, "Miniled_Setup_off.jpg");
		LoadImage(pb_psk, "Miniled_psk.jpg");
		LoadImage(pb_move, "Miniled_move_on.jpg");
		if (AutoOpenProject) {
			LoadProject(AutoOpenProjectFile);
		}
	}

	/// <summary>
	/// Zooms the map to all DET shapes matching the last JPRL result (Oddeleni, Dilec, Porost,
	/// Skupina), so a successful JPRL lookup must come first. The Oddeleni row of the odd list
	/// gives a search box (non-numeric values read as 0). Each selected shape's trimmed fields are
	/// compared and matching boxes are merged. Boxes (10,20)-(15,25) and (12,18)-(17,24) merge to
	/// (10,18)-(17,25).
	/// </summary>
	public void ShowTheForest() {
		Error = 0;
		DataField aDataField;
		GpsShapeNET.Shape aShape;
		DataRecord aDataRecord;
		DataRow objDataRow;
		double B1X;
		double B1Y;
		double B2X;
		double B2Y;
		double C1X = 0;
		double C1Y = 0;
		double C2X = 0;
		double C2Y = 0;
		double dumyX = 0;
		double dumyY = 0;
		double dumyX1 = 0;
		double dumyY1 = 0;
		string S1;
		Position objPos;

		if (DETshp == null) {
			Error = 1;
		}
		else if (!OddListExists) {
			Error = 2;
		}
		else {
			objDataRow = DataSet1.Tables["Table1"].Rows.Find(Oddeleni);
			if (objDataRow != null) {
				B1X = SysUtils.StrToIntDef(objDataRow["minx"].ToString(), 0);
				B1Y = SysUtils.StrToIntDef(objDataRow["miny"].ToString(), 0);
				B2X = SysUtils.StrToIntDef(objDataRow["maxx"].ToString(), 0);
				B2Y = SysUtils.StrToIntDef(objDataRow["maxy"].ToString(), 0);
				C1X = 0;
				C1Y = 0;
				C2X = 0;
				C2Y = 0;


				DETshp.SelectByBoundingBoxAndResolution(B1X, B2X, B1Y, B2Y, 2);
				aShape = DETshp.Read();
				if (aShape != null) {
					do {
						aDataRecord = DETshp.GetAttribute(aShape.ShapeID);
						aDataField = aDataRecord.GetFieldByIndex(iOddeleni);
						S1 = SysUtils.Trim(SysUtils.FormatFloat("0", aDataField.NumberField));
						if (string.CompareOrdinal(Oddeleni, S1) == 0) {
							aDataField = aDataRecord.GetFieldByIndex(iDilec);
							S1 = SysUtils.Trim(aDataField.StringField);

							if (string.CompareOrdinal(Dilec, S1) == 0) {
								aDataField = aDataRecord.GetFieldByIndex(iPorost);
								S1 = SysUtils.Trim(aDataField.StringField);

								if (string.CompareOrdinal(Porost, S1) == 0) {
									aDataField = aDataRecord.GetFieldByIndex(iSkupina);
									S1 = SysUtils.Trim(aDataField.StringField);

									if (string.CompareOrdinal(Skupina, S1) == 0) {

										aShape.GetBoundingBox(ref B1X, ref B2X, ref B1Y, ref B2Y, ref dumyX, ref dumyY, ref dumyX1, ref dumyY1);
										// The first match seeds the box while both minimums are
										// still 0; later matches only widen it.
										if (C1X == 0 && C1Y == 0) {
											C1X = B1X;
											C1Y = B1Y;
											C2X = B2X;
											C2Y = B2Y;
										}
										else {
											if (B1X < C1X) {
												C1X = B1X;
											}
											if (B1Y < C1Y) {
												C1Y = B1Y;
											}
											if (B2X > C2X) {
												C2X = B2X;
											}
											if (B2Y > C2Y) {
												C2Y = B2Y;
											}
										}
									}
								}
							}
						}
						aShape = DETshp.Read();
					} while (aShape != null);
				}
				// The zoom uses the DET file's datum template, then picks the map sheet for the
				// new centre and copies the zoom into aScale so the zoom buttons continue from it.
				if (C1X != 0 && C1Y != 0) {
					objPos = DETshp.DatumGridTemplate;
					Map1.ZoomByBoundingBox(C1X, C2X, C1Y, C2Y, objPos);


					CheckMap(Map1.Position);
					Map1.Update();
					aScale = Map1.Zoom;

				}
				else {
					Error = 4;
				}

			}
			else {
				Error = 3;
			}
		}
	}

}

}
