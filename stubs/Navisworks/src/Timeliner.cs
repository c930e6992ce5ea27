// Stand-in for Navisworks: TimeLiner (Autodesk.Navisworks.Api.Timeliner): the document's tasks, each with its dates,
// task type and attached items, the task types with their start/end appearances, and the appearances; held in memory
// and saved with the document.
using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api.Timeliner
{
    /// <summary>
    /// シミュレーション時のアイテムの見え方
    /// </summary>
    public enum SimulationAppearanceMode
    {
        NotAttached,
        UserAppearance,
    }

    public static class DocumentExtensions
    {
        /// <summary>
        /// ドキュメントの TimeLiner
        /// </summary>
        public static DocumentTimeliner GetTimeliner(this Document document) => document.Timeliner;
    }

    /// <summary>
    /// ドキュメントの TimeLiner（タスクの一覧）
    /// </summary>
    public class DocumentTimeliner
    {
        private readonly List<TimelinerTask> _tasks = new List<TimelinerTask>();
        private readonly List<SimulationTaskType> _taskTypes = new List<SimulationTaskType>();
        private readonly List<SimulationAppearance> _appearances = new List<SimulationAppearance>();

        internal DocumentTimeliner() { }

        public IReadOnlyList<TimelinerTask> Tasks => _tasks;

        public IReadOnlyList<SimulationTaskType> SimulationTaskTypes => _taskTypes;

        public IReadOnlyList<SimulationAppearance> SimulationAppearances => _appearances;

        /// <summary>
        /// タスクタイプの写しを末尾に追加する
        /// </summary>
        public void SimulationTaskTypeAddCopy(SimulationTaskType taskType) => _taskTypes.Add(taskType.CreateCopy());

        /// <summary>
        /// アピアランスの写しを末尾に追加する
        /// </summary>
        public void SimulationAppearanceAddCopy(SimulationAppearance appearance) => _appearances.Add(appearance.CreateCopy());

        /// <summary>
        /// タスクの写しを末尾に追加する
        /// </summary>
        public void TaskAddCopy(TimelinerTask task) => _tasks.Add(task.CreateCopy());

        public void TaskRemoveAt(int index) => _tasks.RemoveAt(index);
    }

    /// <summary>
    /// TimeLiner のタスク
    /// </summary>
    public class TimelinerTask
    {
        public string DisplayName { get; set; }

        /// <summary>
        /// タスクタイプ
        /// </summary>
        public string SimulationTaskTypeName { get; set; }

        public DateTime? PlannedStartDate { get; set; }

        public DateTime? PlannedEndDate { get; set; }

        public DateTime? ActualStartDate { get; set; }

        public DateTime? ActualEndDate { get; set; }

        /// <summary>
        /// 割り当てられたアイテム
        /// </summary>
        public TimelinerSelection Selection { get; private set; } = new TimelinerSelection();

        internal TimelinerTask CreateCopy()
        {
            var copy = (TimelinerTask)MemberwiseClone();
            copy.Selection = new TimelinerSelection();
            copy.Selection.CopyFrom(Selection.ExplicitSelection);
            return copy;
        }
    }

    /// <summary>
    /// タスクに割り当てられたアイテム
    /// </summary>
    public class TimelinerSelection
    {
        public ModelItemCollection ExplicitSelection { get; private set; } = new ModelItemCollection();

        public void CopyFrom(IEnumerable<ModelItem> items)
        {
            ExplicitSelection = new ModelItemCollection();
            ExplicitSelection.AddRange(items);
        }
    }

    /// <summary>
    /// シミュレーション時の見え方（色と透明度）
    /// </summary>
    public class SimulationAppearance
    {
        public string DisplayName { get; set; }

        public Color Color { get; set; } = new Color(1, 1, 1);

        public double Transparency { get; set; }

        internal SimulationAppearance CreateCopy() => (SimulationAppearance)MemberwiseClone();
    }

    /// <summary>
    /// タスクタイプ（開始時・終了時の見え方）
    /// </summary>
    public class SimulationTaskType
    {
        public string DisplayName { get; set; }

        public SimulationStatus StartStatus { get; private set; } = new SimulationStatus();

        public SimulationStatus EndStatus { get; private set; } = new SimulationStatus();

        internal SimulationTaskType CreateCopy()
        {
            var copy = (SimulationTaskType)MemberwiseClone();
            copy.StartStatus = StartStatus.CreateCopy();
            copy.EndStatus = EndStatus.CreateCopy();
            return copy;
        }
    }

    /// <summary>
    /// タスクの状態ごとの見え方
    /// </summary>
    public class SimulationStatus
    {
        public SimulationAppearanceMode AppearanceMode { get; set; }

        /// <summary>
        /// AppearanceMode が UserAppearance の時のアピアランス名
        /// </summary>
        public string SimulationAppearanceName { get; set; }

        internal SimulationStatus CreateCopy() => (SimulationStatus)MemberwiseClone();
    }
}
