// Stand-in for the GpsShapeNET shapefile component, which can't be had here. Written from the
// project's calls alone; the .shp and .dbf files are read through NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Globalization;
using GpsToolsNET;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;

namespace GpsShapeNET
{
  public enum FileMode { fmOpenRead }

  public class DataField
  {
    private readonly object FValue;

    public DataField(object aValue)
    {
      FValue = aValue;
    }

    public double NumberField
    {
      get
      {
        double Result;
        double.TryParse(StringField, NumberStyles.Float, CultureInfo.InvariantCulture, out Result);
        return Result;
      }
    }

    public string StringField
    {
      get { return Convert.ToString(FValue, CultureInfo.InvariantCulture); }
    }
  }

  /// <summary>
  /// The attributes of one shape; columns are numbered from 1.
  /// </summary>
  public class DataRecord
  {
    private readonly string[] FNames;
    private readonly object[] FValues;

    public DataRecord(string[] aNames, object[] aValues)
    {
      FNames = aNames;
      FValues = aValues;
    }

    public int Count
    {
      get { return FNames.Length; }
    }

    public string GetColumnNameByIndex(int aIndex)
    {
      return FNames[aIndex - 1];
    }

    public DataField GetFieldByIndex(int aIndex)
    {
      return new DataField(FValues[aIndex - 1]);
    }
  }

  /// <summary>
  /// A shape's nodes, in parts (rings or lines), are held as x/y of its DatumGridTemplate.
  /// </summary>
  public class Shape
  {
    internal List<List<Coordinate>> Parts = new List<List<Coordinate>>();
    internal Geometry Geometry;
    internal ShapeFile File;
    private Position FTemplate;
    private int FCurrent = -1;
    public int ShapeID;

    /// <summary>
    /// A shape read from a file is in the file's system.
    /// </summary>
    public Position DatumGridTemplate
    {
      get { return File != null ? File.DatumGridTemplate : FTemplate; }
      set { FTemplate = value; }
    }

    public int NodeCount
    {
      get
      {
        int Result = 0;
        foreach (List<Coordinate> Part in Parts)
          Result += Part.Count;
        return Result;
      }
    }

    /// <summary>
    /// Adds a node to the last part before aIndex (-1 appends); the new node becomes current.
    /// </summary>
    public void NewNode(int aIndex)
    {
      if (Parts.Count == 0)
        Parts.Add(new List<Coordinate>());
      List<Coordinate> Part = Parts[Parts.Count - 1];
      int At = aIndex < 0 || aIndex > Part.Count ? Part.Count : aIndex;
      Part.Insert(At, new Coordinate());
      FCurrent = NodeCount - Part.Count + At;
    }

    /// <summary>
    /// The current node.
    /// </summary>
    public Position Position
    {
      get
      {
        Coordinate C = Node();
        return C == null ? null : Position.AtXY(DatumGridTemplate, C.X, C.Y);
      }
      set
      {
        double[] P = value.XY(DatumGridTemplate);
        Coordinate C = Node();
        C.X = P[0];
        C.Y = P[1];
      }
    }

    private Coordinate Node()
    {
      int I = FCurrent;
      foreach (List<Coordinate> Part in Parts)
      {
        if (I >= 0 && I < Part.Count)
          return Part[I];
        I -= Part.Count;
      }
      return null;
    }

    public void GetBoundingBox(ref double MinX, ref double MaxX, ref double MinY, ref double MaxY, ref double MinZ, ref double MaxZ, ref double MinM, ref double MaxM)
    {
      Envelope E = new Envelope();
      foreach (List<Coordinate> Part in Parts)
        foreach (Coordinate C in Part)
          E.ExpandToInclude(C);
      ShapeFile.Box(E, ref MinX, ref MaxX, ref MinY, ref MaxY, ref MinZ, ref MaxZ, ref MinM, ref MaxM);
    }
  }

