// Stand-in for Navisworks: reading and writing files.
//
// Opening a drawing (XML, root <Drawing>, written by the AutoCAD stand-in) gives one Model: its root item is the file
// (DisplayName = file name) and each <Entity> is a child item (DisplayName = ClassDisplayName = Type) with categories
//   "Item"  (LcOaNode): LcOaSceneBaseUserName = Type, LcOaSceneBaseClassUserName = the class name Navisworks gives the
//                       Type (LINE 線分, LWPOLYLINE ポリライン, POINT 点, 3DSOLID 3D ソリッド, 3DFACE 3Ｄ 面, INSERT Insert,
//                       AECC_TIN_SURFACE Tin Surface; any other Type as it is), LcOaNodeLayer = Layer,
//                       LcOaNodeSourceFile = drawing file name;
//   "エンティティハンドル" (LcOaEntityHandle): LcOaNat64AttributeValue "値" = Handle;
//   one category per <PropertySet Definition="D"> (Name = DisplayName = D), one property per <Value Property="P">
//   (Name = DisplayName = P, the text as a display string).
//
// Saving writes the stand-in's document file (root <NavisworksDocument>), which opening reads back:
//   <Model FileName="..."> <Item DisplayName ClassDisplayName> <Category Name DisplayName>
//     <Property Name DisplayName>text</Property> </Category> <Link Name URL Category CategoryInternalName/> <Item>... </Item>
//   <Task DisplayName TaskType PlannedStart PlannedEnd ActualStart ActualEnd> <Attached Path="model/child/child..."/> </Task>
//   <TaskType DisplayName StartMode StartAppearance EndMode EndAppearance/> <Appearance DisplayName R G B Transparency/>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Navisworks.Api.Timeliner;

namespace Autodesk.Navisworks.Api.Data
{
    /// <summary>
    /// 図面ファイルとドキュメントファイルの読み書き
    /// </summary>
    public static class DocumentFile
    {
        /// <summary>
        /// 図面またはドキュメントファイルを読む
        /// </summary>
        internal static List<Model> Read(string path, out DocumentTimeliner timeliner)
        {
            XElement root = XDocument.Load(path).Root;
            timeliner = new DocumentTimeliner();
            if (root.Name == "Drawing") return new List<Model> { ReadDrawing(root, path) };
            if (root.Name != "NavisworksDocument") throw new FormatException(path + ": <Drawing> でも <NavisworksDocument> でもありません。");

            var models = root.Elements("Model").Select(m => new Model((string)m.Attribute("FileName"), ReadItem(m.Element("Item"), null))).ToList();
            foreach (XElement t in root.Elements("Task"))
            {
                var task = new TimelinerTask
                {
                    DisplayName = (string)t.Attribute("DisplayName"),
                    SimulationTaskTypeName = (string)t.Attribute("TaskType"),
                    PlannedStartDate = ReadDate(t, "PlannedStart"),
                    PlannedEndDate = ReadDate(t, "PlannedEnd"),
                    ActualStartDate = ReadDate(t, "ActualStart"),
                    ActualEndDate = ReadDate(t, "ActualEnd"),
                };
                task.Selection.CopyFrom(t.Elements("Attached").Select(a => FindByPath(models, (string)a.Attribute("Path"))));
                timeliner.TaskAddCopy(task);
            }
            foreach (XElement t in root.Elements("TaskType"))
            {
                var taskType = new SimulationTaskType { DisplayName = (string)t.Attribute("DisplayName") };
                taskType.StartStatus.AppearanceMode = (SimulationAppearanceMode)Enum.Parse(typeof(SimulationAppearanceMode), (string)t.Attribute("StartMode"));
                taskType.StartStatus.SimulationAppearanceName = (string)t.Attribute("StartAppearance");
                taskType.EndStatus.AppearanceMode = (SimulationAppearanceMode)Enum.Parse(typeof(SimulationAppearanceMode), (string)t.Attribute("EndMode"));
                taskType.EndStatus.SimulationAppearanceName = (string)t.Attribute("EndAppearance");
                timeliner.SimulationTaskTypeAddCopy(taskType);
            }
            foreach (XElement a in root.Elements("Appearance"))
                timeliner.SimulationAppearanceAddCopy(new SimulationAppearance
                {
                    DisplayName = (string)a.Attribute("DisplayName"),
                    Color = new Color((double)a.Attribute("R"), (double)a.Attribute("G"), (double)a.Attribute("B")),
                    Transparency = (double)a.Attribute("Transparency"),
                });
            return models;
        }

