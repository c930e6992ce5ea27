// Stand-in for AutoCAD's drawing files: reads a drawing (an XML file named *.dwg, UTF-8) into the
// in-memory Database and writes it back on QSAVE with its layers, entities, property-set definitions and
// property sets.
//
// Format (the outer structure is shared with the Navisworks stand-in, which opens the same files):
//
// <Drawing>
//   <Layers>
//     <Layer Name="0" Locked="false" />                        Locked: true|false (default false)
//   </Layers>
//   <PropertySetDefinitions>
//     <PropertySetDefinition Name="..." AppliesTo="AcDbLine,AcDb3dSolid">
//                                                               AppliesTo: class names, comma-separated;
//                                                               none = applies to every object
//       <Property Name="..." DataType="Text" Automatic="false" Source="" Default="" />
//                                                               DataType: Text|Real|Integer|TrueFalse|AutoIncrement
//                                                               Automatic="true": the value comes from the object;
//                                                               Source is one of オブジェクト ID, オブジェクト タイプ,
//                                                               ハンドル, レイヤ, 色
//                                                               Default: the value of a new property set
//     </PropertySetDefinition>
//   </PropertySetDefinitions>
//   <Entities>
//     <Entity Handle="1A2" Type="LINE" Layer="0" Visible="true" Color="BYLAYER" ...geometry... >
//       <PropertySet Definition="...">                          one per property set on the entity
//         <Value Property="...">text of the value</Value>       invariant culture; automatic properties
//       </PropertySet>                                          are written for readers and ignored on load
//     </Entity>
//   </Entities>
// </Drawing>
//
// Handle: hexadecimal, unique. Type: the DXF name. Color: the value of the automatic property 色.
// Geometry attributes (a point is "x,y,z", a point list is points separated by spaces; segments are straight):
//   LINE                                Start, End
//   LWPOLYLINE                          Vertices, Flags (DXF group 70: 1 = closed)
//   POLYLINE                            Vertices, Flags (1 = closed, 8 = 3D polyline; without 8 a 2D polyline)
//   INSERT                              Name, Position, Rotation (degrees), Min, Max (optional: the block's extents)
//   POINT                               Position
//   3DFACE                              Vertices
//   3DSOLID                             Min, Max (a box: its extents, volume and centroid)
//   SURFACE, EXTRUDEDSURFACE, LOFTEDSURFACE, PLANESURFACE, REVOLVEDSURFACE, SWEPTSURFACE
//                                       Min, Max, SurfaceType (optional; default the class name)
//   AECC_TIN_SURFACE                    Min, Max
// Visible: true|false (default true). An entity's attributes are written back as they were read, with its
// current layer and visibility.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Aec.PropertyData;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// 図面ファイルの読み書き
    /// </summary>
    internal static class DrawingFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// 名前のない空の図面(レイヤ 0 だけ)
        /// </summary>
        internal static Database CreateEmpty()
        {
            Database db = new Database(null);
            db.GetLayer("0");
            return db;
        }

        internal static Database Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root == null || root.Name != "Drawing") throw new FormatException("図面ファイルではありません: " + path);
            Database db = new Database(path);

            // 図形のハンドルを先に入れ、他のオブジェクトにはその後のハンドルを振る
            foreach (XElement x in Children(root, "Entities", "Entity"))
            {
                db.Entities.Add(db.Add(ReadEntity(x), Convert.ToInt64((string)x.Attribute("Handle"), 16)));
            }
            db.GetLayer("0");
            foreach (XElement x in Children(root, "Layers", "Layer"))
            {
                db.GetLayer((string)x.Attribute("Name")).IsLocked = Bool(x, "Locked");
            }
            foreach (Entity ent in db.Entities) db.GetLayer(ent.Layer);

            DictionaryPropertySetDefinitions dict = new DictionaryPropertySetDefinitions(db);
            foreach (XElement x in Children(root, "PropertySetDefinitions", "PropertySetDefinition"))
            {
                PropertySetDefinition def = new PropertySetDefinition();
                StringCollection appliesTo = new StringCollection();
                appliesTo.AddRange(((string)x.Attribute("AppliesTo") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray());
                def.SetAppliesToFilter(appliesTo, false);
                foreach (XElement p in x.Elements("Property"))
                {
                    PropertyDefinition pd = new PropertyDefinition
                    {
                        Name = (string)p.Attribute("Name"),
                        DataType = (DataType)Enum.Parse(typeof(DataType), (string)p.Attribute("DataType") ?? "Text", true),
                    };
                    string strDefault = (string)p.Attribute("Default");
                    pd.DefaultData = string.IsNullOrEmpty(strDefault) ? null : pd.Convert(strDefault);
                    if (Bool(p, "Automatic")) pd.SetAutomaticData("", (string)p.Attribute("Source") ?? "");
                    def.Definitions.Add(pd);
                }
                dict.AddNewRecord((string)x.Attribute("Name"), def);
            }

            foreach (Entity ent in db.Entities)
            {
                foreach (XElement x in ent.Source.Elements("PropertySet"))
                {
                    PropertySetDefinition def = db.PropertySetDefinitions.First(d => d.Name == (string)x.Attribute("Definition"));
                    PropertySet set = db.Add(new PropertySet(def, ent));
                    ent.PropertySets.Add(set);
                    foreach (XElement v in x.Elements("Value"))
                    {
                        int id = def.Definitions.IndexOf((string)v.Attribute("Property"));
                        if (id >= 0) set.SetAt(id, v.Value);
                    }
                }
            }
            return db;
        }

        private static IEnumerable<XElement> Children(XElement root, string group, string name)
            => root.Element(group)?.Elements(name) ?? Enumerable.Empty<XElement>();

        private static bool Bool(XElement x, string name) => bool.TryParse((string)x.Attribute(name), out bool b) && b;

        private static Point3d Point(XElement x, string name)
            => ParsePoint((string)x.Attribute(name) ?? throw new FormatException($"{x.Attribute("Handle")}: {name} がありません。"));

        private static List<Point3d> Points(XElement x, string name)
            => ((string)x.Attribute(name) ?? "").Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToList();

        private static Point3d ParsePoint(string text)
        {
            double[] c = text.Split(',').Select(s => double.Parse(s, Inv)).ToArray();
            return new Point3d(c[0], c[1], c.Length > 2 ? c[2] : 0);
        }

        private static Entity ReadEntity(XElement x)
        {
            string strType = (string)x.Attribute("Type");
            int nFlags = (int?)x.Attribute("Flags") ?? 0;
            Type type = RXClass.EntityType(strType, nFlags) ?? throw new FormatException("未対応のエンティティ タイプ: " + strType);
            Entity ent = (Entity)Activator.CreateInstance(type, true);
            ent.Source = x;
            ent.Layer = (string)x.Attribute("Layer") ?? "0";
            ent.ColorName = (string)x.Attribute("Color") ?? ent.ColorName;
            ent.Visible = x.Attribute("Visible") == null || Bool(x, "Visible");
            switch (ent)
            {
                case Line line:
                    line.Points = new List<Point3d> { Point(x, "Start"), Point(x, "End") };
                    break;
                case Curve curve:
                    curve.Flags = nFlags;
                    curve.Points = Points(x, "Vertices");
                    break;
                case BlockReference blk:
                    blk.Name = (string)x.Attribute("Name") ?? "";
                    blk.Position = Point(x, "Position");
                    blk.Rotation = double.Parse((string)x.Attribute("Rotation") ?? "0", Inv) * Math.PI / 180;
                    blk.Points = x.Attribute("Min") != null ? new List<Point3d> { Point(x, "Min"), Point(x, "Max") } : new List<Point3d> { blk.Position };
                    break;
                case DBPoint pt:
                    pt.Points = new List<Point3d> { Point(x, "Position") };
                    break;
                case Face face:
                    face.Points = Points(x, "Vertices");
                    break;
                default:
                    ent.Points = new List<Point3d> { Point(x, "Min"), Point(x, "Max") };
                    if (ent is Surface surf) surf.SurfaceType = (string)x.Attribute("SurfaceType");
                    break;
            }
            return ent;
        }

        private static string Text(object value)
        {
            if (value is double d) return d.ToString("R", Inv);
            return Convert.ToString(value, Inv);
        }

        internal static void Save(Database db, string path)
        {
            XElement layers = new XElement("Layers",
                db.Layers.Records.Where(l => !l.IsErased).Select(l => new XElement("Layer",
                    new XAttribute("Name", l.Name), new XAttribute("Locked", l.IsLocked))));

            XElement defs = new XElement("PropertySetDefinitions",
                db.PropertySetDefinitions.Where(d => !d.IsErased).Select(d => new XElement("PropertySetDefinition",
                    new XAttribute("Name", d.Name),
                    d.AppliesToFilter.Count > 0 ? new XAttribute("AppliesTo", string.Join(",", d.AppliesToFilter.Cast<string>())) : null,
                    d.Definitions.Select(p => new XElement("Property",
                        new XAttribute("Name", p.Name ?? ""),
                        new XAttribute("DataType", p.DataType),
                        new XAttribute("Automatic", p.Automatic),
                        new XAttribute("Source", p.Source),
                        new XAttribute("Default", p.DefaultData == null ? "" : Text(p.DefaultData)))))));

            XElement entities = new XElement("Entities");
            foreach (Entity ent in db.Entities.Where(e => !e.IsErased))
            {
                XElement x = new XElement("Entity", ent.Source.Attributes());
                x.SetAttributeValue("Layer", ent.Layer);
                x.SetAttributeValue("Visible", ent.Visible);
                foreach (PropertySet set in ent.PropertySets.Where(s => !s.IsErased && !s.Definition.IsErased))
                {
                    PropertyDefinitionCollection pds = set.Definition.Definitions;
                    x.Add(new XElement("PropertySet", new XAttribute("Definition", set.Definition.Name),
                        Enumerable.Range(0, pds.Count).Select(i => (name: pds[i].Name, value: set.GetValue(i)))
                            .Where(v => v.value != null)
                            .Select(v => new XElement("Value", new XAttribute("Property", v.name), Text(v.value)))));
                }
                entities.Add(x);
            }

            new XDocument(new XElement("Drawing", layers, defs, entities)).Save(path);
        }
    }
}
