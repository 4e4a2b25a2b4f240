/// <summary>
/// Kinds of tick events; the market code tags each recorded tick with one.
/// </summary>
public enum MQLTickFlag
    {
        TICK_FLAG_BID=0,
        TICK_FLAG_ASK=1,
        TICK_FLAG_LAST=2,
        TICK_FLAG_VOLUME=3,
        TICK_FLAG_BUY=4,
        TICK_FLAG_SELL=5,
    }
