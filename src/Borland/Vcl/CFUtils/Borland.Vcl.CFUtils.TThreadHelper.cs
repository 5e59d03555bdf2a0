/*
 * Attaches a static helper to Thread that returns CultureInfo.CurrentCulture directly on every
 * call, with no caching or conversion.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Borland.Delphi;

namespace Borland.Vcl.CFUtils
{
  /// <summary>
  /// Adds methods to System.Threading.Thread
  /// </summary>
  [TUnitName("Borland.Vcl.CFUtils"), CLSCompliant(false), ComVisible(false), TClassHelper(typeof(Thread))]
  public class TThreadHelper : TClassHelperBase
  {
    [TMethod(38u)]
    public static CultureInfo CurrentCulture()
    {
      return CultureInfo.CurrentCulture;
    }
  }
}
