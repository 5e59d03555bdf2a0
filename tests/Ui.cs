using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GpsToolsNET;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Reaches the forms' private parts, answers their dialogs, and writes the files they read.
/// </summary>
static class Ui
{
  const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

  public static T Get<T>(object aObject, string aName)
  {
    for (Type C = aObject.GetType(); ; C = C.BaseType)
      if (C.GetField(aName, All) != null)
        return (T)C.GetField(aName, All).GetValue(aObject);
  }

  public static object Call(object aObject, string aName, params object[] aArgs)
  {
    return aObject.GetType().GetMethod(aName, All).Invoke(aObject, aArgs);
  }

  /// <summary>
  /// Runs an event handler as its control would.
  /// </summary>
  public static void Click(object aForm, string aHandler)
  {
    Call(aForm, aHandler, null, EventArgs.Empty);
  }

  public static string Text(object aForm, string aControl)
  {
    return Get<Control>(aForm, aControl).Text;
  }

  /// <summary>
  /// Runs aAction, answering each message box it opens with aAnswer; gives their texts.
  /// </summary>
  public static List<string> Answer(DialogResult aAnswer, Action aAction)
  {
    List<string> Result = new List<string>();
    using (Timer T = new Timer())
    {
      T.Interval = 20;
      T.Tick += (s, e) =>
      {
        foreach (Form F in Application.OpenForms.Cast<Form>().ToList())
          if (F.GetType().Name == "MessageBoxForm" && F.DialogResult == DialogResult.None)
          {
            Result.Add(Get<string>(F, "msgbox_text"));
            F.DialogResult = aAnswer;
          }
      };
      T.Start();
      aAction();
    }
    return Result;
  }

  /// <summary>
  /// Runs aAction, choosing aFile in the file dialog D when it opens.
  /// </summary>
  public static void Pick(FileDialog D, string aFile, Action aAction)
  {
    using (Timer T = new Timer())
    {
      T.Interval = 20;
      T.Tick += (s, e) =>
      {
        if (Get<Form>(D, "form").Visible)
        {
          Get<ComboBox>(D, "fileNameComboBox").Text = aFile;
          Get<Button>(D, "openSaveButton").PerformClick();
        }
      };
      T.Start();
      aAction();
    }
  }

  public static Unit2.Form2 Map()
  {
    Unit2.Form2 Result = new Unit2.Form2();
    Result.Show();
    return Result;
  }

  public static string Folder()
  {
    return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
  }

  /// <summary>
  /// Writes a data set like the project's: aColumns and each row are words split by spaces.
  /// </summary>
  public static void Table(string aPath, string aColumns, params string[] aRows)
  {
    string[] C = aColumns.Split(' ');
    File.WriteAllText(aPath, "<NewDataSet>" + string.Concat(aRows.Select(R => "<Table1>"
      + string.Concat(R.Split(' ').Select((V, i) => "<" + C[i] + ">" + V + "</" + C[i] + ">")) + "</Table1>")) + "</NewDataSet>");
  }

  public static Position Prague
  {
    get { return new Position(50.08, 14.42, 0); }
  }

  /// <summary>
  /// A tap on the map at aPosition.
  /// </summary>
  public static void Tap(Unit2.Form2 F, Position aPosition)
  {
    F.map1_OnMouseDown(MouseButtons.Left, 0, aPosition, new GpsViewNET.Point(0, 0));
  }

  /// <summary>
  /// Stands as squares of aSide round aX, aY: 12A1 2 there, and 12B1 1 to its east.
  /// </summary>
  public static void Det(string aPath, double aX, double aY, double aSide)
  {
    Func<double, Polygon> Square = X => new GeometryFactory().CreatePolygon(new[] { new Coordinate(X - aSide / 2, aY - aSide / 2),
      new Coordinate(X + aSide / 2, aY - aSide / 2), new Coordinate(X + aSide / 2, aY + aSide / 2), new Coordinate(X - aSide / 2, aY + aSide / 2), new Coordinate(X - aSide / 2, aY - aSide / 2) });
    Shapefile.WriteAllFeatures(new[] {
      new Feature(Square(aX), new AttributesTable { { "ODDELENI", 12 }, { "DILEC", "A" }, { "POROST", "1" }, { "SKUPINA", "2" } }),
      new Feature(Square(aX + aSide), new AttributesTable { { "ODDELENI", 12 }, { "DILEC", "B" }, { "POROST", "1" }, { "SKUPINA", "1" } }) }, aPath);
  }

  /// <summary>
  /// A project in its own folder: DET in S-JTSK metres round Prague with its stand list, two map
  /// sheets and an EDIT file in WGS 84; aMissing names the files left out.
  /// </summary>
  public static string Project(string aMissing = "")
  {
    string F = Folder();
    Table(Path.Combine(F, "p.opx"), "Layer File", "Det data/det.shp", "Map mapy.xml", "Edit edit.shp");
    Directory.CreateDirectory(Path.Combine(F, "data"));
    if (!aMissing.Contains("det"))
      Det(Path.Combine(F, "data", "det.shp"), -743018, -1043831, 200);
    if (!aMissing.Contains("odx"))
      Table(Path.Combine(F, "data", "det.odx"), "ODD minx miny maxx maxy", "12 -743200 -1044000 -742700 -1043700", "13 0 0 1 1");
    if (!aMissing.Contains("map"))
      Table(Path.Combine(F, "mapy.xml"), "Map minx miny maxx maxy", "Praha 14.3 50.0 14.6 50.2", "Čechy 12.0 48.5 19.0 51.1");
    if (!aMissing.Contains("edit"))
      Det(Path.Combine(F, "edit.shp"), 14.5, 50.1, 0.01);
    return Path.Combine(F, "p.opx");
  }
}
