/*
 * Runs the program's entry point with chosen arguments and inspects the first form it opens; an
 * Application.Idle handler captures that form and closes it so the call returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
  /// <summary>
  /// Runs the program's own Main with aArgs and gives the window it shows, then closes it; Images
  /// counts its pictures loaded by then.
  /// </summary>
  static int Images;

  static Form Start(params string[] aArgs)
  {
    Form Result = null;
    EventHandler Idle = (s, e) =>
    {
      if (Result == null && Application.OpenForms.Count > 0 && Application.OpenForms[0].IsHandleCreated)
      {
        Result = Application.OpenForms[0];
        // Counts only PictureBoxes that hold an image, or -1 if the form is hidden; BeginInvoke
        // delays Close until the idle handler returns.
        Images = Result.Visible ? Result.Controls.OfType<PictureBox>().Count(P => P.Image != null) : -1;
        Result.BeginInvoke(new Action(Result.Close));
      }
    };
    Application.Idle += Idle;
    try
    {
      typeof(Unit2.Form2).Assembly.EntryPoint.Invoke(null, new object[] { aArgs });
    }
    finally
    {
      // Unhooked in finally so that no later Start meets this handler.
      Application.Idle -= Idle;
    }
    return Result;
  }

  [Fact]
  public void MapStartsWithItsToolbarImages()
  {
    Unit2.Form2 F = Assert.IsType<Unit2.Form2>(Start());
    Assert.Equal("Mapa", F.Text);
    Assert.False(F.AutoOpenProject);
    Assert.Equal(13, Images);
  }

  [Fact]
  public void GpsArgumentStartsTheGpsTestScreen()
  {
    Assert.Equal("Test GPS", Assert.IsType<Unit1.Form1>(Start("-gps")).Text);
    Assert.Equal(0, Images);
  }

  [Fact]
  public void ProjectArgumentIsOpenedByItsFullPath()
  {
    string P = Ui.Project();
    string Before = Environment.CurrentDirectory;
    Environment.CurrentDirectory = Path.GetDirectoryName(P);
    try
    {
      Unit2.Form2 F = Assert.IsType<Unit2.Form2>(Start("p.opx"));
      Assert.True(F.AutoOpenProject);
      // The relative p.opx is resolved against the current directory and stored as the full path.
      Assert.Equal(P, F.AutoOpenProjectFile);
      Assert.NotNull(F.DETshp);
    }
    finally
    {
      Environment.CurrentDirectory = Before;
    }
  }
}
