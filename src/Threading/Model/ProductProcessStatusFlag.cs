namespace System.Threading.Model
{
    /// <summary>
    /// How the processing of a product ended.
    /// </summary>
    public enum ProductProcessStatusFlag
    {
        None = 0,
        Completed,
        Cancelled,
        Error
    }
}
