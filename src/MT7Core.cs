/*
 * Holds version strings, plain request and response data classes, symbol and tick records, and a
 * Packet that collects ticks and candles for each symbol. SymbolConfig and DataMT7 keep string
 * dictionaries keyed by backslash-separated paths. Their SortData methods keep only keys ending in
 * \D or containing \init\, and order the init keys by their last numeric segment. Packet takes
 * each incoming MqlTick through its LastMQLTicks setter. The setter compares the tick with the
 * last accepted tick of the same flag in MQLLastTicksHolder, appends changes to MQLTicks, and adds
 * SELL or BUY copies for deals. candle() creates its MWatches and LastCandles entries lazily, so
 * calls need no set-up order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// MT7 Core is the core of the MT7 sofrware and risides on all intances
/// developers are encouraged to contribute in the user sections and expose addditional working sections that MT7 core can reply upon
/// NOTE: without MT7G files MT7 core wil serve ZERO purpose
/// </summary>
public static class MT7Core
{
    /// <summary>
    /// Version and Build are public mutable statics, so any code can change the values that other
    /// code reads.
    /// </summary>
    public static string version = "1.1.7";
    public static string Build = "5.8.112";
}

#region COMM_OBJ
public class MQLServiceRequest
{
    public int bars = 0;
    public double lastclose = 0;
    public double firstclose = 0;
    public UInt64 MLast = 0;
    public UInt64 DLast = 0;
    public DateTime lasttime{get;set;}
    public DateTime firsttime{get;set;}
    public string symbol{get;set;}
    public string description { get; set; }
    public string isin { get; set; }
    public string timeframe { get; set; }
    public int timeframeid { get; set;}
    public int messagetype { get; set;}
    public string message { get; set;}
    public DateTime lastday{get;set;}
    public DateTime firstday{get;set;}
}
public class MT7ServiceRequest
{
    public DateTime time{get;set;}
    public string Username {  get; set; }
    public string Password {  get; set; }
    public string Auth {  get; set; }
    public string CPUID {  get; set; }
    public int MT7RequestType { get; set; }
    public byte[] ZIP{get;set;}
    public Dictionary<string,byte[]> ZIPList { get; set; }
    public string JSON{get;set;}
    public string version { get; set; }
    public string Build { get; set; }
    public MT7ServiceRequest()
    {

    }
    }

public class MT7ServiceResponse {
    public DateTime time = DateTime.Now;
    public string Message { get; set; }
    public int MessageType { get; set; }
    public byte[] ZIP { get; set; }
    public List<string> list = new List<string>();
    public Dictionary<string, byte[]> ZIPList = new Dictionary<string, byte[]>();
    public string JSON { get; set; }
}
public class SymbolConfig
{
    public string ID { get; set; }
    public string ISIN { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string Group { get; set; }
    public string GroupID { get; set; }
    public ulong DLast { get; set; } = 0;
    public ulong MLast { get; set; } = 0;
    private UInt64 UnixTime = 0;
    public DateTime LastDealTime = default(DateTime);
    public KeyValuePair<DateTime, double> FirstClose { get; set; }
    public Dictionary < string, string > MyData = new Dictionary<string, string>();
    /// <summary>
    /// Write-only upsert into MyData: a null key is ignored, a new key is added, and an existing
    /// key has its value replaced, so assigning the same key twice keeps the second value.
    /// </summary>
    public KeyValuePair<string, string> File{
        set{
            if (value.Key == null)
                return;

            if (!MyData.ContainsKey(value.Key))
                MyData.Add(value.Key, value.Value);
             else 
                    MyData[value.Key] = value.Value;
        }
        }
    public Dictionary < string, string > MyDataNew = new Dictionary<string, string>();
    /// <summary>
    /// Same upsert as File, but into MyDataNew, so the two dictionaries are filled independently.
    /// </summary>
    public KeyValuePair<string, string> file{
        set{
            if (value.Key == null)
                return;

            if (!MyDataNew.ContainsKey(value.Key))
                MyDataNew.Add(value.Key, value.Value);
             else 
                    MyDataNew[value.Key] = value.Value;
        }
        }
    public UInt64 DailyUpdate = 0;
    public SymbolConfig()
    {

    }
    /// <summary>
    /// Only name, description and isin are stored; the other members keep their defaults.
    /// </summary>
    public SymbolConfig(string name, string description, string isin, DateTime update)
    {
        ISIN = isin;
        Name = name;
        Description = description;
    }
    
    /// <summary>
    /// Each \init\ key must end in a segment Convert.ToInt32 can parse, or a FormatException is
    /// thrown. A key that both ends in \D and contains \init\ fails that parse. Example: MyData
    /// holding X\D, X\init\3, X\init\10 and X\other becomes X\D, X\init\10, X\init\3.
    /// </summary>
    public void SortData()
    {
        // A dictionary with two entries or fewer is not filtered. Above that, every key that
        // neither ends in \D nor contains \init\ is dropped.
        if (MyData.Count <= 2 && MyDataNew.Count <= 2)
            return;

        // d1
        // Filter the original dictionary to include only pairs with a key ending in D, 
        // then create a new dictionary with those pairs.
        var dFiles = MyData.Where(
            f => f.Key.EndsWith("\\D")).ToDictionary(f => f.Key, f => f.Value);

        // init
        var initFiles = MyData.Where(
            f => f.Key.Contains("\\init\\")).OrderByDescending(f => Convert.ToInt32(f.Key.Split('\\').Last())).ToDictionary(f => f.Key, f => f.Value);
        
        // merge d1+init only if there is d1 to be found - if not only sort the inits
        var mergedFiles = dFiles.Count > 0 ? dFiles.Concat(initFiles).ToDictionary(f => f.Key, f => f.Value) : initFiles;
        // The early return only needs one dictionary to be above two entries, so each dictionary
        // is checked again here. A dictionary of two or fewer stays as it was even though the
        // filters above ran on it.
        MyData = MyData.Count > 2 ? mergedFiles : MyData;
        var dFilesNew = MyDataNew.Where(
         f => f.Key.EndsWith("\\D")).ToDictionary(f => f.Key, f => f.Value);
        var initFilesNew = MyDataNew.Where(
            f => f.Key.Contains("\\init\\")).OrderByDescending(f => Convert.ToInt32(f.Key.Split('\\').Last())).ToDictionary(f => f.Key, f => f.Value);
        // With no \D key, the sorted init dictionary itself becomes the result.
        var mergedFilesNew = dFilesNew.Count > 0 ? dFilesNew.Concat(initFilesNew).ToDictionary(f => f.Key, f => f.Value) : initFilesNew;
        MyDataNew = MyDataNew.Count > 2 ? mergedFilesNew : MyDataNew;

    }

    /// <summary>
    /// Returns the keys that contain \VIP\, sorted from highest to lowest trailing number. Each
    /// such key must end in an integer segment, or Convert.ToInt32 throws.
    /// </summary>
    public List<string> VIPData()
    {
        var VIP = MyData.Where(
            f => f.Key.Contains("\\VIP\\")).OrderByDescending(f => Convert.ToInt32(f.Key.Split('\\').Last())).ToDictionary(f => f.Key, f => f.Value);

        return VIP.Select(m => m.Key).ToList();
    }

}


#endregion

#region MT7_WARE_INTERNAL

public class DataMT7
{
    /// <summary>
    /// Values run 0 to 4 in declaration order, matching the WizCounter steps read by WIZ.
    /// </summary>
    public enum Wizard
    {
        CheckFullUpdate=0,
        LoadLocalFiles,
        MT7D1D,
        NHD1D,
        MT7U1D }
    /// <summary>
    /// The cast does not check range, so a WizCounter outside 0 to 4 yields an unnamed Wizard
    /// value.
    /// </summary>
    public Wizard WIZ  {  get {  return (Wizard) WizCounter; } }
    public DateTime DailyUpdate;
    public DateTime MinutesUpdate;
    public DateTime TicksUpdate;
    public string version = "";
    public int WizCounter = 0;
    public double D1Price { get; set; } = 0;
    public bool TodayDetails = false;
    public Dictionary<string, string> MyData = new Dictionary<string, string>();
    public bool M = false;
    public bool D = false;
    public UInt64 DLast { get; set; } = 0;
    public UInt64 MLast { get; set; } = 0;
    public DateTime ConfigUpdate = default(DateTime);

    public DataMT7()
    {
    }
    public DataMT7(string ver)
    {
        version = ver;
    }
    /// <summary>
    /// Unlike SymbolConfig.SortData, this filters as soon as there are two entries. It always
    /// concatenates the \D and \init\ groups, so a key present in both throws on ToDictionary.
    /// </summary>
    public void SortData()
    {
        if (MyData.Count < 2)
            return;

        // d1
        // Filter the original dictionary to include only pairs with a key ending in D, 
        // then create a new dictionary with those pairs.
        var dFiles = MyData.Where(
            f => f.Key.EndsWith("\\D")).ToDictionary(f => f.Key, f => f.Value);

        // init
        var initFiles = MyData.Where(
            f => f.Key.Contains("\\init\\")).OrderByDescending(f => Convert.ToInt32(f.Key.Split('\\').Last())).ToDictionary(f => f.Key, f => f.Value);

        // merge d1+init
        var mergedFiles = dFiles.Concat(initFiles).ToDictionary(f => f.Key, f => f.Value);
        MyData = mergedFiles;

    }


}
#endregion
#region Tick Collection Objects

public class MqlRates
{
    public DateTime time {get;set; }
    public string timestring { get; set; }    
    public string datestring { get; set; }    
    public double open { get; set; }    
    public double high { get; set; }    
    public double low { get; set; }    
    public double close { get; set; }    
    public int tick_volume { get; set; }  
    public float real_volume { get; set; }
    public ulong UnixTime { get; set; } = 0;
}
public class MqlTick
{
    public string Row = "1";
    /// <summary>
    /// The getter returns UTC, while timestring holds the local wall-clock time.
    /// </summary>
    public DateTime time { get { return _time.ToUniversalTime(); } 
        set { 
            // The value is converted to local time first, and Unspecified kinds are treated as
            // UTC. time_msc counts from the UTC epoch.
            value = value.ToLocalTime();
            TimeSpan diff = value.ToUniversalTime() - DateTime.UnixEpoch;
            // The cast truncates to whole milliseconds: a UTC time of 1970-01-01 00:00:01.5005
            // gives 1500.
            time_msc = (ulong) diff.TotalMilliseconds;
            timestring = value.ToString("HH:mm:ss");
            _time = value; 
        } 
    }
    public string timestring = "";
    private DateTime _time;
    public double bid;
    public double ask;
    public double last;
    public ushort volume;
    public ulong time_msc;
    public MQLTickFlag flags;
    public double volume_real;
    /// <summary>
    /// MemberwiseClone copies every field, and all fields are value types or strings, so changing
    /// the copy's flags leaves the original unchanged.
    /// </summary>
    public MqlTick Copy()
    {
        return (MqlTick)MemberwiseClone();
    }
  }
#endregion

/// <summary>
/// symbol info TLDR
/// </summary>
public class SymbolInfo
{
    public string symbol { get; set; }
    public string isin { get; set; }
    public string path { get; set; }
    public string description { get; set; }

}

public class N{
    public int[] o { get; set; }
    public int[] h{ get; set; }
    public int[] l { get; set; }
    public int[] c { get; set; }
    public UInt64[] t { get; set; }
    public Int64[] v { get; set; }
    public string s { get; set; }
}
public class Packet
{
    public Dictionary<string, List<Candle>> MWatches = new Dictionary<string, List<Candle>>();
    /// <summary>
    /// Write-only: registers an empty candle list under the value's name unless that name is
    /// already present.
    /// </summary>
    public MW NewSymbol { set { if (!MWatches.ContainsKey(value.name)) MWatches.Add(value.name, new List<Candle>()); } }
    /// <summary>
    /// A null key is ignored. The per-symbol list and holder are created on first use. A holder
    /// slot for a new flag starts as a blank MqlTick with zero prices, so the first tick of that
    /// flag is accepted unless its compared value is also zero.
    /// </summary>
    public KeyValuePair<string, MqlTick> LastMQLTicks
    {
        set
        {
            if (value.Key == null)
                return;

            var tick = value.Value;
            if (!MQLTicks.ContainsKey(value.Key))
                MQLTicks.Add(value.Key, new List<MqlTick>());
            if (!MQLLastTicksHolder.ContainsKey(value.Key))
                MQLLastTicksHolder.Add(value.Key, new Dictionary<MQLTickFlag, MqlTick>());
            var holder = MQLLastTicksHolder[value.Key];
            var ticks = MQLTicks[value.Key];
            if (!holder.ContainsKey(tick.flags))
                holder.Add(tick.flags, new MqlTick());

            // Read after the slot is added, so a first ASK tick sees lastAsk as 0.
            double lastAsk = holder.ContainsKey(MQLTickFlag.TICK_FLAG_ASK) ? holder[MQLTickFlag.TICK_FLAG_ASK].ask : 0;
            double lastBid = holder.ContainsKey(MQLTickFlag.TICK_FLAG_BID) ? holder[MQLTickFlag.TICK_FLAG_BID].bid : 0;

            // keep tick times unique
            if (ticks.Count > 0 && ticks.Last().time_msc == tick.time_msc)
                tick.time_msc = ticks.Last().time_msc + 1;

            // The holder slot and the list entry are the same object once accepted, so filling a
            // zero ask or bid here also changes the tick already in MQLTicks.
            holder[tick.flags].ask = holder[tick.flags].ask == 0 ? lastAsk : holder[tick.flags].ask;
            holder[tick.flags].bid = holder[tick.flags].bid == 0 ? lastBid : holder[tick.flags].bid;

            // Each flag is compared only on its own field; a tick is stored and appended only when
            // that field changed. BUY, SELL and any other flag value append nothing.
            switch (tick.flags)
            {
                case MQLTickFlag.TICK_FLAG_ASK:
                    if (holder[tick.flags].ask != tick.ask)
                    {
                        holder[tick.flags] = tick;
                        ticks.Add(tick);
                    }
                    break;
                case MQLTickFlag.TICK_FLAG_BID:
                    if (holder[tick.flags].bid != tick.bid)
                    {
                        holder[tick.flags] = tick;
                        ticks.Add(tick);
                    }
                    break;
                case MQLTickFlag.TICK_FLAG_VOLUME:
                    if (holder[tick.flags].volume != tick.volume)
                    {
                        holder[tick.flags] = tick;
                        ticks.Add(tick);
                    }
                    break;
                case MQLTickFlag.TICK_FLAG_LAST:
                    if (holder[tick.flags].last != tick.last)
                    {
                        holder[tick.flags] = tick;
                        ticks.Add(tick);
                    }
                    break;
                case MQLTickFlag.TICK_FLAG_BUY:
                    break;
                case MQLTickFlag.TICK_FLAG_SELL:
                    break;
            }

            // a deal at or below the bid is a sell, at or above the ask a buy
            if (tick.flags == MQLTickFlag.TICK_FLAG_LAST && tick.last > 0)
            {
                if (holder.ContainsKey(MQLTickFlag.TICK_FLAG_BID) && holder[MQLTickFlag.TICK_FLAG_BID].bid >= tick.last)
                {
                    // a copy, so the stored LAST tick keeps its flag
                    var sell = tick.Copy();
                    sell.flags = MQLTickFlag.TICK_FLAG_SELL;
                    sell.ask = sell.ask == 0 ? lastAsk : sell.ask;
                    sell.bid = sell.bid == 0 ? lastBid : sell.bid;
                    ticks.Add(sell);
                }
                if (holder.ContainsKey(MQLTickFlag.TICK_FLAG_ASK) && holder[MQLTickFlag.TICK_FLAG_ASK].ask <= tick.last)
                {
                    var buy = tick.Copy();
                    buy.flags = MQLTickFlag.TICK_FLAG_BUY;
                    buy.ask = buy.ask == 0 ? lastAsk : buy.ask;
                    buy.bid = buy.bid == 0 ? lastBid : buy.bid;
                    ticks.Add(buy);
                }
            }
        }
    }
    public Dictionary<string, Dictionary<MQLTickFlag, MqlTick>> MQLLastTicksHolder = new Dictionary<string, Dictionary<MQLTickFlag, MqlTick>>();
    
    public Dictionary<string, List<MqlTick>> MQLTicks = new Dictionary<string, List<MqlTick>>();

    public Dictionary<string, Candle> LastCandles = new Dictionary<string, Candle>();
    /// <summary>
    /// A Tick whose tick member is 0 is ignored. Missing list and LastCandles entries are created
    /// for the name first.
    /// </summary>
    public void candle(string name, DateTime dt, Tick tick)
    {
        if(tick.tick == 0)
            return;
        if (!MWatches.ContainsKey(name))
            MWatches.Add(name, new List<Candle>());
        if (!LastCandles.ContainsKey(name))
            LastCandles.Add(name, new Candle());
        //DoCandle Now
        var DateString = dt.ToString("yyyy/MM/dd HH:mm:ss");
            // A new Candle is appended when the list is empty or the stored candle's datestring
            // differs from dt formatted down to the second.
            if (MWatches[name].Count == 0 || LastCandles[name].datestring != DateString)
            {
            if(MWatches[name].Count>0)
                LastCandles[name] = MWatches[name].Last();
            MWatches[name].Add(new Candle());
            }

        // The current candle's time and tick are overwritten rather than combined, so it holds
        // only the latest tick. LastCandles then points at that same candle.
        var candle = MWatches[name].Last();
            candle.time = dt;
            candle.tick = tick;
        LastCandles[name] = candle;
    }

    public string[] ZIPLINE { get; set; }
}
