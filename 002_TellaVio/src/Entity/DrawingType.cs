namespace TellaVio.Entity
{
    /// <summary>
    /// Drawing-tool codes as StockChart.drawingMode holds them (the same numbers as DrawingComponentBase.MODE_*).
    /// </summary>
    public enum DrawingType
    {
        NONE = 0,
        TRENDLINE = 1,
        FIBONACCIARC = 2,
        FIBONACCIFAN = 3,
        FIBONACCIRETRACEMENTS = 4,
        FIBONACCITIMEZONE = 5,
        TRIZONELINE = 6,
        QUADRANTLINE = 7,
        REGRESSIONLINE = 8,
        REGRESSIONCHANNEL = 9,
        SUPPORTRESISTANCE = 10,
        STANDARDCYCLE = 11,
        GANNANGLE = 12,
        FIXEDPERCENTAGE = 13,
        ANDREWSPITCHFORK = 14,
        ELLIOTWAVE = 15,
        CROSSLINE = 16,
        SIMPLELINE = 17,
        SIMPLETRIANGLE = 18,
        SIMPLERECT = 19,
        SIMPLECIRCLE = 20,
    }
}