        private static Model ReadDrawing(XElement drawing, string path)
        {
            string strFileName = Path.GetFileName(path);
            var root = new ModelItem(null, strFileName, "ファイル");
            AddItemCategory(root, strFileName, "ファイル", null, strFileName);
            foreach (XElement e in drawing.Elements("Entities").Elements("Entity"))
            {
                string strType = (string)e.Attribute("Type");
                var item = new ModelItem(root, strType, strType);
                AddItemCategory(item, strType, DictTypeAndClassName.TryGetValue(strType, out string strClass) ? strClass : strType, (string)e.Attribute("Layer"), strFileName);
                var handle = new PropertyCategory("LcOaEntityHandle", "エンティティハンドル");
                handle.Add(new DataProperty("LcOaNat64AttributeValue", "値", VariantData.FromDisplayString((string)e.Attribute("Handle"))));
                item.PropertyCategories.List.Add(handle);
                foreach (XElement ps in e.Elements("PropertySet"))
                {
                    string strDef = (string)ps.Attribute("Definition");
                    var category = new PropertyCategory(strDef, strDef);
                    foreach (XElement v in ps.Elements("Value"))
                    {
                        string strPro = (string)v.Attribute("Property");
                        category.Add(new DataProperty(strPro, strPro, VariantData.FromDisplayString(v.Value)));
                    }
                    item.PropertyCategories.List.Add(category);
                }
            }
            return new Model(Path.GetFullPath(path), root);
        }

        /// <summary>
        /// DXF名と、Navisworksがそのオブジェクトに示すクラス名（ないものはDXF名のまま）
        /// </summary>
        private static readonly Dictionary<string, string> DictTypeAndClassName = new Dictionary<string, string>
        {
            ["LINE"] = "線分", ["LWPOLYLINE"] = "ポリライン", ["POINT"] = "点", ["3DSOLID"] = "3D ソリッド",
            ["3DFACE"] = "3Ｄ 面", ["INSERT"] = "Insert", ["AECC_TIN_SURFACE"] = "Tin Surface",
        };

        private static void AddItemCategory(ModelItem item, string name, string type, string layer, string sourceFile)
        {
            var category = new PropertyCategory(PropertyCategoryNames.Item, "Item");
            category.Add(new DataProperty("LcOaSceneBaseUserName", "名前", VariantData.FromDisplayString(name)));
            category.Add(new DataProperty(DataPropertyNames.ItemType, "タイプ", VariantData.FromDisplayString(type)));
            if (layer != null) category.Add(new DataProperty("LcOaNodeLayer", "画層", VariantData.FromDisplayString(layer)));
            category.Add(new DataProperty("LcOaNodeSourceFile", "ソース ファイル名", VariantData.FromDisplayString(sourceFile)));
            item.PropertyCategories.List.Add(category);
        }

        private static ModelItem ReadItem(XElement e, ModelItem parent)
        {
            var item = new ModelItem(parent, (string)e.Attribute("DisplayName"), (string)e.Attribute("ClassDisplayName"));
            foreach (XElement c in e.Elements("Category"))
            {
                var category = new PropertyCategory((string)c.Attribute("Name"), (string)c.Attribute("DisplayName"));
                foreach (XElement p in c.Elements("Property"))
                    category.Add(new DataProperty((string)p.Attribute("Name"), (string)p.Attribute("DisplayName"), VariantData.FromDisplayString(p.Value)));
                item.PropertyCategories.List.Add(category);
            }
            item.SetLinks(e.Elements("Link").Select(l => new Hyperlink((string)l.Attribute("Name"), (string)l.Attribute("URL"),
                (string)l.Attribute("Category"), (string)l.Attribute("CategoryInternalName"))));
            foreach (XElement child in e.Elements("Item")) ReadItem(child, item);
            return item;
        }

