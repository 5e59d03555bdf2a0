/*
 * Adds an AutoScaleBaseSize accessor pair to Form. The static getter always reports -1 by -1,
 * whatever Self is, and the setter drops its value. The instance methods cast the wrapped
 * FInstance to Form and pass it to the static pair, which ignores it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Borland.Delphi;

namespace Garvezo.WindowsCE
{
  /// <summary>
  /// Adds additional properties to System.Windows.Forms.Form
  /// </summary>
  [TUnitName("Garvezo.WindowsCE.ClassHelpers"), CLSCompliant(false), ComVisible(false), TClassHelper(typeof(Form))]
  public class FormHelper : TClassHelperBase
  {
    [TMethod(32u)]
    public static Size get_AutoScaleBaseSize(Form Self)
    {
      return new Size(-1, -1);
    }

    [TMethod(32u)]
    public static void set_AutoScaleBaseSize(Form Self, [In] Size Value)
    { }

    [TMethod(129u)]
    public void SetAutoScaleBaseSize([In] Size Value)
    {
      set_AutoScaleBaseSize(this.FInstance as Form, Value);
    }

    [TMethod(129u)]
    public Size GetAutoScaleBaseSize()
    {
      return get_AutoScaleBaseSize(this.FInstance as Form);
    }
  }
}
