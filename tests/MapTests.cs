/*
 * Checks the map form's tools by calling its handlers through Ui and by raising real mouse-down
 * events on the map control. Ui.Tap hands a position straight to map1_OnMouseDown, while Click
 * goes through the control at a pixel, so the map's own position decides what is hit. LayerTests
 * opens the layers dialog from the map form and checks that its list, checkboxes and buttons
 * change the map's layers. Each Ui.Project call writes fresh files into a new temporary folder.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GpsToolsNET;
using GpsViewNET;
using Xunit;

public class MapTests
{
  /// <summary>
  /// A click on the map control at pixel aX, aY.
  /// </summary>
  static void Click(Map aMap, int aX, int aY)
  {
    // OnMouseDown is protected on Control, so it is fetched by reflection and invoked with a
    // left-button event at aX, aY, raising the map's MouseDown as a real click would.
    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(aMap, new object[] { new MouseEventArgs(MouseButtons.Left, 1, aX, aY, 0) });
  }

  [Fact]
  public void TapShowsWgs84OrJtskCoordinates()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // With no position set, the click gives the invalid text. Once the map is centred on Prague,
      // the same pixel reads as Prague, so pixel 120, 160 is expected at the map centre.
      Click(F.Map1, 120, 160);
      Assert.Equal("Invalid position.", Ui.Text(F, "l_Coords"));
      F.Map1.Position = Ui.Prague;
      Click(F.Map1, 120, 160);
      Assert.Equal("E 014°25.200', N 50°04.800'", Ui.Text(F, "l_Coords"));
      // Index 1 of c_Action switches the readout to x and y. The expected values equal the centre
      // Ui.Project uses for its S-JTSK DET squares, and 10.0 here is an absolute tolerance, not a
      // count of decimals.
      Ui.Get<ComboBox>(F, "c_Action").SelectedIndex = 1;
      Click(F.Map1, 120, 160);
      Match M = Regex.Match(Ui.Text(F, "l_Coords"), "^x:(.+) y:(.+)$");
      Assert.Equal(-743018, double.Parse(M.Groups[1].Value), 10.0);
      Assert.Equal(-1043831, double.Parse(M.Groups[2].Value), 10.0);
    }
  }

  [Fact]
  public void MoveToolRecentresKeepsTheScaleAndPicksTheSheet()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // Longitude 16 lies outside the Praha sheet (14.3–14.6) but inside Čechy (12–19, 48.5–51.1),
      // so the map switches sheets while the zoom stays at the 0.5 set before.
      F.LoadProject(Ui.Project());
      F.aScale = 0.5;
      Ui.Tap(F, new Position(50.5, 16, 0));
      Assert.Equal(16, F.Map1.Position.Longitude, 9);
      Assert.Equal(0.5, F.Map1.Zoom);
      Assert.Equal("Čechy", F.Map1.MapData);
    }
  }

  /// <summary>
  /// Sets the scale, runs the handler aCount times and checks that the map zoom matches aScale
  /// before returning the final scale.
  /// </summary>
  static double Steps(Unit2.Form2 F, double aScale, string aHandler, int aCount)
  {
    F.aScale = aScale;
    for (int i = 0; i < aCount; i++)
      Ui.Click(F, aHandler);
    Assert.Equal(F.aScale, F.Map1.Zoom);
    return F.aScale;
  }

  [Fact]
  public void ZoomStepsByTheirRulesAndStopsAtTheBounds()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // Plus: two steps from 0.09 reach 0.2, one from 1 reaches 2, and two from 9 end at 10.
      // Minus: two steps from 2 reach 0.9, ten from 1 end at 0.09, and two from 0.02 end at 0.01.
      // Button2 from 0.3 gives 1.
      Assert.Equal(0.2, Steps(F, 0.09, "b_Plus_Click", 2));
      Assert.Equal(2, Steps(F, 1, "b_Plus_Click", 1));
      Assert.Equal(10, Steps(F, 9, "b_Plus_Click", 2));
      Assert.Equal(0.9, Steps(F, 2, "b_Minus_Click", 2));
      Assert.Equal(0.09, Steps(F, 1, "b_Minus_Click", 10));
      Assert.Equal(0.01, Steps(F, 0.02, "b_Minus_Click", 2));
      Assert.Equal(1, Steps(F, 0.3, "Button2_Click", 1));
    }
  }

  [Fact]
  public void FollowButtonCyclesAndATapEndsFollowing()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // Each press of pb_fix moves from off to Fix, then to Fix with Rotate, then back to off; the
      // third press also resets a rotation of 30 to 0.
      Ui.Click(F, "pb_fix_Click");
      Assert.True(F.Fix && !F.Rotate);
      Ui.Click(F, "pb_fix_Click");
      Assert.True(F.Fix && F.Rotate);
      F.Map1.Rotation = 30;
      Ui.Click(F, "pb_fix_Click");
      Assert.False(F.Fix || F.Rotate);
      Assert.Equal(0, F.Map1.Rotation);
      // For both following states, reached with one press and with two, a tap on the map ends
      // following.
      for (int Clicks = 1; Clicks <= 2; Clicks++)
      {
        for (int i = 0; i < Clicks; i++)
          Ui.Click(F, "pb_fix_Click");
        Ui.Tap(F, Ui.Prague);
        Assert.False(F.Fix || F.Rotate);
      }
    }
  }

  [Fact]
  public void LineToolDrawsLinesOnTheEditLayer()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // The line tool shows the edit caption and its four buttons. Each tap adds a node, and the
      // shape's Position is the latest node.
      Ui.Click(F, "pb_line_Click");
      Assert.Equal("Editace linií...", Ui.Text(F, "l_Coords"));
      Assert.True(new[] { "b_new", "b_record", "b_delete", "b_Color" }.All(B => Ui.Get<Button>(F, B).Visible));
      Ui.Tap(F, Ui.Prague);
      Ui.Tap(F, new Position(50.081, 14.42, 0));
      Assert.Equal(2, F.ObjShape.NodeCount);
      Assert.Equal(50.081, F.ObjShape.Position.Latitude, 9);
      // b_new starts an empty shape, and EDIT is then expected to hold two objects.
      Ui.Click(F, "b_new_Click");
      Assert.Equal(0, F.ObjShape.NodeCount);
      Assert.Equal(2, F.Map1.Layers.GetByName("EDIT").Objects.Count);
      // The first press of Button4 gives a border with red 255 and the second a border with blue
      // 0.
      Ui.Click(F, "Button4_Click");
      Assert.Equal(255, F.ObjMapShape.Border.Red);
      Ui.Click(F, "Button4_Click");
      Assert.Equal(0, F.ObjMapShape.Border.Blue);
    }
  }

  [Fact]
  public void ChoosingAToolSwitchesItsExtras()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // Calling CHeckActiveTool again for the active tool keeps both the shape and ActiveSubTool.
      // Only after another tool has been chosen does it make a new shape and reset ActiveSubTool
      // to 0.
      F.CHeckActiveTool(2);
      GpsShapeNET.Shape S = F.ObjShape;
      F.ActiveSubTool = 1;
      F.CHeckActiveTool(2);
      Assert.Same(S, F.ObjShape);
      Assert.Equal(1, F.ActiveSubTool);
      Ui.Click(F, "pb_move_Click");
      Assert.False(Ui.Get<Button>(F, "b_new").Visible);
      F.CHeckActiveTool(2);
      Assert.NotSame(S, F.ObjShape);
      Assert.Equal(0, F.ActiveSubTool);
    }
  }

  /// <summary>
  /// A click on a line asks only in delete mode: No gives back a grey border, Yes deletes it.
  /// </summary>
  [Fact]
  public void DeleteModeAsksBeforeDeletingTheClickedLine()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // The map is centred on Prague so that the pixel click lands on the line.
      F.Map1.Position = Ui.Prague;
      Ui.Click(F, "pb_line_Click");
      Ui.Tap(F, Ui.Prague);
      Ui.Tap(F, new Position(50.081, 14.42, 0));
      MapShape Line = F.ObjMapShape;
      // Outside delete mode, the click asks nothing and adds a third node.
      Assert.Empty(Ui.Answer(DialogResult.No, () => Click(F.Map1, 120, 160)));
      Assert.Equal(3, F.ObjShape.NodeCount);
      Ui.Click(F, "b_delete_Click");
      Assert.Equal("Smazat tento objekt?", Assert.Single(Ui.Answer(DialogResult.No, () => Click(F.Map1, 120, 160))));
      Assert.Equal(new[] { 2, 0, 0, 0 }, new[] { Line.Border.Width, Line.Border.Red, Line.Border.Green, Line.Border.Blue }.Select(V => (int)V));
      // A new rectangle, which is not the line, brings no question even in delete mode.
      Assert.Empty(Ui.Answer(DialogResult.No, () => F.map1_OnObjectDown(MouseButtons.Left, 0, Ui.Prague, new GpsViewNET.Point(0, 0), F.Map1.NewRectangle())));
      // Answering Yes removes the line from EDIT.
      Ui.Answer(DialogResult.Yes, () => Click(F.Map1, 120, 160));
      Assert.DoesNotContain(Line, F.Map1.Layers.GetByName("EDIT").Objects);
    }
  }

  [Fact]
  public void ToolsButtonSlidesTheToolbarAndPowerClosesOrHides()
  {
    // No using block here, because the power button itself is expected to dispose the form.
    Unit2.Form2 F = Ui.Map();
    // b_tools toggles the toolbar between (30, 320) with "+" and (0, 290) with "-".
    Ui.Click(F, "b_tools_Click");
    Assert.Equal(new System.Drawing.Point(30, 320), Ui.Get<Control>(F, "pb_open").Location);
    Assert.Equal("+", Ui.Text(F, "b_tools"));
    Ui.Click(F, "b_tools_Click");
    Assert.Equal(new System.Drawing.Point(0, 290), Ui.Get<Control>(F, "pb_open").Location);
    Assert.Equal("-", Ui.Text(F, "b_tools"));
    // With CloseIsVisible true the power button only hides the form; with false it closes and
    // disposes it.
    F.CloseIsVisible = true;
    Ui.Click(F, "pb_Power_Click");
    Assert.False(F.Visible || F.IsDisposed);
    F.CloseIsVisible = false;
    F.Show();
    Ui.Click(F, "pb_Power_Click");
    Assert.True(F.IsDisposed);
  }
}

public class LayerTests
{
  /// <summary>
  /// Adds a Les layer holding a rectangle, opens the layers dialog and finds it among the open
  /// forms; Single fails if none or more than one is open.
  /// </summary>
  static f_Layers.Form_Layers Open(Unit2.Form2 F)
  {
    Ui.Click(F, "pb_line_Click");
    F.Map1.ActiveLayer("Les");
    F.Map1.NewRectangle();
    Ui.Click(F, "pb_Layers_Click");
    return Application.OpenForms.OfType<f_Layers.Form_Layers>().Single();
  }

  static void Select(f_Layers.Form_Layers D, int aIndex)
  {
    D.LV.Items[aIndex].Focused = true;
    D.LV.Items[aIndex].Selected = true;
  }

  [Fact]
  public void DialogListsTheLayersAndTellsTheirKinds()
  {
    using (Unit2.Form2 F = Ui.Map())
    using (f_Layers.Form_Layers D = Open(F))
    {
      // Layers are listed in the order _main, EDIT, Les, all checked, and unchecking Les disables
      // that layer on the map.
      Assert.Equal(new[] { "_main", "EDIT", "Les" }, D.LV.Items.Cast<ListViewItem>().Select(I => I.Text));
      Assert.True(D.LV.Items.Cast<ListViewItem>().All(I => I.Checked));
      D.LV.Items[2].Checked = false;
      Assert.False(F.Map1.Layers.GetByName("Les").Enabled);
      // Reads, for each layer, whether delete and clear are enabled, plus both labels. _main
      // allows neither, EDIT only clearing, and Les both.
      string[] Kinds = Enumerable.Range(0, 3).Select(i =>
      {
        Select(D, i);
        return Ui.Get<Button>(D, "b_DeleteLayer").Enabled + " " + Ui.Get<Button>(D, "b_ClearLayer").Enabled + " " + Ui.Text(D, "l_Layer") + " " + Ui.Text(D, "l_LayerInfo");
      }).ToArray();
      Assert.Equal(new[] { "False False Vrstva: Info: Systémová informační vrstva", "False True Vrstva: Info: Systémová Editační vrstva ... ",
        "True True Vrstva: Les Info: Systémová Editační vrstva ... " }, Kinds);
    }
  }

  [Fact]
  public void DialogButtonsAddEmptyAndRemoveLayers()
  {
    using (Unit2.Form2 F = Ui.Map())
    {
      // No using block for the dialog, because Button1 is expected to dispose it.
      f_Layers.Form_Layers D = Open(F);
      Select(D, 1);
      // Clearing EDIT empties it, and deleting Les removes it from both the map and the list,
      // leaving two items. A new layer is named 1.
      Ui.Click(D, "b_ClearLayer_Click");
      Assert.Empty(F.Map1.Layers.GetByName("EDIT").Objects);
      Select(D, 2);
      Ui.Click(D, "b_DeleteLayer_Click");
      Assert.Null(F.Map1.Layers.GetByName("Les"));
      Assert.Equal(2, D.LV.Items.Count);
      Ui.Click(D, "b_NewLayer_Click");
      Assert.NotNull(F.Map1.Layers.GetByName("1"));
      Ui.Click(D, "Button1_Click");
      Assert.True(D.IsDisposed);
    }
  }
}