  /// <summary>
  /// A shapefile read whole on Open. The Select methods choose shapes, and Read hands them out one
  /// by one.
  /// </summary>
  public class ShapeFile
  {
    internal List<Shape> Shapes = new List<Shape>();
    private List<DataRecord> FRecords = new List<DataRecord>();
    private Queue<Shape> FSelected = new Queue<Shape>();
    private Envelope FExtent = new Envelope();
    /// <summary>
    /// The system of the file's x/y; null after Open until the caller sets it.
    /// </summary>
    public Position DatumGridTemplate;

    public void Open(string aFileName, FileMode aMode)
    {
      Close();
      using (NetTopologySuite.IO.Esri.Shapefiles.Readers.ShapefileReader R = Shapefile.OpenRead(aFileName))
      {
        FExtent = R.BoundingBox;
        bool Deleted;
        Feature F;
        while (R.Read(out Deleted, out F))
        {
          Shape S = new Shape();
          S.ShapeID = FRecords.Count + 1;
          S.File = this;
          S.Geometry = F.Geometry;
          for (int i = 0; F.Geometry != null && i < F.Geometry.NumGeometries; i++)
          {
            Geometry G = F.Geometry.GetGeometryN(i);
            Polygon P = G as Polygon;
            if (P == null)
              S.Parts.Add(new List<Coordinate>(G.Coordinates));
            else
            {
              S.Parts.Add(new List<Coordinate>(P.Shell.Coordinates));
              foreach (LinearRing Hole in P.Holes)
                S.Parts.Add(new List<Coordinate>(Hole.Coordinates));
            }
          }
          Shapes.Add(S);
          FRecords.Add(new DataRecord(F.Attributes.GetNames(), F.Attributes.GetValues()));
        }
      }
    }

    public void Close()
    {
      Shapes.Clear();
      FRecords.Clear();
      FSelected.Clear();
      FExtent = new Envelope();
      DatumGridTemplate = null;
    }

    /// <summary>
    /// The file's extent.
    /// </summary>
    public void GetBoundingBox(ref double MinX, ref double MaxX, ref double MinY, ref double MaxY, ref double MinZ, ref double MaxZ, ref double MinM, ref double MaxM)
    {
      Box(FExtent, ref MinX, ref MaxX, ref MinY, ref MaxY, ref MinZ, ref MaxZ, ref MinM, ref MaxM);
    }

    internal static void Box(Envelope E, ref double MinX, ref double MaxX, ref double MinY, ref double MaxY, ref double MinZ, ref double MaxZ, ref double MinM, ref double MaxM)
    {
      bool Empty = E.IsNull;
      MinX = Empty ? 0 : E.MinX;
      MaxX = Empty ? 0 : E.MaxX;
      MinY = Empty ? 0 : E.MinY;
      MaxY = Empty ? 0 : E.MaxY;
      MinZ = 0;
      MaxZ = 0;
      MinM = 0;
      MaxM = 0;
    }

    /// <summary>
    /// Selects the shapes whose polygon holds the position, taken into the file's system.
    /// </summary>
    public void SelectByIsInside(Position aPosition)
    {
      double[] P = aPosition.XY(DatumGridTemplate);
      Point Pt = new Point(P[0], P[1]);
      Select(S => S.Contains(Pt));
    }

    /// <summary>
    /// Selects the shapes whose extent meets the box.
    /// </summary>
    public void SelectByBoundingBoxAndResolution(double MinX, double MaxX, double MinY, double MaxY, double Resolution)
    {
      Envelope Box = new Envelope(MinX, MaxX, MinY, MaxY);
      Select(S => S.EnvelopeInternal.Intersects(Box));
    }

    private void Select(Predicate<Geometry> aTest)
    {
      FSelected.Clear();
      foreach (Shape S in Shapes)
        if (S.Geometry != null && aTest(S.Geometry))
          FSelected.Enqueue(S);
    }

    /// <summary>
    /// The next selected shape, then null.
    /// </summary>
    public Shape Read()
    {
      return FSelected.Count > 0 ? FSelected.Dequeue() : null;
    }

    public DataRecord GetAttribute(int aShapeID)
    {
      return FRecords[aShapeID - 1];
    }
  }
}
