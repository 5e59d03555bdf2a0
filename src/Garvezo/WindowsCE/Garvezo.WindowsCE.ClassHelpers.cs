/*
 * Static helpers that forward to members of a Windows Forms control, image list or list-view item,
 * each taking that object as its first argument Self. The Create helpers change the object they
 * are given and return it, so a newly built object can be set up inside one expression.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Borland.Delphi;

namespace Garvezo.WindowsCE
{
  /// <summary>
  /// Adds additional methods to System.Windows.Forms.Control
  /// </summary>
  [TUnitName("Garvezo.WindowsCE.ClassHelpers"), CLSCompliant(false), ComVisible(false), TClassHelper(typeof(Control))]
  public class ControlHelper : TClassHelperBase
  {
    [TMethod(32u)]
    public static void SuspendLayout(Control Self)
    {
      Self.SuspendLayout();
    }

    /// <summary>
    /// Balances an earlier SuspendLayout; with PerformLayout true, layout held back since then runs
    /// at once.
    /// </summary>
    [TMethod(32u)]
    public static void ResumeLayout(Control Self, bool PerformLayout)
    {
      Self.ResumeLayout(PerformLayout);
    }

    [TMethod(32u)]
    public static void set_Name(Control Self, [In] string Value)
    {
      Self.Name = Value;
    }

    [TMethod(32u)]
    public static void set_TabIndex(Control Self, [In] int Value)
    {
      Self.TabIndex = Value;
    }
  }

  /// <summary>
  /// Adds additional methods to System.Windows.Forms.ImageList
  /// </summary>
  [TUnitName("Garvezo.WindowsCE.ClassHelpers"), CLSCompliant(false), ComVisible(false), TClassHelper(typeof(ImageList))]
  public class ImageListHelper : TClassHelperBase
  {
    /// <summary>
    /// Adds the list to the container, which then disposes it with the form.
    /// </summary>
    [TMethod(32u)]
    public static ImageList Create(ImageList Self, IContainer Container)
    {
      Container.Add(Self);
      // Returns the same list, not a copy, so the call can follow its construction.
      return Self;
    }

    [TMethod(32u)]
    public static void set_TransparentColor(ImageList Self, [In] Color Value)
    {
      Self.TransparentColor = Value;
    }
  }

  /// <summary>
  /// Adds additional methods to System.Windows.Forms.ListViewItem
  /// </summary>
  [TUnitName("Garvezo.WindowsCE.ClassHelpers"), CLSCompliant(false), ComVisible(false), TClassHelper(typeof(ListViewItem))]
  public class ListViewItemHelper : TClassHelperBase
  {
    [TMethod(32u)]
    public static ListViewItem Create(ListViewItem Self, string Text)
    {
      // Only Text is set; the other properties of the item stay as constructed.
      Self.Text = Text;
      return Self;
    }
  }
}
