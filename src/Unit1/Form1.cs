/*
 * Shows live GPS readings from an NmeaParser on a small form. The constructor builds the controls
 * and creates a License with its key. It then creates the parser with this form as Parent and
 * subscribes to five parser events. Start and Stop switch the parser's PortEnabled and swap which
 * of the two buttons is enabled. Each event handler fills one group of controls: the sentence
 * count, the port status, the position with its UTM values, speed and heading, and the satellite
 * list. Closing the form switches the port off and disposes the parser.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Borland.Delphi;
using System.Windows.Forms;
using GpsToolsNET;
namespace Unit1
{
  [TUnitName("Unit1")]
  public class Form1 : Form
  {
    /// <summary>
    /// Dispose overload.
    /// </summary>
    protected override void Dispose(bool Disposing)
    {
      // Components is never assigned in this class, so the base call does all of the control
      // cleanup.
      if (Disposing && Components != null)
        Components.Dispose();
      base.Dispose(Disposing);
    }

    private Container Components = null;
    private Label Label1;
    private Button bstart;
    private Label lcomstatus;
    private TextBox txtlatitude;
    private TextBox txtlongitude;
    private TextBox txtEasting;
    private TextBox txtNorthing;
    private TextBox txtzone;
    private TextBox txtaltsea;
    private TextBox txtspeed;
    private TextBox txtheading;
    private TextBox txtMagneticVariation;
    private ListBox lstSats;
    private Label lcnt;
    private Button bstop;
    private void InitializeComponent()
    {
      this.Label1 = new Label();
      this.bstart = new Button();
      this.lcomstatus = new Label();
      this.txtlatitude = new TextBox();
      this.txtlongitude = new TextBox();
      this.txtEasting = new TextBox();
      this.txtNorthing = new TextBox();
      this.txtzone = new TextBox();
      this.txtaltsea = new TextBox();
      this.txtspeed = new TextBox();
      this.txtheading = new TextBox();
      this.txtMagneticVariation = new TextBox();
      this.lstSats = new ListBox();
      this.lcnt = new Label();
      this.bstop = new Button();
      // 
      // Label1
      // 
      this.Label1.Location = new Point(16, 8);
      this.Label1.Text = "...";
      // 
      // bstart
      // 
      this.bstart.Location = new Point(16, 32);
      this.bstart.Text = "Start";
      this.bstart.Click += new EventHandler(this.bstart_Click);
      // 
      // lcomstatus
      // 
      this.lcomstatus.Location = new Point(16, 56);
      this.lcomstatus.Size = new Size(100, 40);
      this.lcomstatus.Text = "GPS Status";
      // 
      // txtlatitude
      // 
      this.txtlatitude.Location = new Point(8, 104);
      this.txtlatitude.Text = "Zem.Šířka";
      // 
      // txtlongitude
      // 
      this.txtlongitude.Location = new Point(8, 128);
      this.txtlongitude.Text = "Zem.Délka";
      // 
      // txtEasting
      // 
      this.txtEasting.Location = new Point(120, 152);
      this.txtEasting.Text = "";
      // 
      // txtNorthing
      // 
      this.txtNorthing.Location = new Point(120, 176);
      this.txtNorthing.Text = "";
      // 
      // txtzone
      // 
      this.txtzone.Location = new Point(8, 168);
      this.txtzone.Text = "Zóna";
      // 
      // txtaltsea
      // 
      this.txtaltsea.Location = new Point(120, 200);
      this.txtaltsea.Text = "Nadm.Výška";
      // 
      // txtspeed
      // 
      this.txtspeed.Location = new Point(8, 200);
      this.txtspeed.Text = "Rychlost";
      // 
      // txtheading
      // 
      this.txtheading.Location = new Point(8, 224);
      this.txtheading.Text = "Směr";
      // 
      // txtMagneticVariation
      // 
      this.txtMagneticVariation.Location = new Point(120, 224);
      this.txtMagneticVariation.Text = "MagneticVariation";
      // 
      // lstSats
      // 
      this.lstSats.Location = new Point(120, 8);
      this.lstSats.Size = new Size(104, 134);
      // 
      // lcnt
      // 
      this.lcnt.Location = new Point(8, 256);
      this.lcnt.Text = "lcnt";
      // 
      // bstop
      // 
      this.bstop.Location = new Point(144, 256);
      this.bstop.Text = "Stop";
      this.bstop.Click += new EventHandler(this.bstop_Click);
      ClientSize = new Size(232, 286);
      Controls.Add(this.bstop);
      Controls.Add(this.lcnt);
      Controls.Add(this.lstSats);
      Controls.Add(this.txtMagneticVariation);
      Controls.Add(this.txtheading);
      Controls.Add(this.txtspeed);
      Controls.Add(this.txtaltsea);
      Controls.Add(this.txtzone);
      Controls.Add(this.txtNorthing);
      Controls.Add(this.txtEasting);
      Controls.Add(this.txtlongitude);
      Controls.Add(this.txtlatitude);
      Controls.Add(this.lcomstatus);
      Controls.Add(this.bstart);
      Controls.Add(this.Label1);
      MinimizeBox = false;
      Text = "Test GPS";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
    }

    /// <summary>
    /// Forwards to FormHelper, so reads always return -1 by -1 and writes have no effect.
    /// </summary>
    public System.Drawing.Size AutoScaleBaseSize
    {
      get
      {
        return Garvezo.WindowsCE.FormHelper.get_AutoScaleBaseSize(this);
      }
      [param: System.Runtime.InteropServices.In]
      set
      {
        Garvezo.WindowsCE.FormHelper.set_AutoScaleBaseSize(this, value);
      }
    }

    private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The port is switched off first, and only then is the parser released.
      objParser.PortEnabled = false;
      objParser.Dispose();
    }

    private void bstart_Click(object sender, System.EventArgs e)
    {
      try
      {
        // If enabling the port throws, the button states stay as they were and the message is
        // shown, so Start can be pressed again.
        objParser.PortEnabled = true;
        this.bstop.Enabled = true;
        this.bstart.Enabled = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private void bstop_Click(object sender, System.EventArgs e)
    {
      try
      {
        objParser.PortEnabled = false;
        bstop.Enabled = false;
        bstart.Enabled = true;
        lcomstatus.Text = "Port not opened";
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    public GpsToolsNET.NmeaParser objParser;
    public int m_Cnt = 0;

    public Form1()
      : base()
    {
      this.InitializeComponent();
      // Label1 shows "OK !" before the License is created, and it is overwritten only if that
      // construction throws.
      GpsToolsNET.License License = default(GpsToolsNET.License);
      try
      {
        this.Label1.Text = "OK !";
        License = new GpsToolsNET.License();
      }
      catch (Exception)
      {
        this.Label1.Text = "Component is not installed !";
      }
      License.LicenseKey = "YOUR-GPSTOOLS-LICENSE-KEY";
      this.objParser = new GpsToolsNET.NmeaParser();
      // The parser is created here, but its port stays off until Start is clicked.
      this.objParser.Parent = this;
      this.bstop.Enabled = false;
      this.bstart.Enabled = true;
      this.objParser.Generic += new GpsToolsNET.Generic(objParser_Generic);
      this.objParser.OnComStatus += new GpsToolsNET.OnComStatus(objParser_OnComStatus);
      this.objParser.OnGpsFix += new GpsToolsNET.OnGpsFix(objParser_OnGpsFix);
      this.objParser.OnMovement += new GpsToolsNET.OnMovement(objParser_OnMovement);
      this.objParser.OnSatellites += new GpsToolsNET.OnSatellites(objParser_OnSatellites);
    }

    public void objParser_Generic(GpsToolsNET.NmeaSentence sentence)
    {
      // Counts every sentence the parser reports since the form opened; Stop does not reset the
      // count.
      this.m_Cnt++;
      this.lcnt.Text = this.m_Cnt.ToString();
    }

    public void objParser_OnComStatus(GpsToolsNET.ComStatus objComStatus)
    {
      int Baud = 0;
      int ComPort = 0;
      if (objComStatus.ValidNmea)
      {
        Baud = objComStatus.BaudRate;
        ComPort = objComStatus.ComPort;
        // A ComPort of -1 is shown as a GpsGate direct connection instead of a port number.
        // Otherwise, port 4 at 4800 baud shows "GPS OK! COM4, 4800".
        if (ComPort == -1)
        {
          this.lcomstatus.Text = "GpsGate Direct!";
        }
        else
        {
          this.lcomstatus.Text = "GPS OK! COM" + ComPort.ToString() + ", " + Baud.ToString();
        }
      }
      else
      {
        this.lcomstatus.Text = "Trying to connect...";
      }
    }

    public void objParser_OnGpsFix(GpsToolsNET.GpsFix objFix)
    {
      double d = 0;
      GpsToolsNET.Position Pos = objFix.Position;
      // Converts radians to degrees: 0.8727 × 180 / π gives about 50.0.
      d = Pos.LatitudeRads * 180 / Math.PI;
      this.txtlatitude.Text = d.ToString();
      d = Pos.LongitudeRads * 180 / Math.PI;
      this.txtlongitude.Text = d.ToString();
      // Grid is set to UTM before Easting, Northing and Zone are read below.
      Pos.Grid = GpsToolsNET.Grid.grdUTM;
      this.txtEasting.Text = Pos.Easting.ToString();
      this.txtNorthing.Text = Pos.Northing.ToString();
      this.txtzone.Text = Pos.Zone;
      // Altitude is updated only when FixType is 3; for any other fix type the box keeps its last
      // value.
      if (objFix.FixType == 3)
      {
        this.txtaltsea.Text = Pos.Altitude(0).ToString();
      }
    }

    public void objParser_OnMovement(GpsToolsNET.Movement objMove)
    {
      this.txtspeed.Text = objMove.Speed(2).ToString();
      this.txtheading.Text = objMove.Heading.ToString();
      this.txtMagneticVariation.Text = objMove.MagneticVariation.ToString();
    }

    public void objParser_OnSatellites(GpsToolsNET.Satellites objSats)
    {
      GpsToolsNET.Satellite objSat;
      int n;
      lstSats.Items.Clear();
      // Satellites are indexed from 1 to Count inclusive. The list is cleared first, so each event
      // shows only the current set.
      for (n = 1; n <= objSats.Count; n++)
      {
        objSat = objSats.Item((short)n);
        lstSats.Items.Add("PRN: " + objSat.ID.ToString() + " SNR: " + objSat.SNR.ToString());
      }
    }
  }
}
