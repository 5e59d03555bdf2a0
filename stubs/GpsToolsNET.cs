// Stand-in for the GpsToolsNET GPS component, which can't be had here. Written from the project's
// calls alone: the licence (no key is ever accepted), the NMEA 0183 parser with its five events,
// its data classes, and the position with its datum and grid conversions, done through ProjNET.
//
// Units, as the callers pass them: a length in metres or a speed in metres per second is
// multiplied by the factor of its unit.
//   0 metres, 1 metres, 2 kilometres per hour, 3 kilometres
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace GpsToolsNET
{
  internal static class Units
  {
    internal static readonly double[] Factor = { 1.0, 1.0, 3.6, 0.001 };
  }

  public class License
  {
    /// <summary>
    /// The stand-in knows no valid key: whatever is set, the component stays unlicensed.
    /// </summary>
    public string LicenseKey { set { } }

    internal static bool Accepted { get { return false; } }
  }

  public delegate void Generic(NmeaSentence sentence);
  public delegate void OnComStatus(ComStatus objComStatus);
  public delegate void OnGpsFix(GpsFix objFix);
  public delegate void OnMovement(Movement objMove);
  public delegate void OnSatellites(Satellites objSats);

  /// <summary>
  /// Reads NMEA 0183 lines from the device that the setting GPSTOOLS_PORT names (a serial device,
  /// a pty or a file of NMEA lines) and raises its events on the Parent's thread.
  /// </summary>
  public class NmeaParser : IDisposable
  {
    public Control Parent;
    public event GpsToolsNET.Generic Generic;
    public event GpsToolsNET.OnComStatus OnComStatus;
    public event GpsToolsNET.OnGpsFix OnGpsFix;
    public event GpsToolsNET.OnMovement OnMovement;
    public event GpsToolsNET.OnSatellites OnSatellites;

    private Stream FPort;
    private string FPortName;
    private bool FValid;
    private int FFixType = 1;
    private string FDate = "";
    private List<int> FUsed = new List<int>();
    private List<Satellite> FSats = new List<Satellite>();

    public bool PortEnabled
    {
      get { return FPort != null; }
      set
      {
        if (value && FPort == null)
        {
          if (!License.Accepted)
            throw new InvalidOperationException("The GpsTools licence key is not valid: the GPS port can't be opened.");
          FPortName = Environment.GetEnvironmentVariable("GPSTOOLS_PORT");
          FPort = new FileStream(FPortName, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
          FValid = false;
          Raise(OnComStatus, new ComStatus(false, 0, 0));
          Thread T = new Thread(ReadPort);
          T.IsBackground = true;
          T.Start(FPort);
        }
        else if (!value && FPort != null)
        {
          FPort.Dispose();
          FPort = null;
        }
      }
    }

    public void Dispose()
    {
      PortEnabled = false;
    }

    private void ReadPort(object aPort)
    {
      try
      {
        StreamReader R = new StreamReader((Stream)aPort, Encoding.ASCII);
        string S;
        while ((S = R.ReadLine()) != null)
          Decode(S);
      }
      catch (IOException) { }
      catch (ObjectDisposedException) { }
    }

    private void Raise(Delegate aEvent, object aArg)
    {
      if (aEvent == null)
        return;
      if (Parent != null && Parent.IsHandleCreated && Parent.InvokeRequired)
        Parent.BeginInvoke(aEvent, aArg);
      else
        aEvent.DynamicInvoke(aArg);
    }

    /// <summary>
    /// One line of the device: a sentence with a bad or missing checksum is dropped.
    /// </summary>
    private void Decode(string aLine)
    {
      aLine = aLine.Trim();
      int Star = aLine.LastIndexOf('*');
      if (!aLine.StartsWith("$") || Star < 0 || Star + 3 != aLine.Length)
        return;
      int Sum = 0;
      for (int i = 1; i < Star; i++)
        Sum ^= aLine[i];
      if (string.Compare(Sum.ToString("X2"), aLine.Substring(Star + 1), true) != 0)
        return;
      string[] F = aLine.Substring(1, Star - 1).Split(',');
      Raise(Generic, new NmeaSentence(aLine));
      if (!FValid)
      {
        FValid = true;
        string Baud = Environment.GetEnvironmentVariable("GPSTOOLS_BAUD");
        Match M = Regex.Match(FPortName ?? "", "[0-9]+$");
        Raise(OnComStatus, new ComStatus(true, string.IsNullOrEmpty(Baud) ? 4800 : int.Parse(Baud), M.Success ? int.Parse(M.Value) : -1));
      }
      switch (F[0].Length == 5 ? F[0].Substring(2) : "")
      {
        case "GGA":
          if (F.Length > 9 && Int(F[6]) > 0)
            Raise(OnGpsFix, new GpsFix(Utc(F[1]), new Position(Angle(F[2], F[3]), Angle(F[4], F[5]), Num(F[9])), FFixType));
          break;
        case "RMC":
          if (F.Length > 9 && F[2] == "A")
          {
            FDate = F[9];
            double Variation = F.Length > 11 ? Num(F[10]) * (F[11] == "W" ? -1 : 1) : 0;
            Raise(OnMovement, new Movement(Num(F[7]) * 1852 / 3600, Num(F[8]), Variation));
          }
          break;
        case "GSA":
          if (F.Length > 14)
          {
            FFixType = Int(F[2]);
            FUsed.Clear();
            for (int i = 3; i <= 14; i++)
              if (F[i] != "")
                FUsed.Add(Int(F[i]));
          }
          break;
        case "GSV":
          if (F.Length > 3)
          {
            if (F[2] == "1")
              FSats.Clear();
            for (int i = 4; i + 3 < F.Length; i += 4)
              if (F[i] != "")
                FSats.Add(new Satellite(Int(F[i]), Int(F[i + 3]), FUsed.Contains(Int(F[i]))));
            if (F[1] == F[2])
              Raise(OnSatellites, new Satellites(FSats.ToArray()));
          }
          break;
      }
    }

    private static double Num(string S)
    {
      double Result;
      double.TryParse(S, NumberStyles.Float, CultureInfo.InvariantCulture, out Result);
      return Result;
    }

    private static int Int(string S)
    {
      return (int)Num(S);
    }

    /// <summary>
    /// "4807.038", "N" (degrees and minutes) gives 48.1173; south and west are negative.
    /// </summary>
    private static double Angle(string S, string aHemisphere)
    {
      double V = Num(S);
      double Result = Math.Floor(V / 100) + (V % 100) / 60;
      return aHemisphere == "S" || aHemisphere == "W" ? -Result : Result;
    }

    /// <summary>
    /// The time of day "hhmmss.ss" on the date of the last RMC (ddmmyy), or on today's date.
    /// </summary>
    private DateTime Utc(string S)
    {
      DateTime Day;
      if (!DateTime.TryParseExact(FDate, "ddMMyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out Day))
        Day = DateTime.UtcNow.Date;
      double T = Num(S);
      return DateTime.SpecifyKind(Day, DateTimeKind.Utc).AddHours(Math.Floor(T / 10000)).AddMinutes(Math.Floor(T / 100) % 100).AddSeconds(T % 100);
    }
  }

  public class NmeaSentence
  {
    public readonly string Sentence;

    public NmeaSentence(string aSentence)
    {
      Sentence = aSentence;
    }
  }

  public class ComStatus
  {
    public readonly bool ValidNmea;
    public readonly int BaudRate;
    public readonly int ComPort;

    public ComStatus(bool aValidNmea, int aBaudRate, int aComPort)
    {
      ValidNmea = aValidNmea;
      BaudRate = aBaudRate;
      ComPort = aComPort;
    }
  }

  public class GpsFix
  {
    public readonly DateTime UTC;
    public readonly Position Position;
    public readonly int FixType;

    public GpsFix(DateTime aUTC, Position aPosition, int aFixType)
    {
      UTC = aUTC;
      Position = aPosition;
      FixType = aFixType;
    }
  }

  public class Movement
  {
    private readonly double FSpeed;
    public readonly double Heading;
    public readonly double MagneticVariation;

    /// <summary>
    /// aSpeed in metres per second; the heading and the variation (east positive) in degrees.
    /// </summary>
    public Movement(double aSpeed, double aHeading, double aMagneticVariation)
    {
      FSpeed = aSpeed;
      Heading = aHeading;
      MagneticVariation = aMagneticVariation;
    }

    public double Speed(int aUnit)
    {
      return FSpeed * Units.Factor[aUnit];
    }
  }

  public class Satellite
  {
    public readonly int ID;
    public readonly int SNR;
    public readonly bool UsedForFix;

    public Satellite(int aID, int aSNR, bool aUsedForFix)
    {
      ID = aID;
      SNR = aSNR;
      UsedForFix = aUsedForFix;
    }
  }

  public class Satellites
  {
    private readonly Satellite[] FItems;

    public Satellites(params Satellite[] aItems)
    {
      FItems = aItems;
    }

    public int Count
    {
      get { return FItems.Length; }
    }

    /// <summary>
    /// 1-based.
    /// </summary>
    public Satellite Item(short aIndex)
    {
      return FItems[aIndex - 1];
    }
  }

  public enum Datum { WGS_84, S_JTSK }

  public enum Grid { grdNone, grdUTM, MGI_KM }

  /// <summary>
  /// One point, held in WGS 84. Latitude and Longitude are read and written in Datum; Easting and
  /// Northing are given in Grid (with no grid: longitude and latitude in Datum).
  /// </summary>
  public class Position
  {
    private const string Bessel = "GEOGCS[\"S-JTSK\",DATUM[\"S_JTSK\",SPHEROID[\"Bessel 1841\",6377397.155,299.1528128],"
      + "TOWGS84[570.8,85.7,462.8,4.998,1.587,5.261,3.56]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]]";
    private static readonly CoordinateSystem WGS84 = GeographicCoordinateSystem.WGS84;
    private static readonly CoordinateSystem SJTSK = (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(Bessel);
    // Krovak East-North (EPSG 5514): easting and northing both negative in the country.
    private static readonly CoordinateSystem Krovak = (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(
      "PROJCS[\"S-JTSK / Krovak\"," + Bessel + ",PROJECTION[\"Krovak\"],PARAMETER[\"latitude_of_center\",49.5],"
      + "PARAMETER[\"longitude_of_center\",24.83333333333333],PARAMETER[\"azimuth\",30.28813972222222],"
      + "PARAMETER[\"pseudo_standard_parallel_1\",78.5],PARAMETER[\"scale_factor\",0.9999],"
      + "PARAMETER[\"false_easting\",0],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]");
    private static readonly Dictionary<string, MathTransform> Transforms = new Dictionary<string, MathTransform>();

    private double FLatitude;
    private double FLongitude;
    private double FAltitude;
    public Datum Datum = Datum.WGS_84;
    public Grid Grid = Grid.grdNone;

    public Position()
    {
    }

    /// <summary>
    /// WGS 84 degrees and metres above the sea.
    /// </summary>
    public Position(double aLatitude, double aLongitude, double aAltitude)
    {
      FLatitude = aLatitude;
      FLongitude = aLongitude;
      FAltitude = aAltitude;
    }

    public double Latitude
    {
      get { return In(Geographic())[1]; }
      set { SetFrom(Geographic(), In(Geographic())[0], value); }
    }

    public double Longitude
    {
      get { return In(Geographic())[0]; }
      set { SetFrom(Geographic(), value, In(Geographic())[1]); }
    }

    public double LatitudeRads
    {
      get { return Latitude * Math.PI / 180; }
    }

    public double LongitudeRads
    {
      get { return Longitude * Math.PI / 180; }
    }

    public double Easting
    {
      get { return XY(this)[0]; }
    }

    public double Northing
    {
      get { return XY(this)[1]; }
    }

    /// <summary>
    /// The UTM zone and latitude band, like "33U"; empty in other grids.
    /// </summary>
    public string Zone
    {
      get { return Grid == Grid.grdUTM ? UtmZone().ToString() + "CDEFGHJKLMNPQRSTUVWXX"[(int)Math.Max(0, Math.Min(20, Math.Floor((FLatitude + 80) / 8)))] : ""; }
    }

    public double Altitude(int aUnit)
    {
      return FAltitude * Units.Factor[aUnit];
    }

    /// <summary>
    /// The great-circle distance to aPosition.
    /// </summary>
    public double Distance(Position aPosition, int aUnit)
    {
      double F1 = FLatitude * Math.PI / 180;
      double F2 = aPosition.FLatitude * Math.PI / 180;
      double SinF = Math.Sin((F2 - F1) / 2);
      double SinL = Math.Sin((aPosition.FLongitude - FLongitude) * Math.PI / 360);
      double A = SinF * SinF + Math.Cos(F1) * Math.Cos(F2) * SinL * SinL;
      return 2 * 6371008.8 * Math.Asin(Math.Min(1, Math.Sqrt(A))) * Units.Factor[aUnit];
    }

    /// <summary>
    /// "N 50°04.800'": the hemisphere letter, degrees and decimal minutes.
    /// </summary>
    public string LatitudeString(int aFormat)
    {
      return Degrees(Latitude, "N", "S", "00");
    }

    public string LongitudeString(int aFormat)
    {
      return Degrees(Longitude, "E", "W", "000");
    }

    private static string Degrees(double aValue, string aPlus, string aMinus, string aFormat)
    {
      double V = Math.Abs(aValue);
      double D = Math.Floor(V);
      return (aValue < 0 ? aMinus : aPlus) + " " + D.ToString(aFormat) + "°" + ((V - D) * 60).ToString("00.000", CultureInfo.InvariantCulture) + "'";
    }

    private int UtmZone()
    {
      return (int)Math.Floor((FLongitude + 180) / 6) % 60 + 1;
    }

    private CoordinateSystem Geographic()
    {
      return Datum == Datum.S_JTSK ? SJTSK : WGS84;
    }

    /// <summary>
    /// The system that this position's datum and grid name (UTM in this point's zone).
    /// </summary>
    private CoordinateSystem System()
    {
      if (Grid == Grid.MGI_KM)
        return Krovak;
      if (Grid == Grid.grdUTM)
        return ProjectedCoordinateSystem.WGS84_UTM(UtmZone(), FLatitude >= 0);
      return Geographic();
    }

    private static double[] Transform(CoordinateSystem aFrom, CoordinateSystem aTo, double X, double Y)
    {
      if (aFrom == aTo)
        return new double[] { X, Y };
      MathTransform T;
      string Key = aFrom.Name + ">" + aTo.Name;
      lock (Transforms)
        if (!Transforms.TryGetValue(Key, out T))
          Transforms[Key] = T = new CoordinateTransformationFactory().CreateFromCoordinateSystems(aFrom, aTo).MathTransform;
      return T.Transform(new double[] { X, Y });
    }

    private double[] In(CoordinateSystem aSystem)
    {
      return Transform(WGS84, aSystem, FLongitude, FLatitude);
    }

    private void SetFrom(CoordinateSystem aSystem, double X, double Y)
    {
      double[] P = Transform(aSystem, WGS84, X, Y);
      FLongitude = P[0];
      FLatitude = P[1];
    }

    /// <summary>
    /// This point in aTemplate's system; with no template, WGS 84 longitude and latitude.
    /// </summary>
    internal double[] XY(Position aTemplate)
    {
      return aTemplate == null ? new double[] { FLongitude, FLatitude } : In(aTemplate.System());
    }

    internal static Position AtXY(Position aTemplate, double X, double Y)
    {
      Position Result = new Position(Y, X, 0);
      if (aTemplate != null)
        Result.SetFrom(aTemplate.System(), X, Y);
      return Result;
    }
  }
}
