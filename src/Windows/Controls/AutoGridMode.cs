namespace System.Windows.Controls
{
    /// <summary>
    /// How AutoGrid places its children: in columns (Simple), or each into the free rectangles
    /// left by the ones before (OldStyle).
    /// </summary>
    public enum AutoGridMode
    {
        Simple,
        OldStyle
    }
}
