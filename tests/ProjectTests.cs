/*
 * Loads projects written by Ui.Project and checks how the map form reads them. The opx file lists
 * the DET stand shapefile, the sheet list and the EDIT shapefile, each path relative to the
 * project's folder. StandTests then looks up the stand under a tap, reports each missing file,
 * zooms to a found stand and picks the map sheet for a position. DETshp, Maps, Odds and the stand
 * fields live on the form, so each test starts from a new form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GpsToolsNET;
using GpsViewNET;
using Xunit;

public class ProjectTests
{
  [Fact]
  public void OpenButtonLoadsTheProjectFilesRelativeToItsFolder()
  {
    string P = Ui.Project();
    using (Unit2.Form2 F = Ui.Map())
    {
      OpenFileDialog D = Ui.Get<OpenFileDialog>(F, "OpenFileDialog1");
      // Pick waits for the file dialog that Button1_Click opens, types the project path and
      // presses open.
      Ui.Pick(D, P, () => Ui.Click(F, "Button1_Click"));
      Assert.Equal("Projekt|*.opx", D.Filter);
      // The DET file in S-JTSK metres is read as S_JTSK with the MGI_KM grid, while EDIT in
      // degrees gets no grid.
      Assert.Equal(Datum.S_JTSK, F.DETshp.DatumGridTemplate.Datum);
      Assert.Equal(Grid.MGI_KM, F.DETshp.DatumGridTemplate.Grid);
      Assert.Equal(Grid.grdNone, F.EDITshp.DatumGridTemplate.Grid);
      Assert.True(F.OddListExists);
      // Both sheets load in file order and the first, Praha, is shown; _main is expected to hold
      // two shapefile objects.
      Assert.Equal(new[] { "Praha", "Čechy" }, F.Maps.Select(M => M.MapName));
      Assert.Equal("Praha", F.Map1.MapData);
      Assert.Equal(2, F.Map1.Layers.GetByName("_main").Objects.OfType<MapShapeFile>().Count());
    }
  }
}

public class StandTests
{
  static void Action(Unit2.Form2 F, int aIndex)
  {
    Ui.Get<ComboBox>(F, "c_Action").SelectedIndex = aIndex;
  }

  [Fact]
  public void DetInDegreesIsReadAsWgs84()
  {
    // A DET in degrees round Prague, with no project and no stand list.
    string P = Path.Combine(Ui.Folder(), "det.shp");
    Ui.Det(P, 14.42, 50.08, 0.002);
    using (Unit2.Form2 F = Ui.Map())
    {
      // Loaded alone, it gives exactly one message about the missing list, yet the layer still
      // loads as WGS_84 with no grid.
      Assert.Equal("Chybí seznam oddělení!", Assert.Single(Ui.Answer(DialogResult.OK, () => F.LoadDET(P, ""))));
      Assert.Equal(Datum.WGS_84, F.DETshp.DatumGridTemplate.Datum);
      Assert.Equal(Grid.grdNone, F.DETshp.DatumGridTemplate.Grid);
      // Index 2 of c_Action selects the stand readout. The tap falls inside the 12A1 2 square,
      // whose text joins ODDELENI, DILEC, POROST, a space and SKUPINA.
      Action(F, 2);
      Ui.Tap(F, Ui.Prague);
      Assert.Equal("JPRL: 12A1 2", Ui.Text(F, "l_Coords"));
    }
  }

  [Fact]
  public void EachMissingFileIsReportedAndTheOthersStillLoad()
  {
    // Leaving out det.shp and mapy.xml gives one message for each, in project order, naming the
    // full path built from the project folder; EDIT still loads.
    string P = Ui.Project("det map");
    string Dir = Path.GetDirectoryName(P);
    using (Unit2.Form2 F = Ui.Map())
    {
      Assert.Equal(new[] { "Soubor " + Path.Combine(Dir, "data/det.shp") + " neexistuje!", "Soubor " + Path.Combine(Dir, "mapy.xml") + " neexistuje!" },
        Ui.Answer(DialogResult.OK, () => F.LoadProject(P)));
      Assert.Null(F.DETshp);
      Assert.NotNull(F.EDITshp);
    }
    // Leaving out det.odx and edit.shp still loads DET and both sheets, but OddListExists turns
    // false.
    P = Ui.Project("odx edit");
    Dir = Path.GetDirectoryName(P);
    using (Unit2.Form2 F = Ui.Map())
    {
      Assert.Equal(new[] { "Soubor " + Path.Combine(Dir, "data/det.odx") + " neexistuje!", "Soubor " + Path.Combine(Dir, "edit.shp") + " neexistuje!" },
        Ui.Answer(DialogResult.OK, () => F.LoadProject(P)));
      Assert.NotNull(F.DETshp);
      Assert.False(F.OddListExists);
      Assert.Equal(2, F.Maps.Length);
    }
  }

  [Fact]
  public void StandReadoutNamesTheStandUnderTheTap()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      Action(F, 2);
      Ui.Tap(F, Ui.Prague);
      // Without a DET the readout says so. After loading, Prague lies inside 12A1 2, while 50.09 N
      // lies outside both 200 m squares and gives JPRL:???.
      Assert.Equal("JPRL: Chybí DET!", Ui.Text(F, "l_Coords"));
      F.LoadProject(Ui.Project());
      Ui.Tap(F, Ui.Prague);
      Assert.Equal("JPRL: 12A1 2", Ui.Text(F, "l_Coords"));
      Ui.Tap(F, new Position(50.09, 14.42, 0));
      Assert.Equal("JPRL:???", Ui.Text(F, "l_Coords"));
    }
  }

  /// <summary>
  /// With "výpis JPRL" chosen, the readout and the psk tool share one query: the second call gives
  /// the first one's answer.
  /// </summary>
  [Fact]
  public void PskToolSelectsOnlyAStand()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      F.LoadProject(Ui.Project());
      int Raised = 0;
      // Counts OnSelectJPRL events. A tap outside any stand raises none, and one inside raises one
      // and fills the four stand fields.
      F.OnSelectJPRL += (s, e) => Raised++;
      Ui.Click(F, "pb_psk_Click");
      Ui.Tap(F, new Position(50.09, 14.42, 0));
      Assert.Equal(0, Raised);
      Ui.Tap(F, Ui.Prague);
      Assert.Equal(1, Raised);
      Assert.Equal(new[] { "12", "A", "1", "2" }, new[] { F.Oddeleni, F.Dilec, F.Porost, F.Skupina });
      // After switching to the readout action, a further tap raises the event again and fills the
      // readout.
      Action(F, 2);
      Ui.Tap(F, Ui.Prague);
      Assert.Equal(2, Raised);
      Assert.Equal("JPRL: 12A1 2", Ui.Text(F, "l_Coords"));
    }
  }

  [Fact]
  public void ShowTheForestZoomsToTheStandLastFound()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      F.LoadProject(Ui.Project());
      Action(F, 2);
      Ui.Tap(F, Ui.Prague);
      // The map is moved away first, so that ShowTheForest can be seen bringing it back within 15
      // of Prague, with Error 0 and a zoom equal to aScale between 1 and 1.6.
      F.Map1.Position = new Position(50.5, 15, 0);
      F.ShowTheForest();
      Assert.Equal(0, F.Error);
      Assert.InRange(F.Map1.Position.Distance(Ui.Prague, 1), 0, 15);
      Assert.Equal(F.Map1.Zoom, F.aScale);
      Assert.InRange(F.aScale, 1, 1.6);
    }
  }

  [Fact]
  public void ShowTheForestReportsWhatIsMissing()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // Error names what is missing. It is 1 with no project and 2 when det.odx is absent (its
      // load message is answered). It is 3 for an Oddeleni not in the list and 4 for a known
      // Oddeleni whose stand fields match no shape.
      F.ShowTheForest();
      Assert.Equal(1, F.Error);
      Ui.Answer(DialogResult.OK, () => F.LoadProject(Ui.Project("odx")));
      F.ShowTheForest();
      Assert.Equal(2, F.Error);
      F.LoadProject(Ui.Project());
      F.Oddeleni = "99";
      F.ShowTheForest();
      Assert.Equal(3, F.Error);
      F.Oddeleni = "12";
      F.Dilec = "A";
      F.Porost = "1";
      F.Skupina = "9";
      F.ShowTheForest();
      Assert.Equal(4, F.Error);
    }
  }

  /// <summary>
  /// X values here are longitudes and Y values latitudes, as the CheckMap checks rely on.
  /// </summary>
  static Unit2.RMap Sheet(string aName, double aMinX, double aMinY, double aMaxX, double aMaxY)
  {
    Unit2.RMap Result = new Unit2.RMap();
    Result.MapName = aName;
    Result.MinX = aMinX;
    Result.MinY = aMinY;
    Result.MaxX = aMaxX;
    Result.MaxY = aMaxY;
    return Result;
  }

  [Fact]
  public void CheckMapTakesTheHoldingSheetWithTheNearestCentre()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // A, B and C all hold (50.05, 14.45), and B's centre is exactly there, so B is taken. At
      // longitude 14.5, on B's MaxX edge, A is expected (its centre is 0.45 away, against 2.5 for
      // C), so B is not taken for that point. Latitude 70 lies in no sheet, and A stays.
      F.Maps = new[] { Sheet("A", 14, 50, 15, 51), Sheet("B", 14.4, 50, 14.5, 50.1), Sheet("C", 10, 45, 20, 60) };
      F.CheckMap(new Position(50.05, 14.45, 0));
      Assert.Equal("B", F.Map1.MapData);
      F.CheckMap(new Position(50.05, 14.5, 0));
      Assert.Equal("A", F.Map1.MapData);
      F.CheckMap(new Position(70, 14.5, 0));
      Assert.Equal("A", F.Map1.MapData);
    }
  }

  [Fact]
  public void FindOddIndexAndLoadDataSet()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // With no Odds loaded the lookup gives -1. After two entries are filled, 12 is found at
      // index 1 on repeated calls and 13 gives -1.
      Assert.Equal(-1, F.FindOddIndex("12"));
      F.Odds = new Unit2.RODD[2];
      F.Odds[0].ODD = "11";
      F.Odds[1].ODD = "12";
      Assert.Equal(1, F.FindOddIndex("12"));
      Assert.Equal(1, F.FindOddIndex("12"));
      Assert.Equal(-1, F.FindOddIndex("13"));
      // LoadDataSet reads the opx table, and FindLayerPath gives the File column as written, not
      // joined to the folder.
      F.LoadDataSet(Ui.Project());
      Assert.Equal("data/det.shp", F.FindLayerPath("Det"));
    }
  }
}
