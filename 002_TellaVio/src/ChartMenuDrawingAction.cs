namespace TellaVio
{
    /// <summary>
    /// Drawing-tool codes as the chart menu sets StockChart.drawingMode (the same numbers as DrawingComponentBase.MODE_*).
    /// The time-range and Schiff codes have no menu item and lie outside 0-20.
    /// </summary>
    public enum ChartMenuDrawingAction
    {
        NONE = 0,
        DRAWING_TRENDLINE = 1,
        DRAWING_FIBONACCI_ARC = 2,
        DRAWING_FIBONACCI_FAN = 3,
        DRAWING_FIBONACCI_RETRACEMENTS = 4,
        DRAWING_FIBONACCI_TIMEZONE = 5,
        DRAWING_SUPPORT_RESISTANCE = 10,
        DRAWING_STANDARD_CYCLE = 11,
        DRAWING_GANN_ANGLE = 12,
        DRAWING_ANDREWS_PITCHFORK = 14,
        DRAWING_ELLIOTT_WAVE = 15,
        DRAWING_CROSSLINE = 16,
        DRAWING_SIMPLE_LINE = 17,
        DRAWING_SIMPLE_TRIANGLE = 18,
        DRAWING_SIMPLE_RECTANGLE = 19,
        DRAWING_SIMPLE_CIRCLE = 20,
        DRAWING_TIMERANGE_1 = 101,
        DRAWING_TIMERANGE_2 = 102,
        DRAWING_TIMERANGE_3 = 103,
        DRAWING_TIMERANGE_4 = 104,
        DRAWING_SCHIFF_PITCHFORK = 105,
    }

    /// <summary>
    /// Drawing-tool codes as the mouse handlers test StockChart.drawingMode (the same numbers as DrawingComponentBase.MODE_*).
    /// </summary>
    public enum EDrawingMode
    {
        kDrawingMode_None = 0,
        kDrawingMode_TrendLine = 1,
        kDrawingMode_FibonacciArc = 2,
        kDrawingMode_FibonacciFan = 3,
        kDrawingMode_FibonacciRetracements = 4,
        kDrawingMode_FibonacciTimeZone = 5,
        kDrawingMode_TrizoneLine = 6,
        kDrawingMode_QuadrantLine = 7,
        kDrawingMode_RegressionLine = 8,
        kDrawingMode_RegressionChannel = 9,
        kDrawingMode_SupportResistance = 10,
        kDrawingMode_StandardCycle = 11,
        kDrawingMode_GannAngle = 12,
        kDrawingMode_AndrewsPitchfork = 14,
        kDrawingMode_ElliotWave = 15,
        kDrawingMode_CrossLine = 16,
        kDrawingMode_Line = 17,
        kDrawingMode_Triangle = 18,
        kDrawingMode_Rectangle = 19,
        kDrawingMode_Circle = 20,
        kDrawingMode_Nxy = 106,
    }
}
