// Stand-in for AutoCAD (Autodesk.AutoCAD.EditorInput): the command line (messages go to stdout) and
// "select all" with a selection filter: DXF group codes (0 = type, 8 = layer, others compared by value),
// AutoCAD wildcards in names, the -4 operators <AND <OR <XOR <NOT and the bitwise test "&".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// 入力の結果
    /// </summary>
    public enum PromptStatus
    {
        /// <summary>
        /// Only Error and OK exist in this stub; AutoCAD's PromptStatus also has other members,
        /// such as Cancel and None.
        /// </summary>
        Error = -5002,
        OK = 5100,
    }

    /// <summary>
    /// コマンド ライン
    /// </summary>
    public class Editor
    {
        private readonly Document Doc;

        internal Editor(Document doc) { Doc = doc; }

        /// <summary>
        /// メッセージを出す(標準出力)
        /// </summary>
        public void WriteMessage(string message)
        {
            Console.Write(message);
        }

        /// <summary>
        /// フィルタに合う図形をすべて選ぶ。一つもないとき、フィルタが正しくないときは Error
        /// </summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            Func<Entity, bool> match = filter.Compile();
            List<ObjectId> ids = match == null ? new List<ObjectId>()
                : Doc.Database.Entities.Where(e => !e.IsErased && match(e)).Select(e => e.ObjectId).ToList();
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null)
                : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
    }

    /// <summary>
    /// 選択の結果
    /// </summary>
    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
        {
            Status = status;
            Value = value;
        }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    /// <summary>
    /// 選択セット
    /// </summary>
    public class SelectionSet
    {
        private readonly List<ObjectId> Ids;

        internal SelectionSet(List<ObjectId> ids) { Ids = ids; }

        public ObjectId[] GetObjectIds() => Ids.ToArray();
    }

    /// <summary>
    /// 選択フィルタ：並んだ条件はすべて満たすもの(AND)
    /// </summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] Values;

        public SelectionFilter(TypedValue[] value) { Values = value ?? new TypedValue[0]; }

        /// <summary>
        /// 条件の関数にする。演算子の対応が取れないなど正しくないフィルタは null
        /// </summary>
        internal Func<Entity, bool> Compile()
        {
            int i = 0;
            List<Func<Entity, bool>> conds = Parse(ref i, null);
            if (conds == null) return null;
            return e => conds.All(c => c(e));
        }

        /// <summary>
        /// close (例 "AND>")までの条件を読む。close が null なら最後まで
        /// </summary>
        private List<Func<Entity, bool>> Parse(ref int i, string close)
        {
            List<Func<Entity, bool>> conds = new List<Func<Entity, bool>>();
            while (i < Values.Length)
            {
                TypedValue tv = Values[i++];
                if (tv.TypeCode != (int)DxfCode.Operator)
                {
                    conds.Add(e => IsEqual(e.DxfValue(tv.TypeCode), tv.Value));
                    continue;
                }
                // Only <AND, <OR, <XOR, <NOT, their closers and "&" are accepted; in this stub,
                // AutoCAD's relational operators such as "=", "<" and "!=", and its masked test
                // "&=", make the whole filter null, so SelectAll returns Error instead of testing
                // them.
                string op = Convert.ToString(tv.Value).Trim().ToUpperInvariant();
                if (op == close) return conds;
                if (op.StartsWith("<"))
                {
                    List<Func<Entity, bool>> inner = Parse(ref i, op.Substring(1) + ">");
                    if (inner == null) return null;
                    switch (op)
                    {
                        case "<AND": conds.Add(e => inner.All(c => c(e))); break;
                        case "<OR": conds.Add(e => inner.Any(c => c(e))); break;
                        case "<XOR" when inner.Count == 2: conds.Add(e => inner[0](e) ^ inner[1](e)); break;
                        case "<NOT" when inner.Count == 1: conds.Add(e => !inner[0](e)); break;
                        default: return null;
                    }
                }
                else if (op == "&" && i < Values.Length)
                {
                    // ビット積：次の項目のグループの値と共通のビットがあれば合う
                    TypedValue next = Values[i++];
                    conds.Add(e => e.DxfValue(next.TypeCode) is int n && (n & Convert.ToInt32(next.Value)) != 0);
                }
                else return null;
            }
            return close == null ? conds : null;
        }

        /// <summary>
        /// 文字の値はワイルドカード(大文字小文字を区別しない)、それ以外は値で比べる
        /// </summary>
        private static bool IsEqual(object entityValue, object filterValue)
        {
            if (entityValue == null) return false;
            if (filterValue is string pattern) return Wildcard.IsMatch(Convert.ToString(entityValue), pattern);
            return Convert.ToDouble(entityValue) == Convert.ToDouble(filterValue);
        }
    }

    /// <summary>
    /// AutoCAD のワイルドカード：# 数字、@ 英字、. 英数字以外、* 任意の文字列、? 任意の 1 文字、
    /// [...] いずれかの文字、[~...] それ以外の文字、~ (先頭)否定、` 次の文字そのもの、, 区切り(いずれか)
    /// </summary>
    internal static class Wildcard
    {
        private static readonly Dictionary<string, Regex> Cache = new Dictionary<string, Regex>();

        internal static bool IsMatch(string text, string pattern)
        {
            foreach (string alt in Split(pattern))
            {
                bool bNot = alt.StartsWith("~");
                Regex re;
                lock (Cache)
                {
                    if (!Cache.TryGetValue(alt, out re))
                    {
                        re = new Regex("^" + ToRegex(bNot ? alt.Substring(1) : alt) + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        Cache.Add(alt, re);
                    }
                }
                if (re.IsMatch(text) != bNot) return true;
            }
            return false;
        }

        /// <summary>
        /// エスケープされていない、[] の外のカンマで分ける
        /// </summary>
        private static IEnumerable<string> Split(string pattern)
        {
            StringBuilder sb = new StringBuilder();
            bool bInClass = false;
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                if (c == '`' && i + 1 < pattern.Length) { sb.Append(c).Append(pattern[++i]); continue; }
                if (c == '[') bInClass = true;
                else if (c == ']') bInClass = false;
                else if (c == ',' && !bInClass) { yield return sb.ToString(); sb.Clear(); continue; }
                sb.Append(c);
            }
            yield return sb.ToString();
        }

        private static string ToRegex(string pattern)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                switch (c)
                {
                    case '`': if (i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString())); break;
                    case '#': sb.Append("[0-9]"); break;
                    case '@': sb.Append(@"\p{L}"); break;
                    case '.': sb.Append(@"[^\p{L}\p{N}]"); break;
                    case '*': sb.Append(".*"); break;
                    case '?': sb.Append('.'); break;
                    case '[':
                        int end = pattern.IndexOf(']', i + 1);
                        if (end < 0) { sb.Append(@"\["); break; }
                        string set = pattern.Substring(i + 1, end - i - 1);
                        bool bNeg = set.StartsWith("~");
                        if (bNeg) set = set.Substring(1);
                        sb.Append(bNeg ? "[^" : "[").Append(Regex.Escape(set)).Append(']');
                        i = end;
                        break;
                    default: sb.Append(Regex.Escape(c.ToString())); break;
                }
            }
            return sb.ToString();
        }
    }
}
