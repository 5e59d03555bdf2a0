/*
 * Holds locale settings in a packed sequential struct. The first use of the type runs the SysUtils
 * class constructor, so that unit is set up before any of these fields is read.
 */
using Borland.Delphi;
using Borland.Vcl.Units;

namespace Borland.Vcl
{
  [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
  public struct TSysLocale
  {
    static TSysLocale()
    {
      TRuntimeHelpersHelper.RunClassConstructor(typeof(SysUtils).TypeHandle);
    }

    public int DefaultLCID;

    public int PriLangID;

    public int SubLangID;

    public bool FarEast;

    public bool MiddleEast;
  }
}
