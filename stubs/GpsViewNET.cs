// Stand-in for the GpsViewNET map control, a renderer that can't be had here. A plain control
// written from the project's calls alone: layers of draw objects, a view (centre, zoom in screen
// pixels per metre, rotation with the heading up), outlines of shapes and rectangles, and a click
// turned into a WGS 84 position. No raster maps and no labels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GpsShapeNET;
using GpsToolsNET;
using NetTopologySuite.Geometries;

namespace GpsViewNET
{
  public delegate void OnMouseDown(MouseButtons Button, short Shift, Position objPosition, Point objPoint);
  public delegate void OnObjectDown(MouseButtons Button, short Shift, Position objPosition, Point objPoint, IDrawObject objDrawObject);

  /// <summary>
  /// A pixel of the map.
  /// </summary>
  public class Point
  {
    public readonly int X;
    public readonly int Y;

    public Point(int aX, int aY)
    {
      X = aX;
      Y = aY;
    }
  }

  public interface IDrawObject
  {
    int ID { get; set; }
  }

  public class Pen
  {
    public short Width = 1;
    public short Red;
    public short Green;
    public short Blue;
  }

  public class Brush
  {
    public short Green;
    public bool Transparent = true;
  }

  /// <summary>
  /// Width and Height in pixels, centred on Position.
  /// </summary>
  public class Rectangle : IDrawObject
  {
    public int Width;
    public int Height;
    public Pen Pen = new Pen();
    public Position Position;
    public int ID { get; set; }
  }

  public class MapShape : IDrawObject
  {
    public Pen Border = new Pen();
    public Brush Background = new Brush();
    public object NodeTemplate;
    internal Shape Shape;
    public int ID { get; set; }
  }

  public class MapShapeFile : IDrawObject
  {
    public int Resolution;
    public Brush Background = new Brush();
    internal ShapeFile File;
    public int ID { get; set; }
  }

  /// <summary>
  /// A disabled layer is neither drawn nor hit.
  /// </summary>
  public class Layer
  {
    public string Name;
    public bool Enabled = true;
    internal List<IDrawObject> Objects = new List<IDrawObject>();
    internal Layers Owner;

    /// <summary>
    /// Removes all objects of the layer.
    /// </summary>
    public void Clear()
    {
      Objects.Clear();
    }

    /// <summary>
    /// Removes the layer from its map; when it was active, the first layer becomes active.
    /// </summary>
    public void Delete()
    {
      Owner.Items.Remove(this);
      if (Owner.Active == this)
        Owner.Active = Owner.Items.Count > 0 ? Owner.Items[0] : null;
    }
  }

  public class Layers
  {
    internal List<Layer> Items = new List<Layer>();
    internal Layer Active;

    public int Count
    {
      get { return Items.Count; }
    }

    /// <summary>
    /// 1-based.
    /// </summary>
    public Layer GetByIndex(int aIndex)
    {
      return Items[aIndex - 1];
    }

    public Layer GetByName(string aName)
    {
      return Items.Find(L => L.Name == aName);
    }
  }

  public class Map : Control
  {
    private const double MetresPerDegree = 6371008.8 * Math.PI / 180;
    public readonly Layers Layers = new Layers();
    public double Rotation;
    private Position FCenter;
    private double FZoom = 1;
    private string FMapData = "";

    public new event GpsViewNET.OnMouseDown OnMouseDown;
    public event GpsViewNET.OnObjectDown OnObjectDown;

    public Map()
    {
      BackColor = Color.White;
      DoubleBuffered = true;
      ActiveLayer("_main");
      MouseDown += Map_MouseDown;
    }

    /// <summary>
    /// Makes the named layer active, adding it at the end when absent.
    /// </summary>
    public void ActiveLayer(string aName)
    {
      Layer L = Layers.GetByName(aName);
      if (L == null)
      {
        L = new Layer();
        L.Name = aName;
        L.Owner = Layers;
        Layers.Items.Add(L);
      }
      Layers.Active = L;
    }

