/*
 * Drives the GPS test form (Unit1.Form1) and the map form (Unit2.Form2) by calling their parser
 * handlers directly with built fixes, statuses, movements and satellite lists. It then reads the
 * resulting control texts, colours and flags through Ui's reflection helpers. Fix and Used build
 * the inputs, so no port is ever opened. Ui.Answer answers any message box and collects its text,
 * so a test can also check how many boxes appeared.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GpsToolsNET;
using Xunit;

public class GpsTests
{
  /// <summary>
  /// Stamps the fix with the current UTC time and passes aFixType through unchanged; the tests use
  /// 3 and 2 to tell a 3D fix from a 2D one.
  /// </summary>
  static GpsFix Fix(Position aPosition, int aFixType)
  {
    return new GpsFix(DateTime.UtcNow, aPosition, aFixType);
  }

  /// <summary>
  /// Numbers the satellites from 1 in argument order with a fixed SNR of 40, so only the used flags
  /// differ: Used(true, false) gives PRN 1 used and PRN 2 unused.
  /// </summary>
  static Satellites Used(params bool[] aUsed)
  {
    return new Satellites(aUsed.Select((U, i) => new Satellite(i + 1, 40, U)).ToArray());
  }

  [Fact]
  public void TestGpsStartIsRefusedWithoutLicence()
  {
    Unit1.Form1 F = new Unit1.Form1();
    F.Show();
    // Assert.Single requires exactly one message box during the click, and its text must name the
    // licence key.
    Assert.Contains("licence key is not valid", Assert.Single(Ui.Answer(DialogResult.OK, () => Ui.Click(F, "bstart_Click"))));
    // After the refusal, start stays enabled and stop stays disabled, as if nothing had been
    // started.
    Assert.True(Ui.Get<Button>(F, "bstart").Enabled);
    Assert.False(Ui.Get<Button>(F, "bstop").Enabled);
    // Stop still runs with no open port and sets the status label.
    Ui.Click(F, "bstop_Click");
    Assert.Equal("Port not opened", Ui.Text(F, "lcomstatus"));
    F.Close();
    Assert.True(F.IsDisposed);
  }

  [Fact]
  public void TestGpsShowsWhatTheReceiverSends()
  {
    using (Unit1.Form1 F = new Unit1.Form1())
    {
      F.objParser_Generic(new NmeaSentence("$GPGSA"));
      F.objParser_Generic(new NmeaSentence("$GPGGA"));
      // The form is expected to read 2 after two sentences of different kinds.
      Assert.Equal("2", Ui.Text(F, "lcnt"));
      F.objParser_OnComStatus(new ComStatus(false, 0, 0));
      Assert.Equal("Trying to connect...", Ui.Text(F, "lcomstatus"));
      // The third ComStatus value names the port: 4 gives COM4 with the 4800 rate, while -1
      // switches to the GpsGate Direct text.
      F.objParser_OnComStatus(new ComStatus(true, 4800, 4));
      Assert.Equal("GPS OK! COM4, 4800", Ui.Text(F, "lcomstatus"));
      F.objParser_OnComStatus(new ComStatus(true, 4800, -1));
      Assert.Equal("GpsGate Direct!", Ui.Text(F, "lcomstatus"));
      F.objParser_OnMovement(new Movement(10, 90, -3));
      // Speed is shown as 3.6 times the movement value (10 gives 36), while heading and variation
      // are shown as given.
      Assert.Equal(new[] { "36", "90", "-3" }, new[] { "txtspeed", "txtheading", "txtMagneticVariation" }.Select(C => Ui.Text(F, C)));
      F.objParser_OnSatellites(new Satellites(new Satellite(5, 40, true), new Satellite(7, 31, false)));
      // Each entry shows PRN and SNR only, so the used flag does not change the text.
      Assert.Equal(new object[] { "PRN: 5 SNR: 40", "PRN: 7 SNR: 31" }, Ui.Get<ListBox>(F, "lstSats").Items.Cast<object>());
    }
  }

  /// <summary>
  /// Prague in degrees and UTM; the altitude only from a 3D fix.
  /// </summary>
  [Fact]
  public void TestGpsFixShowsDegreesUtmAndThreeDimensionalAltitude()
  {
    using (Unit1.Form1 F = new Unit1.Form1())
    {
      // For 50.08 N, 14.42 E the UTM zone is 33 (12–18° east) and the band is U (48–56° north).
      // Latitude and longitude are checked to nine decimal places, easting and northing to the
      // whole metre.
      F.objParser_OnGpsFix(Fix(new Position(50.08, 14.42, 250), 3));
      Assert.Equal(50.08, double.Parse(Ui.Text(F, "txtlatitude")), 9);
      Assert.Equal(14.42, double.Parse(Ui.Text(F, "txtlongitude")), 9);
      Assert.Equal(458502, double.Parse(Ui.Text(F, "txtEasting")), 0);
      Assert.Equal(5547687, double.Parse(Ui.Text(F, "txtNorthing")), 0);
      Assert.Equal("33U", Ui.Text(F, "txtzone"));
      Assert.Equal("250", Ui.Text(F, "txtaltsea"));
      F.objParser_OnGpsFix(Fix(new Position(50.08, 14.42, 300), 2));
      Assert.Equal("250", Ui.Text(F, "txtaltsea"));
    }
  }

  [Fact]
  public void MapGpsButtonIsRefusedWithoutLicence()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // A refused start leaves GpsOn false and the button not red.
      Assert.Contains("licence key is not valid", Assert.Single(Ui.Answer(DialogResult.OK, () => Ui.Click(F, "b_Gps_Click"))));
      Assert.False(F.GpsOn);
      Assert.NotEqual(Color.Red, Ui.Get<Button>(F, "b_Gps").BackColor);
    }
  }

  [Fact]
  public void MapStatusTurnsTheIndicatorYellowForAPort()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      F.objParser_OnComStatus(new ComStatus(false, 0, 0));
      Assert.Equal("Trying to connect...", Ui.Text(F, "l_Coords"));
      F.objParser_OnComStatus(new ComStatus(true, 4800, -1));
      Assert.Equal("GpsGate Direct!", Ui.Text(F, "l_Coords"));
      // A port of -1 leaves the indicator not yellow. Only a real port number (3 here) turns it
      // yellow and clears GPSFixed, which is set first so that the reset can be seen.
      Assert.NotEqual(Color.Yellow, Ui.Get<Button>(F, "b_Gps").BackColor);
      F.GPSFixed = true;
      F.objParser_OnComStatus(new ComStatus(true, 9600, 3));
      Assert.Equal("GPS OK! COM3, 9600", Ui.Text(F, "l_Coords"));
      Assert.Equal(Color.Yellow, Ui.Get<Button>(F, "b_Gps").BackColor);
      Assert.False(F.GPSFixed);
    }
  }

  [Fact]
  public void MapFixMovesTheMarkerAndTheFollowingMap()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // With Fix on, the map is expected to follow each new fix.
      F.Fix = true;
      F.objParser_OnGpsFix(Fix(new Position(50.08, 14.42, 250), 3));
      // Degrees are shown with decimal minutes: 14.42 is 14° plus 0.42 × 60 = 25.200', and 50.08
      // is 50° plus 4.800'.
      Assert.Equal("E 014°25.200', N 50°04.800'", Ui.Text(F, "l_Coords"));
      Assert.Equal("250", Ui.Text(F, "l_Alt"));
      // The position marker is expected as object ID 1, a Rectangle.
      GpsViewNET.Rectangle R = Assert.IsType<GpsViewNET.Rectangle>(F.Map1.GetByID(1));
      F.objParser_OnGpsFix(Fix(new Position(50.09, 14.43, 300), 2));
      Assert.Equal("250", Ui.Text(F, "l_Alt"));
      // The 2D fix moves that same marker instead of adding one, and the map centre follows it,
      // while altitude keeps 250.
      Assert.Same(R, Assert.Single(F.Map1.Layers.GetByName("_main").Objects));
      Assert.Equal(50.09, R.Position.Latitude, 9);
      Assert.Equal(50.09, F.Map1.Position.Latitude, 9);
      Assert.True(F.GPSFixed);
    }
  }

  [Fact]
  public void RecordingAddsANodeOnlyTwoMetresFromTheLast()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      Ui.Click(F, "pb_line_Click");
      Ui.Click(F, "b_record_Click");
      // Metre turns a northward offset in metres into degrees of latitude. Of fixes at 0, 1.9, 2.1
      // and 3.5, only 0 and 2.1 lie more than two metres past the last stored node (3.5 is 1.4
      // past 2.1), so two nodes remain.
      double Metre = 1 / 111195.08;
      foreach (double North in new[] { 0, 1.9, 2.1, 3.5 })
        F.objParser_OnGpsFix(Fix(new Position(50.08 + North * Metre, 14.42, 0), 3));
      Assert.Equal(2, F.ObjShape.NodeCount);
    }
  }

  [Fact]
  public void MovementShowsSpeedAndTurnsOnlyAFollowingRotatingMap()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      F.objParser_OnMovement(new Movement(10, 45, 0));
      Assert.Equal("36", Ui.Text(F, "l_Speed"));
      Assert.Equal("45", Ui.Text(F, "l_Heading"));
      // Rotate alone leaves rotation at 0; only with Fix also on does rotation take the heading
      // 45.
      F.Rotate = true;
      F.objParser_OnMovement(new Movement(10, 45, 0));
      Assert.Equal(0, F.Map1.Rotation);
      F.Fix = true;
      F.objParser_OnMovement(new Movement(10, 45, 0));
      Assert.Equal(45, F.Map1.Rotation);
    }
  }

  [Fact]
  public void FourSatellitesUsedForTheFixCountingTheLastTurnTheIndicatorGreen()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // Five satellites with four used, the last among them, give Lime; four with three used and
      // the last unused give Yellow.
      F.objParser_OnSatellites(Used(true, true, false, true, true));
      Assert.Equal(Color.Lime, Ui.Get<Button>(F, "b_Gps").BackColor);
      F.objParser_OnSatellites(Used(true, true, true, false));
      Assert.Equal(Color.Yellow, Ui.Get<Button>(F, "b_Gps").BackColor);
    }
  }
}
