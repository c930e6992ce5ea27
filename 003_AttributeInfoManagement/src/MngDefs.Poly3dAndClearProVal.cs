/*
 * Provides two static helpers and a constants holder for MngDefs. IsSelfIntersectingPoly3d
 * explodes a 3D polyline into its segment curves and tests every pair of them for intersections,
 * ignoring only the shared vertex of neighbouring segments and of the first/last pair. ClearProVal
 * works through the caller's transaction: it opens a property set for write and resets each stored
 * value to its definition's default, converted to the property's data type. Define builds the list
 * of DXF class names for three object types on first access and caches it.
 */
using System;
using System.Collections.Generic;

using acAp = Autodesk.AutoCAD.ApplicationServices.Application;
using acBd = Autodesk.AutoCAD.DatabaseServices;
using acGen = Autodesk.AutoCAD.Geometry;
using AttributeInfoManagement.Data;


namespace AttributeInfoManagement
{
    partial class MngDefs
    {
        /// <summary>
        /// 3Dポリラインを分解し、線分同士が交差していないか確認します
        /// </summary>
        /// <param name="poly">確認対象の3Dポリライン</param>
        /// <returns>true:自己交差あり/false:自己交差なし</returns>
        private static bool IsSelfIntersectingPoly3d(acBd.Polyline3d poly)
        {

            // ポリラインの分解
            acBd.DBObjectCollection polyColl = new acBd.DBObjectCollection();
            // Explode fills polyColl with one new curve per segment, in vertex order; the pair
            // loops below rely on that order to recognise adjacent segments by index.
            poly.Explode(polyColl);

            // 同一点に重なっている線分は除いて確認する

            for (int i = 0; i < polyColl.Count; i++)
            {
                // Each exploded curve is disposed after its own comparisons as curveA, so it is
                // still intact whenever it is read earlier as curveB.
                using (var curveA = polyColl[i] as acBd.Curve)
                {
                    // Only pairs with j > i are tested, so each pair is compared once: with n
                    // segments that is n(n-1)/2 IntersectWith calls, e.g. 6 for a four-segment
                    // polyline.
                    for (int j = i + 1; j < polyColl.Count; j++)
                    {
                        var curveB = polyColl[j] as acBd.Curve;
                        {
                            // 相互の線分を比較する

                            // 交点取得結果用コレクション
                            acGen.Point3dCollection interPoints = new acGen.Point3dCollection();

                            // 交点取得
                            curveA.IntersectWith(curveB, acBd.Intersect.OnBothOperands, interPoints, System.IntPtr.Zero, System.IntPtr.Zero);
                            // A point found here is a real crossing or touch unless it is the
                            // vertex joining two consecutive segments, which the next block
                            // filters out.
                            foreach (acGen.Point3d p in interPoints)
                            {
                                // ★★同一点衝突チェック

                                bool isEqualStartEnd = false;
                                // 隣り合う線分
                                if (j == i + 1 || 
                                    // 始点と終点
                                    (i == 0 && j == polyColl.Count - 1))
                                {
                                    // 共通の点かチェック
                                    if (p == curveA.StartPoint || p == curveA.EndPoint)
                                    {
                                        // A point is ignored only when it is an endpoint of both
                                        // curves and the curves are neighbours (j == i + 1), or
                                        // are the first and last segment, which meet at the
                                        // start/end vertex of a closed polyline. Example: in a
                                        // closed square with segments 0 to 3, pairs (0,1) and
                                        // (0,3) meet only at shared corners and are skipped, and
                                        // (0,2) has no intersection, so the method returns false.
                                        isEqualStartEnd =
                                            p == curveB.StartPoint || p == curveB.EndPoint;
                                    }
                                }

                                //同一点に重なっていたらスルーする
                                if (isEqualStartEnd)
                                {
                                    continue;
                                }

                                // Any other intersection ends the search at once. A four-segment
                                // figure-eight whose segments 0 and 2 cross mid-span returns true
                                // here. So does a non-adjacent pair that only touches at a vertex,
                                // because the shared-endpoint exemption applies to neighbours
                                // only.
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached only when every pair had no intersection or met solely at a shared neighbour
            // vertex; a polyline that explodes into zero or one curve also ends here.
            return false;
        }
        
        /// <summary>
        /// 指定したプロパティセットの中身を初期化します
        /// </summary>
        /// <param name="tr"></param>
        /// <param name="proSetDef">セット値の確認に使用</param>
        /// <param name="proSetId">対象となるプロパティセットオブジェクト</param>
        public static void ClearProVal(
            acBd.Transaction tr, Autodesk.Aec.PropertyData.DatabaseServices.PropertySetDefinition proSetDef, acBd.ObjectId proSetId)
        {
            // 属性値を書き込む対象オブジェクトのプロパティセットを取得
            var proSet =
                tr.GetObject(proSetId, acBd.OpenMode.ForWrite)
                as Autodesk.Aec.PropertyData.DatabaseServices.PropertySet;
            // プロパティの数だけ繰り返し
            foreach (Autodesk.Aec.PropertyData.DatabaseServices.PropertySetData proSetData in proSet.PropertySetData)
            {
                // The matching property definition is fetched from proSetDef by the entry's Id.
                // Its DataType selects the reset branch and its DefaultData supplies the value.
                var prodef = proSetDef.Definitions[proSetData.Id];

                // 型を指定して値クリア
                switch (prodef.DataType)
                {
                    case Autodesk.Aec.PropertyData.DataType.Real:

                        // Convert.ToString turns a null default into an empty string, so a missing
                        // or non-numeric default falls back to zero. For example, DefaultData
                        // "1.5" writes 1.5 and null writes 0.
                        if (!double.TryParse(Convert.ToString(prodef.DefaultData), out double resultD))
                        {
                            proSet.SetAt(proSetData.Id, 0d);
                        }
                        else
                        {
                            proSet.SetAt(proSetData.Id, resultD);
                        }
                        break;

                    // AutoIncrement is reset like a plain integer: a default of "3" writes 3, and
                    // an unparsable default writes the zero fallback.
                    case Autodesk.Aec.PropertyData.DataType.Integer:
                    case Autodesk.Aec.PropertyData.DataType.AutoIncrement:

                        if (!int.TryParse(Convert.ToString(prodef.DefaultData), out int resultI))
                        {
                            proSet.SetAt(proSetData.Id, 0d);
                        }
                        else
                        {
                            proSet.SetAt(proSetData.Id, resultI);
                        }
                        break;

                    case Autodesk.Aec.PropertyData.DataType.TrueFalse:

                        // bool.TryParse accepts only "True" or "False" in any letter case;
                        // anything else, including an empty default, writes true.
                        if (!bool.TryParse(Convert.ToString(prodef.DefaultData), out bool resultB))
                        {
                            proSet.SetAt(proSetData.Id, true);
                        }
                        else
                        {
                            proSet.SetAt(proSetData.Id, resultB);
                        }
                        break;

                    default:
                        // Every other data type, text included, receives the default as a string,
                        // so a null default becomes an empty string.
                        proSet.SetAt(proSetData.Id, Convert.ToString(prodef.DefaultData));
                        break;
                }
            }
        }

        /// <summary>
        /// Holds constants and cached lookups that the MngDefs code shares.
        /// </summary>
        internal static class Define
        {
            /// <summary>
            /// プロパティセットが存在しない場合の文字列。XMLにも記載
            /// </summary>
            public const string strNA = "N/A";

            /// <summary>
            /// 図面にプロパティセットを付与できるオブジェクトのクラス名リスト
            /// </summary>
            private static List<string> _DxfNames_SetObjInNw = null;
            public static List<string> DxfNames_SetObjInNw
            {
                get
                {
                    // The list is built on the first read, and the same instance is returned on
                    // every later read, so a change made through one reference is seen by all
                    // callers.
                    if (_DxfNames_SetObjInNw == null)
                    {
                        _DxfNames_SetObjInNw = AssignCondData.GetDxfNames_RxCs(new List<AssignCondData.OBJ_TYPE> {
                            AssignCondData.OBJ_TYPE.Face3d,
                            AssignCondData.OBJ_TYPE.Point,
                            AssignCondData.OBJ_TYPE.Line,
                        });
                    }
                    return _DxfNames_SetObjInNw;
                }
            }
        }
    }
}
