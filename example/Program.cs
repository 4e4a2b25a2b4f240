/*
 * Runs one instrument through the quote pipeline. A live MarketEntity takes book rows and deal
 * figures at set times of day. SendTicks passes its new ticks to a Packet, which groups them by
 * symbol, and the Packet then folds Tick values into per-second candles that are printed. LASTTIME
 * is set before each group of updates because, as the tests show, ticks take their time of day
 * from it.
 */
using System;
using System.Collections.Generic;

public class Program
{
    public static void Main()
    {
        // live quotes of one instrument become ticks
        var entity = new MarketEntity { SymbolName = "S", PL = 1000, PY = 990, PC = 1000, LastDate = DateTime.Today };
        // Live must be true before the quotes below: in the tests a non-live entity records no
        // ticks and no book rows.
        entity.Live = true;
        entity.LASTTIME = new TimeSpan(9, 0, 0);
        // A row with a RowNumber that is already held replaces that row, so the book keeps one
        // entry per row number, as the tests check.
        entity.Order = new MarketOrdersEntity { RowNumber = "1", BidPrice = 1000, AskPrice = 1010 };
        entity.LASTTIME = new TimeSpan(9, 0, 1);
        // Trade count and volume are cumulative; in the tests a later volume tick carries the
        // changes, e.g. 10 then 13 trades and 1000 then 1500 volume give 3 and 500.
        entity.NewTNO(12);
        entity.NewTVOL(5000);
        entity.NewPL(1010);
        entity.LASTTIME = new TimeSpan(9, 0, 2);
        entity.Order = new MarketOrdersEntity { RowNumber = "1", BidPrice = 995, AskPrice = 1010 };
        entity.NewTNO(15);
        entity.NewTVOL(6500);
        // In the tests a deal below the previous last price adds a SELL tick after the LAST tick,
        // and one above it adds a BUY tick.
        entity.NewPL(995);

        // the new quotes are collected per symbol
        var packet = new Packet();
        // Each assignment appends one tick to the list held for that symbol in MQLTicks.
        foreach (var tick in entity.SendTicks(DateTime.Today))
            packet.LastMQLTicks = new KeyValuePair<string, MqlTick>(entity.SymbolName, tick);
        Console.WriteLine("Ticks of " + entity.SymbolName + ":");
        foreach (var tick in packet.MQLTicks[entity.SymbolName])
            Console.WriteLine(tick.timestring + " " + tick.flags + " bid " + tick.bid + " ask " + tick.ask + " last " + tick.last);

        // ticks of two seconds become two candles
        packet.NewSymbol = new MW { name = entity.SymbolName };
        var second = DateTime.Today.AddHours(9);
        // The three ticks inside 09:00:00 form the first candle: O 1000, H 1010, L 995, C 995, vol
        // 100+50+20 = 170, ticks 1+2+3 = 6; the tick at 09:00:01 starts a second candle.
        packet.candle(entity.SymbolName, second, new Tick { price = 1000, tick = 1, vol = 100, val = 100000 });
        packet.candle(entity.SymbolName, second.AddMilliseconds(400), new Tick { price = 1010, tick = 2, vol = 50, val = 50500 });
        packet.candle(entity.SymbolName, second.AddMilliseconds(800), new Tick { price = 995, tick = 3, vol = 20, val = 19900 });
        packet.candle(entity.SymbolName, second.AddSeconds(1), new Tick { price = 1005, tick = 4, vol = 10, val = 10050 });
        Console.WriteLine("Candles of " + entity.SymbolName + ":");
        foreach (var candle in packet.MWatches[entity.SymbolName])
            Console.WriteLine(candle.datestring + " O " + candle.priceo + " H " + candle.priceh + " L " + candle.pricel + " C " + candle.pricec + " vol " + candle.vol + " ticks " + candle.ticks);
    }
}