        private static DateTime? ReadDate(XElement e, string name)
            => e.Attribute(name) == null ? (DateTime?)null : DateTime.Parse((string)e.Attribute(name), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        private static ModelItem FindByPath(List<Model> models, string path)
        {
            int[] indexes = path.Split('/').Select(int.Parse).ToArray();
            ModelItem item = models[indexes[0]].RootItem;
            foreach (int i in indexes.Skip(1)) item = item.Children.ElementAt(i);
            return item;
        }

        /// <summary>
        /// ドキュメント（モデル、リンク、TimeLiner のタスク）を書く
        /// </summary>
        internal static void Write(Document doc, string path)
        {
            var dictItemAndPath = new Dictionary<ModelItem, string>();
            // Overridden colours and transparency in each item's Geometry are not written, so they
            // are gone after reopening, unlike a saved Navisworks file, which keeps its permanent
            // colour and transparency overrides.
            var root = new XElement("NavisworksDocument",
                doc.Models.Select((m, i) => new XElement("Model", new XAttribute("FileName", m.FileName), WriteItem(m.RootItem, i.ToString(), dictItemAndPath))),
                doc.Timeliner.Tasks.Select(t => new XElement("Task",
                    new XAttribute("DisplayName", t.DisplayName ?? ""),
                    new XAttribute("TaskType", t.SimulationTaskTypeName ?? ""),
                    WriteDate("PlannedStart", t.PlannedStartDate), WriteDate("PlannedEnd", t.PlannedEndDate),
                    WriteDate("ActualStart", t.ActualStartDate), WriteDate("ActualEnd", t.ActualEndDate),
                    t.Selection.ExplicitSelection.Where(dictItemAndPath.ContainsKey)
                        .Select(i => new XElement("Attached", new XAttribute("Path", dictItemAndPath[i]))))),
                doc.Timeliner.SimulationTaskTypes.Select(t => new XElement("TaskType",
                    new XAttribute("DisplayName", t.DisplayName ?? ""),
                    new XAttribute("StartMode", t.StartStatus.AppearanceMode), new XAttribute("StartAppearance", t.StartStatus.SimulationAppearanceName ?? ""),
                    new XAttribute("EndMode", t.EndStatus.AppearanceMode), new XAttribute("EndAppearance", t.EndStatus.SimulationAppearanceName ?? ""))),
                doc.Timeliner.SimulationAppearances.Select(a => new XElement("Appearance",
                    new XAttribute("DisplayName", a.DisplayName ?? ""),
                    new XAttribute("R", a.Color.R), new XAttribute("G", a.Color.G), new XAttribute("B", a.Color.B),
                    new XAttribute("Transparency", a.Transparency))));
            new XDocument(root).Save(path);
        }

        private static XElement WriteItem(ModelItem item, string itemPath, Dictionary<ModelItem, string> dictItemAndPath)
        {
            dictItemAndPath[item] = itemPath;
            return new XElement("Item",
                new XAttribute("DisplayName", item.DisplayName ?? ""),
                new XAttribute("ClassDisplayName", item.ClassDisplayName ?? ""),
                item.PropertyCategories.Where(c => c.Name != ModelItem.strLinkCategoryName).Select(c => new XElement("Category",
                    new XAttribute("Name", c.Name), new XAttribute("DisplayName", c.DisplayName),
                    c.Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Name), new XAttribute("DisplayName", p.DisplayName), p.Value.ToDisplayString())))),
                item.Links.Select(l => new XElement("Link", new XAttribute("Name", l.Name ?? ""), new XAttribute("URL", l.URL ?? ""),
                    new XAttribute("Category", l.Category ?? ""), new XAttribute("CategoryInternalName", l.CategoryInternalName ?? ""))),
                item.Children.Select((c, i) => WriteItem(c, itemPath + "/" + i, dictItemAndPath)));
        }

        private static XAttribute WriteDate(string name, DateTime? date)
            => date == null ? null : new XAttribute(name, date.Value.ToString("o", CultureInfo.InvariantCulture));
    }
}
