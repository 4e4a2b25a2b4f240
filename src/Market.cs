/*
 * Tracks one instrument's live quote state and turns changes into a queue of MqlTick records for
 * sending. NewPL, NewTNO, NewTVOL and the Order setter compare an incoming value with the stored
 * one and, on a change, take a snapshot from LastTick (time, ask and bid), tag it with a flag and
 * assign it back, which appends a copy to mqlTicks. SendTicks then hands out the entries added
 * since its previous call. Updates are ignored once LastDate's time of day passes 16:00, and all
 * of these paths except the TVAL setter also require Live.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Diagnostics;

public class MarketEntity
    {
        private double ask;
        private double bid;

        public bool Live = false;

        public string ID = "";
        public string IRID = "";
        public string SymbolName = "";
        public string FullName = "";
        TimeSpan lasttime { get; set; } = new TimeSpan();

        DateTime lastdate = new DateTime();
        public DateTime LastDate = new DateTime();
        /// <summary>
        /// Setting the time keeps LastDate's calendar day and replaces only its hours, minutes and
        /// seconds; fractions of a second in the TimeSpan are dropped.
        /// </summary>
        public TimeSpan LASTTIME
        {
            get
            {
                return lasttime;
            }
            set
            {
                LastDate = new DateTime(LastDate.Year, LastDate.Month, LastDate.Day, value.Hours, value.Minutes, value.Seconds);
                lasttime = value;
            }
        }

        public double PF = 0;
        public double PC = 0;
        public double PL = 0;
        /// <summary>
        /// Handles a new last traded price. Nothing happens after 16:00, when not live, or for a
        /// zero price or one equal to the stored PL. Otherwise a LAST tick with the new price is
        /// queued, then a second tick classifying the trade; PL is updated only at the end so both
        /// steps compare against the previous price.
        /// </summary>
        public void NewPL(double value)
        {
            if (LastDate.TimeOfDay > new TimeSpan(16, 0, 0))
                return;

            if (Live == false || value == PL || value == 0)
                return;

            MqlTick tt = LastTick;

            // These adjust the stored bid and ask from the previous PL; tt was already read above,
            // so only the second snapshot taken below reflects them.
            bid = PL < bid ? PL : bid;
            ask = PL > ask ? PL : ask;
            tt.last = value;
            tt.flags = MQLTickFlag.TICK_FLAG_LAST;
            LastTick = tt;

            if (SymbolName == "خودرو" || IRID == "65883838195688438")
            {

                Debug.WriteLine("PL " + value.ToString() + " VOL " + ((uint)(TVOL / 1000000)).ToString());
            }
            // A fresh snapshot is taken so the classified tick is a separate record from the LAST
            // tick just queued.
            tt = LastTick;

            tt.last = value;
            // Trace: with PL 1000, a value of 1010 gives BUY and 990 gives SELL. Because equal
            // values returned early, these first two tests decide every ordinary price before the
            // PY and PC comparisons are reached.
            tt.flags =
                     value > PL || value >= lasttickASK.ask ? MQLTickFlag.TICK_FLAG_BUY :
                     value < PL || value < lasttickBID.bid ? MQLTickFlag.TICK_FLAG_SELL :
                     value < PY ? MQLTickFlag.TICK_FLAG_SELL :
                     value > PY ? MQLTickFlag.TICK_FLAG_BUY :
                     value < PC ? MQLTickFlag.TICK_FLAG_SELL :
                     value > PC ? MQLTickFlag.TICK_FLAG_BUY :
                     value != 0 && value != PL ? MQLTickFlag.TICK_FLAG_LAST :
                     MQLTickFlag.TICK_FLAG_ASK;

            // Only a BUY or SELL result is queued; any other flag is discarded here.
            if (tt.flags == MQLTickFlag.TICK_FLAG_BUY || tt.flags == MQLTickFlag.TICK_FLAG_SELL)
                LastTick = tt;

            if (SymbolName == "خودرو" || IRID == "65883838195688438")
            {
                Debug.WriteLine("FLAG" + tt.flags.ToString());
            }
            PL = value;
        }
        /// <summary>
        /// Most recent tick assigned per flag; lasttickASK and lasttickBID are read by NewPL's
        /// classification.
        /// </summary>
        MqlTick lasttick = new MqlTick();

        MqlTick lasttickLast = new MqlTick();
        MqlTick lasttickBID = new MqlTick() { flags = MQLTickFlag.TICK_FLAG_BID };
        MqlTick lasttickASK = new MqlTick() { flags = MQLTickFlag.TICK_FLAG_ASK };
        MqlTick lasttickLAST = new MqlTick() { flags = MQLTickFlag.TICK_FLAG_LAST };
        MqlTick lasttickVOLUME = new MqlTick() { flags = MQLTickFlag.TICK_FLAG_VOLUME };
        MqlTick lasttickBUY = new MqlTick() { flags = MQLTickFlag.TICK_FLAG_BUY };
        MqlTick lasttickSELL = new MqlTick() { flags = MQLTickFlag.TICK_FLAG_SELL };
        /// <summary>
        /// The getter builds a new tick each time from LastDate in UTC and the current ask and bid,
        /// leaving the other fields at their defaults. The setter ignores null, appends a
        /// field-by-field copy to mqlTicks, and keeps the assigned object itself in the slot
        /// matching its flag.
        /// </summary>
        private MqlTick LastTick
        {
            get
            {
                MqlTick t = new MqlTick();
                t.time = LastDate.ToUniversalTime();
                t.ask = ask;
                t.bid = bid;
                return t;
            }
            set
            {
                if (value == null)
                    return;
                MqlTick t = new MqlTick();

                t.flags = value.flags;
                t.volume = value.volume;
                t.time = value.time;
                t.ask = value.ask;
                t.bid = value.bid;
                t.last = value.last;
                t.Row = value.Row;
                t.volume_real = value.volume_real;
                mqlTicks.Add(t);

                // lasttick follows the copy just appended, not the object that was assigned.
                lasttick = mqlTicks.Last();

                switch (value.flags)
                {
                    case MQLTickFlag.TICK_FLAG_BID:
                        lasttickBID = value;
                        break;
                    case MQLTickFlag.TICK_FLAG_ASK:
                        lasttickASK = value;
                        break;
                    case MQLTickFlag.TICK_FLAG_LAST:
                        lasttickLAST = value;
                        break;
                    case MQLTickFlag.TICK_FLAG_VOLUME:
                        lasttickVOLUME = value;
                        break;
                    case MQLTickFlag.TICK_FLAG_BUY:
                        lasttickBUY = value;
                        break;
                    case MQLTickFlag.TICK_FLAG_SELL:
                        lasttickSELL = value;
                        break;
                    default:
                        break;
                }

            }



        }
        public List<MqlTick> mqlTicks = new List<MqlTick>();
        int LastSend = 0;
        /// <summary>
        /// Returns ticks queued since the previous call, or null when none were added. Example:
        /// with 5 queued and LastSend 3, entries 3 and 4 are examined and LastSend becomes 5, so an
        /// immediate second call returns null.
        /// </summary>
        public MqlTick[] SendTicks(DateTime last)
        {
            if (mqlTicks.Count == 0 || LastSend + 1 > mqlTicks.Count)
                return null;

            // BUY, SELL and VOLUME ticks stay in the queue but are never returned; only LAST, ASK
            // and BID pass.
            MqlTick[] mqlTicksSend = mqlTicks.GetRange(LastSend, mqlTicks.Count - LastSend).Where(m => m.flags == MQLTickFlag.TICK_FLAG_LAST || m.flags == MQLTickFlag.TICK_FLAG_ASK || m.flags == MQLTickFlag.TICK_FLAG_BID).ToArray();

            // The time filter runs only when the first candidate is earlier than last, and
            // compares in local time because the ticks hold UTC.
            if (mqlTicksSend.Length != 0 && mqlTicksSend.First().time.ToLocalTime() < last)
                mqlTicksSend = mqlTicksSend.Where(m => m.time.ToLocalTime() >= last).ToArray();

            mqlTicksSend = mqlTicksSend.Length > 1 ? mqlTicksSend.OrderBy(m => m.time_msc).ToArray() : mqlTicksSend;
            // LastSend moves past every examined entry, including those filtered out, so they are
            // not looked at again.
            LastSend = mqlTicks.Count;

            return mqlTicksSend;
        }



        public int TNO = 0;
        ushort mintno = 0;
        /// <summary>
        /// Stores the running trade count and keeps in mintno how many trades were added since the
        /// previous count; NewTVOL uses that difference as its tick volume, so calling NewTNO first
        /// pairs the count with the matching volume change. Example: TNO 100 then 103 sets mintno
        /// to 3. A zero or non-increasing value still replaces TNO but leaves mintno as it was.
        /// </summary>
        public void NewTNO(int value)
        {

            if (LastDate.TimeOfDay > new TimeSpan(16, 0, 0))
                return;

            if (Live == false)
                return;

            if (value != 0 && value > TNO)
            {
                mintno = (ushort)(value - TNO);
            }

            TNO = value;
        }

        public decimal TVOL = 0;
        double minvol = 0;
        /// <summary>
        /// Queues a VOLUME tick when the cumulative volume rises: volume_real is the increase and
        /// volume is the last trade-count difference. Example: TVOL 5000 then 7000 queues a tick
        /// with volume_real 2000. A zero or smaller value only replaces TVOL.
        /// </summary>
        public void NewTVOL(decimal value)
        {
            if (LastDate.TimeOfDay > new TimeSpan(16, 0, 0))
                return;
            if (Live == false)
                return;
            if (value != 0 && value > TVOL)
            {
                // The ulong cast drops any fractional part of the increase before it is stored as
                // a double.
                minvol = (ulong)(value - TVOL);
                MqlTick tt = LastTick;
                tt.volume = mintno;
                tt.volume_real = minvol;
                tt.flags = MQLTickFlag.TICK_FLAG_VOLUME;

                LastTick = tt;
            }

            TVOL = value;
        }

        decimal tval = 0;
        public decimal TVAL
        {
            get
            {
                return tval;
            }

            // Only the 16:00 cutoff applies here; Live is not checked and no tick is queued.
            set
            {
                if (LastDate.TimeOfDay > new TimeSpan(16, 0, 0))
                    return;

                tval = value;
            }
        }


        public double PMIN = 0;
        public double PMAX = 0;

        public double PY = 0;
        public double EPS = 0;

        public double BVOL = 0;

        public string UNKNOWN = "";

        public double GP = 0;

        public int CS = 0;

        public double TMAX = 0;
        public double TMIN = 0;

        public decimal Z = 0;
        public string MARKET = "";

        public MarketOrdersEntity Order
        {
            get
            {
                // The top row is the one keyed "1"; null when it has not been received.
                return Orders.ContainsKey("1") == false ? null : Orders["1"];
            }
            set
            {
                if (LastDate.TimeOfDay > new TimeSpan(16, 0, 0))
                    return;
                if (Live == false)
                    return;
                if (value == null)
                    return;
                else
                {
                    // Each row is stored by RowNumber, replacing an earlier one with the same key;
                    // only row "1" moves ask and bid below.
                    if (Orders.ContainsKey(value.RowNumber) == false)
                        Orders.Add(value.RowNumber, value);
                    else
                        Orders[value.RowNumber] = value;

                    // Both branches copy ask and bid together, so when both change at once the bid
                    // test below sees the bid already updated: ask 100 and bid 99 followed by ask
                    // 101 and bid 98 queues only an ASK tick.
                    if (value.RowNumber == "1" && value.AskPrice > 0 && value.AskPrice != ask)
                    {
                        ask = value.AskPrice;
                        bid = value.BidPrice;
                        MqlTick tt = LastTick;
                        tt.flags = MQLTickFlag.TICK_FLAG_ASK;
                        tt.Row = value.RowNumber;
                        LastTick = tt;



                    }
                    if (value.RowNumber == "1" && value.BidPrice > 0 && value.BidPrice != bid)
                    {
                        ask = value.AskPrice;
                        bid = value.BidPrice;
                        MqlTick tt = LastTick;
                        tt.flags = MQLTickFlag.TICK_FLAG_BID;
                        tt.Row = value.RowNumber;
                        LastTick = tt;






                    }

                }



            }
        }


        public Dictionary<string, MarketOrdersEntity> Orders = new Dictionary<string, MarketOrdersEntity>();

        public Dictionary<string, List<Deal>> Deals = new Dictionary<string, List<Deal>>();
    }



public class MarketOrdersEntity
    {
        public string RowNumber { get; set; } = "";
        public int BidCount { get; set; } = 0;
        public int AskCount { get; set; } = 0;
        public double BidPrice { get; set; } = 0;
        public double AskPrice { get; set; } = 0;
        public double BidVol { get; set; } = 0;
        public double AskVol { get; set; } = 0;
    }

    public class Deal
    {
        public string ID { get; set; } = "";
        public string Gross { get; set; } = "";
        public int Net { get; set; } = 0;
        public double P { get; set; } = 0;

        /// <summary>
        /// Defaults to the local time of day at which the Deal object is created.
        /// </summary>
        public TimeSpan Time = DateTime.Now.TimeOfDay;
    }
