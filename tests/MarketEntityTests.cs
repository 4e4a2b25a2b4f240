/*
 * Checks how a MarketEntity turns book rows and cumulative deal figures into MqlTick records
 * stamped with LastDate plus LASTTIME. LiveEntity builds a live entity with PL 100 at a chosen
 * time, and Row builds one book row. The tests check which flags each update produces, that
 * nothing is recorded while Live is false or after 16:00, and which ticks SendTicks hands out.
 */
using System;
using System.Linq;
using Xunit;

public class MarketEntityTests
{
    static MarketEntity LiveEntity(TimeSpan time)
    {
        var entity = new MarketEntity { PL = 100, PY = 99, PC = 100, Live = true, LastDate = new DateTime(2024, 6, 12) };
        // Ticks recorded after this take their time of day from LASTTIME on top of LastDate, e.g.
        // 2024-06-12 10:00:00 below.
        entity.LASTTIME = time;
        return entity;
    }

    static MarketOrdersEntity Row(string row, double bid, double ask)
    {
        return new MarketOrdersEntity { RowNumber = row, BidPrice = bid, AskPrice = ask };
    }

    [Fact]
    public void LiveQuotesBecomeTicks()
    {
        var entity = LiveEntity(new TimeSpan(10, 0, 0));
        entity.Order = Row("1", 100, 101);
        entity.Order = Row("2", 99, 102);
        // Row 1 comes again and replaces the first row, so two rows remain and Order reads back
        // bid 99.5.
        entity.Order = Row("1", 99.5, 101);
        // 99 is below PL 100, so this deal yields a LAST tick followed by a SELL tick.
        entity.NewPL(99);
        entity.NewTNO(10);
        entity.NewTVOL(1000);
        // The second pair gives a VOLUME tick with the changes, 13 − 10 = 3 trades and 1500 − 1000
        // = 500 volume.
        entity.NewTNO(13);
        entity.NewTVOL(1500);

        Assert.Equal(2, entity.Orders.Count);
        Assert.Equal(99.5, entity.Order.BidPrice);
        var ticks = entity.mqlTicks;
        Assert.Equal(new[] { MQLTickFlag.TICK_FLAG_ASK, MQLTickFlag.TICK_FLAG_BID, MQLTickFlag.TICK_FLAG_LAST, MQLTickFlag.TICK_FLAG_SELL, MQLTickFlag.TICK_FLAG_VOLUME, MQLTickFlag.TICK_FLAG_VOLUME },
            ticks.Select(t => t.flags).ToArray());
        Assert.Equal(101, ticks[0].ask);
        Assert.Equal(99.5, ticks[1].bid);
        Assert.Equal(99, ticks[2].last);
        Assert.Equal(3, ticks[5].volume);
        Assert.Equal(500, ticks[5].volume_real);
        Assert.Equal(new DateTime(2024, 6, 12, 10, 0, 0), ticks[0].time.ToLocalTime());

        // a deal above the previous one is a buy, even below the bid
        entity.NewPL(99.2);
        Assert.Equal(MQLTickFlag.TICK_FLAG_BUY, ticks.Last().flags);
    }

    [Fact]
    public void NothingIsRecordedBeforeLiveOrPastFour()
    {
        var idle = LiveEntity(new TimeSpan(10, 0, 0));
        // With Live cleared, orders, ticks and TNO stay empty, while TVAL is still stored as
        // given.
        idle.Live = false;
        idle.Order = Row("1", 100, 101);
        idle.NewPL(99);
        idle.NewTNO(10);
        idle.NewTVOL(1000);
        idle.TVAL = 5;
        Assert.Empty(idle.mqlTicks);
        Assert.Empty(idle.Orders);
        Assert.Equal(0, idle.TNO);
        Assert.Equal(5, idle.TVAL);

        // One second past 16:00 no ticks are recorded and TVAL set to 5 reads back as 0.
        var late = LiveEntity(new TimeSpan(16, 0, 1));
        late.Order = Row("1", 100, 101);
        late.NewPL(99);
        late.NewTVOL(1000);
        late.TVAL = 5;
        Assert.Empty(late.mqlTicks);
        Assert.Equal(0, late.TVAL);
    }

    [Fact]
    public void NewPLIgnoresZeroAndUnchangedPrice()
    {
        var entity = LiveEntity(new TimeSpan(10, 0, 0));
        // A zero price and a price equal to PL both add no tick.
        entity.NewPL(0);
        entity.NewPL(100);
        Assert.Empty(entity.mqlTicks);
    }

    [Fact]
    public void SendTicksReturnsNewQuotesNotOlderThanLast()
    {
        var entity = LiveEntity(new TimeSpan(10, 0, 0));
        entity.Order = Row("1", 100, 101);
        entity.LASTTIME = new TimeSpan(10, 0, 5);
        entity.NewPL(101);
        entity.NewTNO(5);
        entity.NewTVOL(700);

        // Only ticks at or after 10:00:01 come back, so the book ticks from 10:00:00 are left out
        // and just the deal's LAST tick is returned.
        var sent = entity.SendTicks(new DateTime(2024, 6, 12, 10, 0, 1));
        Assert.Equal(new[] { MQLTickFlag.TICK_FLAG_LAST }, sent.Select(t => t.flags).ToArray());
        // Ticks already handed out are not returned again, even for an earlier start, and an empty
        // result comes back as null.
        Assert.Null(entity.SendTicks(new DateTime(2024, 6, 12)));

        entity.Order = Row("1", 100, 102);
        entity.LASTTIME = new TimeSpan(10, 0, 2);
        entity.NewPL(102);
        // The LAST tick comes first because the deal is stamped 10:00:02, while the ask change was
        // recorded at 10:00:05.
        sent = entity.SendTicks(new DateTime(2024, 6, 12));
        Assert.Equal(new[] { MQLTickFlag.TICK_FLAG_LAST, MQLTickFlag.TICK_FLAG_ASK }, sent.Select(t => t.flags).ToArray());
    }
}