    /// <summary>
    /// The centre of the view; null until set or until the first shape file is fitted.
    /// </summary>
    public Position Position
    {
      get { return FCenter; }
      set { FCenter = value == null ? null : Position.AtXY(null, value.XY(null)[0], value.XY(null)[1]); }
    }

    /// <summary>
    /// Screen pixels per metre; 0 or less is ignored.
    /// </summary>
    public double Zoom
    {
      get { return FZoom; }
      set
      {
        if (value > 0)
          FZoom = value;
      }
    }

    /// <summary>
    /// The name of the active map sheet.
    /// </summary>
    public string MapData
    {
      get { return FMapData; }
    }

    public void ActiveMapData(string aName)
    {
      FMapData = aName;
      Invalidate();
    }

    private T Add<T>(T aObject) where T : IDrawObject
    {
      Layers.Active.Objects.Add(aObject);
      return aObject;
    }

    public Rectangle NewRectangle()
    {
      return Add(new Rectangle());
    }

    public MapShape NewMapShape(Shape aShape)
    {
      MapShape Result = new MapShape();
      Result.Shape = aShape;
      return Add(Result);
    }

    /// <summary>
    /// The first shape file added to a map with no centre yet sets the view to fit it.
    /// </summary>
    public MapShapeFile NewMapShapeFile(ShapeFile aShapeFile)
    {
      MapShapeFile Result = new MapShapeFile();
      Result.File = aShapeFile;
      if (FCenter == null)
      {
        double[] B = new double[8];
        aShapeFile.GetBoundingBox(ref B[0], ref B[1], ref B[2], ref B[3], ref B[4], ref B[5], ref B[6], ref B[7]);
        ZoomByBoundingBox(B[0], B[1], B[2], B[3], aShapeFile.DatumGridTemplate);
      }
      return Add(Result);
    }

    public IDrawObject GetByID(int aID)
    {
      foreach (Layer L in Layers.Items)
        foreach (IDrawObject O in L.Objects)
          if (O.ID == aID)
            return O;
      return null;
    }

    public void Delete(IDrawObject aObject)
    {
      foreach (Layer L in Layers.Items)
        L.Objects.Remove(aObject);
    }

    /// <summary>
    /// Centres the view on the box, given in aTemplate's system, and zooms so that it fits.
    /// </summary>
    public void ZoomByBoundingBox(double aMinX, double aMaxX, double aMinY, double aMaxY, Position aTemplate)
    {
      double[] A = Position.AtXY(aTemplate, aMinX, aMinY).XY(null);
      double[] B = Position.AtXY(aTemplate, aMaxX, aMaxY).XY(null);
      FCenter = Position.AtXY(aTemplate, (aMinX + aMaxX) / 2, (aMinY + aMaxY) / 2);
      double W = Math.Abs(B[0] - A[0]) * MetresPerDegree * Math.Cos(FCenter.XY(null)[1] * Math.PI / 180);
      double H = Math.Abs(B[1] - A[1]) * MetresPerDegree;
      Zoom = Math.Min(W > 0 ? Width / W : double.MaxValue, H > 0 ? Height / H : double.MaxValue);
    }

    public new void Update()
    {
      Invalidate();
      base.Update();
    }

    /// <summary>
    /// Screen pixel of a WGS 84 longitude and latitude.
    /// </summary>
    private PointF ToScreen(double[] aLonLat)
    {
      double[] C = FCenter.XY(null);
      double E = (aLonLat[0] - C[0]) * MetresPerDegree * Math.Cos(C[1] * Math.PI / 180);
      double N = (aLonLat[1] - C[1]) * MetresPerDegree;
      double R = Rotation * Math.PI / 180;
      double X = E * Math.Cos(R) - N * Math.Sin(R);
      double Y = E * Math.Sin(R) + N * Math.Cos(R);
      return new PointF((float)(Width / 2.0 + X * FZoom), (float)(Height / 2.0 - Y * FZoom));
    }

