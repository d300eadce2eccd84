namespace HivModellingTool.Controls
{
    /// <summary>
    /// Integer twin of FloatUpDown: the same up-down control, with Value read and written as a
    /// whole number.
    /// </summary>
    public class NumericUpDown : FloatUpDown
    {
        public new int Value
        {
            get { return (int)base.Value; }
            set { base.Value = value; }
        }
    }
}
