namespace System.Windows.Controls.Specific
{
    /// <summary>
    /// The child of a SplitItem that absorbs the shortfall when space is short.
    /// </summary>
    public enum SplitItemMainChild
    {
        ChildA,
        ChildB
    }
}
