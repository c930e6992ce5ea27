// Stand-in for AutoCAD (Autodesk.AutoCAD.Geometry): 3D points, extents and point collections, with the
// point equality (within a tolerance) that AutoCAD's geometry uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// 3D の点
    /// </summary>
    public struct Point3d : IEquatable<Point3d>
    {
        /// <summary>
        /// 点を同一とみなす距離
        /// </summary>
        internal const double Tolerance = 1e-10;

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        internal double DistanceTo(Point3d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y) + (Z - p.Z) * (Z - p.Z));

        public bool Equals(Point3d other) => DistanceTo(other) <= Tolerance;
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => 0; // 許容差で等しい点が同じ値になるよう、座標は使わない
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    /// <summary>
    /// 範囲(最小点と最大点)
    /// </summary>
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }

    /// <summary>
    /// 点の集まり
    /// </summary>
    public class Point3dCollection : IEnumerable
    {
        private readonly List<Point3d> Points = new List<Point3d>();

        public Point3dCollection() { }

        public int Count => Points.Count;

        /// <summary>
        /// Add and Contains are internal here, while AutoCAD's Point3dCollection makes both public,
        /// so plug-in code cannot fill or search this collection.
        /// </summary>
        internal void Add(Point3d value) => Points.Add(value);

        internal bool Contains(Point3d value) => Points.Contains(value);

        public IEnumerator GetEnumerator() => Points.GetEnumerator();
    }
}
