namespace HivModellingTool.Controls
{
    /// <summary>
    /// The up-down control the views use for whole-number values; it is FloatUpDown under the
    /// name those views give it.
    /// </summary>
    public class NumericUpDown : FloatUpDown
    {
    }
}
