/*
 * Builds and parses the names that link template groups to Navisworks property sets, and the keys
 * that identify drawing objects, and wraps a few document and selection queries. A property set
 * name joins a group name, the XmlData ProSetDef delimiter, and either the fixed key-list suffix
 * or a key-list property name; GetLstProName and GetTargetGrpFromCheckSheet take such names apart
 * again. An object key joins the source file name and the entity handle with the ObjKey delimiter;
 * the string overload of GetFileNameAndHandle splits it back, and GetObjs matches the resulting
 * pairs against the model's handle-bearing items.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api;
using AttributeInfoViewer.Data;

namespace AttributeInfoViewer
{
    /// <summary>
    /// 共通処理クラス（プロパティセット名の規則とNavisworksのドキュメント・オブジェクト）
    /// </summary>
    public static partial class Common
    {
        /// <summary>
        /// 図面のオブジェクトが持つプロパティの名前
        /// </summary>
        private static class NwDefine
        {
            /// <summary>エンティティハンドルのカテゴリ名</summary>
            public const string strHandleCategory = "LcOaEntityHandle";
            /// <summary>エンティティハンドルのプロパティ名</summary>
            public const string strHandleProperty = "LcOaNat64AttributeValue";
            /// <summary>ソースファイル名のプロパティ名（カテゴリ「Item」）</summary>
            public const string strSourceFileProperty = "LcOaNodeSourceFile";
            /// <summary>キーリストプロパティセット名の末尾</summary>
            public const string strKeyLst = "キーリスト";
        }

        #region プロパティセット名
        /// <summary>
        /// グループのキーリストプロパティセット名（グループ名＋区切り文字＋"キーリスト"）
        /// </summary>
        public static string GetLstProSetName(XmlData xmlData, string strGrpName)
        {
            // Example: group "Pipe" with ProSetDef "|" gives "Pipe|キーリスト".
            return strGrpName + xmlData.Delimiter.ProSetDef + NwDefine.strKeyLst;
        }

        /// <summary>
        /// キーリストプロパティ名の情報プロパティセット名（グループ名＋区切り文字＋キーリストプロパティ名）
        /// </summary>
        public static string GetInfoProSetName(XmlData xmlData, string strGrpName, string strLstProName)
        {
            // Same join as GetLstProSetName, but with the key-list property name in place of the
            // fixed suffix, so GetLstProName can recover that name later.
            return strGrpName + xmlData.Delimiter.ProSetDef + strLstProName;
        }

        /// <summary>
        /// プロパティセット名からグループ名と区切り文字を除いたキーリストプロパティ名。グループのものでなければそのまま
        /// </summary>
        public static string GetLstProName(XmlData xmlData, string strProSetName, string strGrpName)
        {
            string strHead = strGrpName + xmlData.Delimiter.ProSetDef;
            // This is the inverse of GetInfoProSetName: "Pipe|Size" with group "Pipe" gives
            // "Size". A name from another group, or one without the delimiter, comes back
            // unchanged.
            return strProSetName.StartsWith(strHead) ? strProSetName.Substring(strHead.Length) : strProSetName;
        }

        /// <summary>
        /// 確認ファイルのシート名（プロパティセット名）から対象グループ名を取得する（最初の区切り文字の前）
        /// </summary>
        public static bool GetTargetGrpFromCheckSheet(XmlData xmlData, string strSheetName, out string strGrpName, out string strErrMsg)
        {
            strGrpName = "";
            strErrMsg = "";
            int nIdx = string.IsNullOrEmpty(strSheetName) ? -1 : strSheetName.IndexOf(xmlData.Delimiter.ProSetDef);
            // nIdx < 1 rejects both a missing delimiter (-1) and a delimiter at position 0, which
            // would leave an empty group name. A null or empty sheet name is sent here through -1.
            if (nIdx < 1)
            {
                strErrMsg = "確認ファイルのシート名[" + strSheetName + "]から対象グループ名が取得できません。";
                return false;
            }
            // Only the text before the first delimiter is kept, so "Pipe|Size|X" yields "Pipe".
            strGrpName = strSheetName.Substring(0, nIdx);
            return true;
        }

        /// <summary>
        /// キーフラグが2つ以上設定されていないかチェック
        /// </summary>
        public static bool CheckKeyFlagCount(List<TplData> tplDatas, out string strErrMsg)
        {
            strErrMsg = "";
            // An empty list, or one with a single key flag, passes.
            if (tplDatas.Count(t => t.KeyFlag) > 1)
            {
                strErrMsg = "キーフラグが複数のプロパティに設定されています。";
                return false;
            }
            return true;
        }
        #endregion

        #region Navisworksのドキュメント
        /// <summary>
        /// モデルが読み込まれているか
        /// </summary>
        public static bool HasLoadedModel(Document doc)
        {
            // A null document counts as having no model loaded.
            return doc != null && !doc.IsClear;
        }

        /// <summary>
        /// ドキュメントがファイルとして保存されているか
        /// </summary>
        public static bool IsSavedDoc(Document doc)
        {
            // The file must also exist on disk, so a document whose FileName points to a missing
            // file counts as unsaved.
            return doc != null && !string.IsNullOrEmpty(doc.FileName) && File.Exists(doc.FileName);
        }

        /// <summary>
        /// 図面（現在のファイル）のパスとフォルダーパスを取得する
        /// </summary>
        public static bool GetDocPathAndDir(Document doc, out string strDocPath, out string strDocDir, out string strErrMsg)
        {
            // A null document, or one without a current file, gives an empty path and fails below.
            strDocPath = doc?.CurrentFileName ?? "";
            strDocDir = "";
            strErrMsg = "";
            // GetDir also fails when the path has no folder part, for example a bare file name.
            if (string.IsNullOrEmpty(strDocPath) || !GetDir(strDocPath, out strDocDir, out _))
            {
                strErrMsg = "図面ファイルのパスが取得できません。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 図面（現在のファイル）のフォルダーパスとファイル名を取得する
        /// </summary>
        public static bool GetDocDirAndFileName(Document doc, out (string, string) docDirAndFileName, out string strErrMsg)
        {
            docDirAndFileName = ("", "");
            // On failure the error message comes straight from GetDocPathAndDir through the shared
            // out parameter.
            if (!GetDocPathAndDir(doc, out string strDocPath, out string strDocDir, out strErrMsg)) return false;
            docDirAndFileName = (strDocDir, Path.GetFileName(strDocPath));
            return true;
        }
        #endregion

        #region Navisworksのオブジェクト
        /// <summary>
        /// エンティティハンドルを持つオブジェクトか
        /// </summary>
        public static bool HasHandle(ModelItem item)
        {
            // Only items with the entity-handle category can form meaningful object keys, and
            // GetObjs searches only these items.
            return item.PropertyCategories.FindCategoryByName(NwDefine.strHandleCategory) != null;
        }

        /// <summary>
        /// オブジェクトのソースファイル名とハンドル
        /// </summary>
        private static (string strFileName, string strHandle) GetFileNameAndHandle(ModelItem item)
        {
            DataProperty file = item.PropertyCategories.FindPropertyByName(PropertyCategoryNames.Item, NwDefine.strSourceFileProperty);
            DataProperty handle = item.PropertyCategories.FindPropertyByName(NwDefine.strHandleCategory, NwDefine.strHandleProperty);
            // A missing property becomes an empty string rather than null. Only the file-name part
            // of the source path is kept, so same-named files in different folders produce equal
            // keys.
            return (file == null ? "" : Path.GetFileName(file.Value.ToDisplayString()), handle == null ? "" : handle.Value.ToDisplayString());
        }

        /// <summary>
        /// オブジェクトキー（ソースファイル名＋区切り文字＋ハンドル）
        /// </summary>
        public static string GetObjKey(XmlData xmlData, ModelItem item)
        {
            (string strFileName, string strHandle) = GetFileNameAndHandle(item);
            // Example: source "C:\d\a.dwg", handle "1F2" and ObjKey "#" give "a.dwg#1F2".
            return strFileName + xmlData.Delimiter.ObjKey + strHandle;
        }

        /// <summary>
        /// オブジェクトキーをファイル名とハンドルに分ける（最初の区切り文字で分ける）
        /// </summary>
        public static bool GetFileNameAndHandle(XmlData xmlData, string strObjKey, out string strFileName, out string strHandle, out string strErrMsg)
        {
            strFileName = "";
            strHandle = "";
            strErrMsg = "";
            string strDlmtrObjKey = xmlData.Delimiter.ObjKey;
            // The key is split at the first delimiter, so a delimiter inside the handle stays part
            // of the handle, while one inside the file name would cut the name short.
            int nIdx = strObjKey.IndexOf(strDlmtrObjKey);
            if (nIdx < 0)
            {
                strErrMsg = xmlData.CheckItemName.FirstItemName + "[" + strObjKey + "]に区切り文字[" + strDlmtrObjKey + "]が含まれていません。";
                return false;
            }
            // This rejects an empty file name or an empty handle. With "#", both "#1F2" and
            // "a.dwg#" fail here.
            if (nIdx < 1 || strObjKey.Length <= nIdx + strDlmtrObjKey.Length)
            {
                strErrMsg = xmlData.CheckItemName.FirstItemName + "[" + strObjKey + "]の区切り文字[" + strDlmtrObjKey + "]の前後に文字がありません。";
                return false;
            }
            strFileName = strObjKey.Substring(0, nIdx);
            strHandle = strObjKey.Substring(nIdx + strDlmtrObjKey.Length);
            return true;
        }

        /// <summary>
        /// ファイル名とハンドルの組に当たるオブジェクトを取得する
        /// </summary>
        /// <returns>1つ以上取得できたか</returns>
        public static bool GetObjs(Document doc, HashSet<(string, string)> tFileNameAndHandles, out ModelItemCollection objs)
        {
            objs = new ModelItemCollection();
            // Each call walks every descendant of the root items plus the roots themselves.
            // Matching is by tuple value equality on the (file name, handle) pair produced by the
            // private overload, so both parts must match exactly, including case.
            foreach (ModelItem item in doc.Models.RootItemDescendantsAndSelf.Where(i => HasHandle(i)))
            {
                if (tFileNameAndHandles.Contains(GetFileNameAndHandle(item))) objs.Add(item);
            }
            return objs.Count > 0;
        }

        /// <summary>
        /// オブジェクトにズームする（選択されていなければ選択する）
        /// </summary>
        public static void Zoom(Document doc, ModelItem item)
        {
            // The selection is replaced only when the item is not already selected. Zooming on one
            // member of a multi-selection therefore keeps the whole selection and frames all of
            // it.
            if (!doc.CurrentSelection.SelectedItems.Contains(item)) doc.CurrentSelection.CopyFrom(new ModelItemCollection { item });
            doc.ActiveView.FocusOnCurrentSelection();
        }
        #endregion
    }
}
