/*
 * Checks MqlTick's time property and Packet's per-symbol stores. Ticks assigned to LastMQLTicks
 * are appended to MQLTicks under their symbol, the latest tick of each flag is kept in
 * MQLLastTicksHolder, and a deal may add derived SELL or BUY ticks depending on the stored bid and
 * ask. candle folds Tick values into per-second MW candles in MWatches, and the current candle is
 * also kept in LastCandles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class PacketTests
{
    /// <summary>
    /// Only flags, time_msc and the given prices are set; every other field keeps its default.
    /// </summary>
    static MqlTick Tick(MQLTickFlag flag, ulong msc, double bid = 0, double ask = 0, double last = 0)
    {
        return new MqlTick { flags = flag, time_msc = msc, bid = bid, ask = ask, last = last };
    }

    [Fact]
    public void MqlTickTimeFillsMillisecondsAndTimestring()
    {
        var local = new DateTime(2024, 6, 12, 10, 30, 15, 250, DateTimeKind.Local);
        var tick = new MqlTick();
        // Setting time turns the local value into UTC and derives time_msc as milliseconds since
        // the Unix epoch, while timestring keeps the local HH:mm:ss.
        tick.time = local;

        Assert.Equal((ulong)(local.ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds, tick.time_msc);
        Assert.Equal(local.ToString("HH:mm:ss"), tick.timestring);
        Assert.Equal(DateTimeKind.Utc, tick.time.Kind);
        Assert.Equal(local.ToUniversalTime(), tick.time);
    }

    [Fact]
    public void LastMQLTicksStoresDealAsLastThenItsSellTick()
    {
        var packet = new Packet();
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_BID, 1000, bid: 10.0));
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_ASK, 2000, ask: 10.2));
        // The deal at 10.0 is at the stored bid, so a separate SELL tick follows it, copying last
        // 10.0 and carrying the stored ask 10.2.
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_LAST, 3000, last: 10.0));

        var ticks = packet.MQLTicks["S"];
        Assert.Equal(new[] { MQLTickFlag.TICK_FLAG_BID, MQLTickFlag.TICK_FLAG_ASK, MQLTickFlag.TICK_FLAG_LAST, MQLTickFlag.TICK_FLAG_SELL },
            ticks.Select(t => t.flags).ToArray());
        // The SELL tick is a new object, not the LAST tick with its flag changed.
        Assert.NotSame(ticks[2], ticks[3]);
        Assert.Equal(10.0, ticks[3].last);
        Assert.Equal(10.2, ticks[3].ask);
        // The holder files the deal under TICK_FLAG_LAST, not under the derived SELL flag.
        Assert.Equal(MQLTickFlag.TICK_FLAG_LAST, packet.MQLLastTicksHolder["S"][MQLTickFlag.TICK_FLAG_LAST].flags);
    }

    [Fact]
    public void LastMQLTicksRules()
    {
        var packet = new Packet();
        // A tick with a null symbol is dropped, so MQLTicks ends up with one key.
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>(null, Tick(MQLTickFlag.TICK_FLAG_BID, 1000, bid: 10.2));
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_BID, 1000, bid: 10.2));
        // an unchanged bid is not stored, a tick at the same time_msc moves 1 ms on
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_BID, 1500, bid: 10.2));
        // This ASK has the same time_msc as the stored BID, 1000, and is stored at 1001.
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_ASK, 1000, ask: 10.0));
        // A VOLUME tick with no prices does not appear in the final list.
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_VOLUME, 2000));
        // This BUY tick is absent from the final list too; the SELL and BUY there both come from
        // the LAST deal below.
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_BUY, 3000, last: 10.1));
        // a crossed book makes the deal both a sell and a buy
        packet.LastMQLTicks = new KeyValuePair<string, MqlTick>("S", Tick(MQLTickFlag.TICK_FLAG_LAST, 4000, last: 10.1));

        Assert.Single(packet.MQLTicks);
        var ticks = packet.MQLTicks["S"];
        Assert.Equal(new[] { MQLTickFlag.TICK_FLAG_BID, MQLTickFlag.TICK_FLAG_ASK, MQLTickFlag.TICK_FLAG_LAST, MQLTickFlag.TICK_FLAG_SELL, MQLTickFlag.TICK_FLAG_BUY },
            ticks.Select(t => t.flags).ToArray());
        Assert.Equal(1001UL, ticks[1].time_msc);
        // LAST, SELL and BUY are three separate ticks that are not equal to one another.
        Assert.Equal(3, ticks.Skip(2).Distinct().Count());
    }

    [Fact]
    public void CandlesCollectTicksPerSecond()
    {
        var packet = new Packet();
        packet.NewSymbol = new MW { name = "S" };
        var second = new DateTime(2024, 6, 12, 10, 0, 0);
        // Ticks inside 10:00:00 make one candle: O 100, H 105, L 98, C 98, vol 10+5+1 = 16, val
        // 1000+525+98 = 1623, ticks 1+2+3 = 6; the tick at 10:00:01 opens a second candle.
        packet.candle("S", second, new Tick { price = 100, tick = 1, vol = 10, val = 1000 });
        packet.candle("S", second.AddMilliseconds(300), new Tick { price = 105, tick = 2, vol = 5, val = 525 });
        packet.candle("S", second.AddMilliseconds(600), new Tick { price = 98, tick = 3, vol = 1, val = 98 });
        packet.candle("S", second.AddSeconds(1), new Tick { price = 99, tick = 4, vol = 2, val = 198 });

        var candles = packet.MWatches["S"];
        Assert.Equal(2, candles.Count);
        var first = candles[0];
        Assert.Equal(new[] { 100, 105, 98, 98 }, new[] { first.priceo, first.priceh, first.pricel, first.pricec });
        Assert.Equal(16f, first.vol);
        Assert.Equal(1623f, first.val);
        Assert.Equal(6, first.ticks);
        Assert.Equal(99, candles[1].pricec);
        // LastCandles holds the very object that is the newest entry in MWatches.
        Assert.Same(candles[1], packet.LastCandles["S"]);
    }

    [Fact]
    public void CandleIgnoresTicksThatDoNotCount()
    {
        var packet = new Packet();
        var second = new DateTime(2024, 6, 12, 10, 0, 0);
        // A tick value of 0 is ignored entirely and does not even create the symbol's entry in
        // MWatches.
        packet.candle("S", second, new Tick { price = 100, tick = 0, vol = 1, val = 100 });
        Assert.Empty(packet.MWatches);

        packet.candle("S", second, new Tick { price = 100, tick = 3, vol = 1, val = 100 });
        // A repeated tick number is ignored, so price 90 never lowers the low of 100.
        packet.candle("S", second, new Tick { price = 90, tick = 3, vol = 1, val = 90 });
        // Tick 4 with vol 0 is ignored as well, leaving one entry in ticksList and ticks equal to
        // 3.
        packet.candle("S", second, new Tick { price = 80, tick = 4, vol = 0, val = 80 });

        var candle = packet.MWatches["S"].Single();
        Assert.Single(candle.ticksList);
        Assert.Equal(100, candle.pricel);
        Assert.Equal(3, candle.ticks);
    }
}
