using System;
using System.Globalization;
using System.IO;
using Borland.Delphi;
using Borland.Vcl.CFUtils;

namespace Borland.Vcl.Units
{
  [TUnitName("Borland.Vcl.SysUtils")]
  public class SysUtils
  {
    /// <summary>
    /// Formats Value by the mask ("0", "#", ".", "," and ";" sections) in the thread's culture:
    /// FormatFloat("0.##", 2.5) gives "2.5".
    /// </summary>
    public static string FormatFloat(string Format, double Value)
    {
      return Value.ToString(Format, TThreadHelper.CurrentCulture());
    }

    /// <summary>
    /// Removes spaces and control characters from both ends.
    /// </summary>
    public static string Trim(string S)
    {
      int First = 0;
      int Last = (S ?? "").Length - 1;
      while (First <= Last && S[First] <= ' ')
        First++;
      while (Last >= First && S[Last] <= ' ')
        Last--;
      return First > Last ? "" : S.Substring(First, Last - First + 1);
    }

    /// <summary>
    /// Default when S is not a whole number.
    /// </summary>
    public static int StrToIntDef(string S, int Default)
    {
      int Result;
      if (!int.TryParse(S, NumberStyles.Integer, CultureInfo.InvariantCulture, out Result))
        Result = Default;
      return Result;
    }

    public static string IncludeTrailingPathDelimiter(string S)
    {
      if (!S.EndsWith(Path.DirectorySeparatorChar.ToString()))
        S = S + Path.DirectorySeparatorChar;
      return S;
    }
  }
}
