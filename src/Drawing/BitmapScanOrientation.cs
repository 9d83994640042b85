namespace System.Drawing
{
    /// <summary>
    /// The direction BitmapScanner.Move steps in: along a row, down a column, back along a row,
    /// up a column, or along one of the four diagonals.
    /// </summary>
    public enum BitmapScanOrientation
    {
        Forward,
        Downward,
        Backward,
        Upward,
        Diagonal,
        CounterDiagonal,
        BackDiagonal,
        BackCounterDiagonal
    }

    /// <summary>
    /// How DesktopDrawing draws: on its own transparent window, or straight onto the screens.
    /// </summary>
    public enum DesktopDrawingRenderMode
    {
        NativeMode = 0,
        CompatibleMode
    }
}