    private Position ToPosition(int aX, int aY)
    {
      double[] C = FCenter.XY(null);
      double X = (aX - Width / 2.0) / FZoom;
      double Y = (Height / 2.0 - aY) / FZoom;
      double R = Rotation * Math.PI / 180;
      double E = X * Math.Cos(R) + Y * Math.Sin(R);
      double N = -X * Math.Sin(R) + Y * Math.Cos(R);
      return Position.AtXY(null, C[0] + E / (MetresPerDegree * Math.Cos(C[1] * Math.PI / 180)), C[1] + N / MetresPerDegree);
    }

    private PointF[] ToScreen(Shape aShape, List<Coordinate> aPart)
    {
      PointF[] Result = new PointF[aPart.Count];
      for (int i = 0; i < aPart.Count; i++)
        Result[i] = ToScreen(Position.AtXY(aShape.DatumGridTemplate, aPart[i].X, aPart[i].Y).XY(null));
      return Result;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (FCenter != null)
        foreach (Layer L in Layers.Items)
          if (L.Enabled)
            foreach (IDrawObject O in L.Objects)
            {
              MapShapeFile F = O as MapShapeFile;
              MapShape S = O as MapShape;
              Rectangle R = O as Rectangle;
              if (F != null)
                foreach (Shape Sh in F.File.Shapes)
                  Draw(e.Graphics, Sh, new Pen());
              if (S != null)
                Draw(e.Graphics, S.Shape, S.Border);
              if (R != null && R.Position != null)
                using (System.Drawing.Pen P = DrawingPen(R.Pen))
                {
                  PointF C = ToScreen(R.Position.XY(null));
                  e.Graphics.DrawRectangle(P, C.X - R.Width / 2f, C.Y - R.Height / 2f, R.Width, R.Height);
                }
            }
      e.Graphics.DrawString(FMapData, Font, Brushes.Black, 2, 20);
    }

    private void Draw(Graphics G, Shape aShape, Pen aPen)
    {
      using (System.Drawing.Pen P = DrawingPen(aPen))
        foreach (List<Coordinate> Part in aShape.Parts)
          if (Part.Count > 1)
            G.DrawLines(P, ToScreen(aShape, Part));
    }

    private static System.Drawing.Pen DrawingPen(Pen aPen)
    {
      return new System.Drawing.Pen(Color.FromArgb(aPen.Red, aPen.Green, aPen.Blue), aPen.Width);
    }

    /// <summary>
    /// A click on a map shape of an enabled layer raises OnObjectDown, elsewhere OnMouseDown.
    /// </summary>
    private void Map_MouseDown(object sender, MouseEventArgs e)
    {
      Position P = FCenter == null ? null : ToPosition(e.X, e.Y);
      Point Pt = new Point(e.X, e.Y);
      short Shift = (short)((int)ModifierKeys >> 16);
      MapShape Hit = FCenter == null ? null : HitShape(e.X, e.Y);
      if (Hit != null)
      {
        if (OnObjectDown != null)
          OnObjectDown(e.Button, Shift, P, Pt, Hit);
      }
      else if (OnMouseDown != null)
        OnMouseDown(e.Button, Shift, P, Pt);
    }

    /// <summary>
    /// The topmost map shape with a line or node within 5 pixels of the point.
    /// </summary>
    private MapShape HitShape(int aX, int aY)
    {
      MapShape Result = null;
      foreach (Layer L in Layers.Items)
        if (L.Enabled)
          foreach (IDrawObject O in L.Objects)
          {
            MapShape S = O as MapShape;
            if (S != null)
              foreach (List<Coordinate> Part in S.Shape.Parts)
              {
                PointF[] P = ToScreen(S.Shape, Part);
                for (int i = 0; i < P.Length; i++)
                  if (Near(P[Math.Max(0, i - 1)], P[i], aX, aY))
                    Result = S;
              }
          }
      return Result;
    }

    private static bool Near(PointF A, PointF B, int aX, int aY)
    {
      double DX = B.X - A.X;
      double DY = B.Y - A.Y;
      double L = DX * DX + DY * DY;
      double T = L == 0 ? 0 : Math.Max(0, Math.Min(1, ((aX - A.X) * DX + (aY - A.Y) * DY) / L));
      double EX = A.X + T * DX - aX;
      double EY = A.Y + T * DY - aY;
      return EX * EX + EY * EY <= 25;
    }
  }
}
