// Stand-in for Navisworks: the document (its models, current selection, database, hyperlinks, view and file),
// held in memory. Opening reads a drawing saved by the AutoCAD stand-in; saving writes the stand-in's own document file.
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Data;
using Autodesk.Navisworks.Api.DocumentParts;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// ドキュメント
    /// </summary>
    public class Document
    {
        internal Document()
        {
            Models = new DocumentModels();
            CurrentSelection = new DocumentCurrentSelection();
            Database = new Database(this);
            Hyperlinks = new DocumentHyperlinks();
            ActiveView = new View(this);
        }

        /// <summary>
        /// モデルが1つも読み込まれていないか
        /// </summary>
        public bool IsClear => Models.Count == 0;

        /// <summary>
        /// ドキュメントのファイルパス（未読込なら空文字）
        /// </summary>
        public string FileName { get; private set; } = "";

        /// <summary>
        /// 現在のファイルパス
        /// </summary>
        public string CurrentFileName => FileName;

        public DocumentModels Models { get; }

        public DocumentCurrentSelection CurrentSelection { get; }

        public Database Database { get; }

        public DocumentHyperlinks Hyperlinks { get; }

        /// <summary>
        /// アクティブなビュー
        /// </summary>
        public View ActiveView { get; }

        /// <summary>
        /// TimeLiner（Timeliner.DocumentExtensions.GetTimeliner で取得）
        /// </summary>
        internal Timeliner.DocumentTimeliner Timeliner { get; private set; } = new Timeliner.DocumentTimeliner();

        /// <summary>
        /// ファイル名が変わった時
        /// </summary>
        public event EventHandler<EventArgs> FileNameChanged;

        /// <summary>
        /// ファイルを開く（現在のモデルを置き換える）
        /// </summary>
        public bool TryOpenFile(string fileName)
        {
            List<Model> models;
            Timeliner.DocumentTimeliner timeliner;
            try
            {
                models = DocumentFile.Read(fileName, out timeliner);
            }
            catch (Exception)
            {
                return false;
            }
            CurrentSelection.Clear();
            Models.List.Clear();
            Models.List.AddRange(models);
            Timeliner = timeliner;
            SetFileName(fileName);
            return true;
        }

        /// <summary>
        /// ファイルに保存する
        /// </summary>
        public bool TrySaveFile(string fileName)
        {
            try
            {
                DocumentFile.Write(this, fileName);
            }
            catch (Exception)
            {
                return false;
            }
            SetFileName(fileName);
            return true;
        }

        private void SetFileName(string fileName)
        {
            FileName = System.IO.Path.GetFullPath(fileName);
            FileNameChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// ビュー（この代替ではメインウィンドウの一覧）
    /// </summary>
    public class View
    {
        private readonly Document _doc;

        internal View(Document doc) { _doc = doc; }

        internal event EventHandler Focused;

        /// <summary>
        /// 現在の選択にフォーカスする
        /// </summary>
        public void FocusOnCurrentSelection()
        {
            if (_doc.CurrentSelection.SelectedItems.Count > 0) Focused?.Invoke(this, EventArgs.Empty);
        }
    }
}
