namespace TellaVio.Component
{
    /// <summary>
    /// Tag values of Main's setting dialogs: moving-average dialogs (SMA, EMA, WMA, Net, BB, ENV) and
    /// Ichimoku line dialogs (ICBL..ICLSB, which share numbers with EMA1-4 as they go to another dialog).
    /// </summary>
    public enum DRAG_STATE
    {
        SMA1 = 1, SMA2 = 2, SMA3 = 3, SMA4 = 4, SMA5 = 5,
        EMA1 = 6, EMA2 = 7, EMA3 = 8, EMA4 = 9, EMA5 = 10,
        WMA1 = 11, WMA2 = 12, WMA3 = 13, WMA4 = 14, WMA5 = 15,
        NET = 16, BB = 17, ENV = 18,
        ICBL = 6, ICLS = 7, ICLSA = 8, ICLSB = 9,
    }
}
