namespace AttributeInfoViewer
{
    /// <summary>
    /// 処理状況表示画面（リンク削除用）
    /// </summary>
    public class FormProgress2 : FormProgress
    {
        /// <summary> 現在状況をアップデート </summary>
        public void UpdatePrg()
        {
            UpdatePrgVal();
        }
    }
}
