/*
 * Plain data holders for daily and historical trading records. TodayTick carries one symbol's
 * close price with gross and net trade counts, volumes and values at a given time; History parses
 * one '@'-separated record into prices, value, volume and trade count; Tradehistory wraps an array
 * of TicksRaw entries, whose fields keep their short names.
 */
using System;

public class TodayTick
    {
        public DateTime Time { get; set; }
        public string SymbolID { get; set; }
        public double ClosePrice { get; set; }
        public int GrossTickNumber { get; set; }
        public int NetTickNumber { get; set; }
        public double GrossVolume { get; set; }
        public decimal GrossValue { get; set; }
        public double NetVolume { get; set; }
        public decimal NetValue { get; set; }
    }




    public class History
    {

        /// <summary>
        /// Expects exactly ten fields in the order date, high, low, PC, close, open, PY, value,
        /// volume, Tno; any other count leaves every property at its default, null or zero. Parsing
        /// uses the current culture and throws if a field is not a valid number.
        /// </summary>
        public History(string data)
        {

            string[] vars = data.Split('@');
            if (vars.Length == 10)
            {
                DateOfDeal = vars[0];
                HighPrice = double.Parse(vars[1]);
                LowPrice = double.Parse(vars[2]);
                PcPrice = double.Parse(vars[3]);
                ClosePrice = double.Parse(vars[4]);
                OpenPrice = double.Parse(vars[5]);
                PyPrice = double.Parse(vars[6]);
                Value = decimal.Parse(vars[7]);
                Volume = decimal.Parse(vars[8]);
                Tno = int.Parse(vars[9]);
            }


        }

        public string DateOfDeal { get; set; }
        public double HighPrice { get; set; }
        public double LowPrice { get; set; }
        public double PcPrice { get; set; }
        public double ClosePrice { get; set; }
        public double OpenPrice { get; set; }
        public double PyPrice { get; set; }
        public decimal Value { get; set; }
        public decimal Volume { get; set; }
        public int Tno { get; set; }
    }



    public class Tradehistory
    {

        public TicksRaw[] tradeHistory { get; set; }
    }
    public class TicksRaw
    {
        public object insCode { get; set; }
        public int dEven { get; set; }
        public int nTran { get; set; }
        public int hEven { get; set; }
        public int qTitTran { get; set; }
        public float pTran { get; set; }
        public int qTitNgJ { get; set; }
        public string iSensVarP { get; set; }
        public float pPhSeaCotJ { get; set; }
        public float pPbSeaCotJ { get; set; }
        public int iAnuTran { get; set; }
        public float xqVarPJDrPRf { get; set; }
        public int canceled { get; set; }

    }
