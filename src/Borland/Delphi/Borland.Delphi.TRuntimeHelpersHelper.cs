using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Borland.Delphi
{
  /// <summary>
  /// Adds methods to System.Runtime.CompilerServices.RuntimeHelpers
  /// </summary>
  [TUnitName("Borland.Delphi.System"), CLSCompliant(false), ComVisible(false), TClassHelper(typeof(RuntimeHelpers))]
  public class TRuntimeHelpersHelper : TClassHelperBase
  {
    /// <summary>
    /// Runs the static constructor of the type, once, as the runtime would on its first use.
    /// </summary>
    [TMethod(32u)]
    public static void RunClassConstructor(RuntimeTypeHandle AType)
    {
      RuntimeHelpers.RunClassConstructor(AType);
    }
  }
}
