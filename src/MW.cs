/*
 * Holds an instrument's identity, its list of Candle objects and running open, high, low, close,
 * tick, volume and value figures, plus the Tick record that Candle consumes.
 */
using System.Collections.Generic;

public class MW
    {
        public string name { get; set; }
        public string id { get; set; }
        public string isin { get; set; }

        public List<Candle> Candles { get; set; } = new List<Candle>();

        public double Open = 0;
        public double High = 0;
        public double Low = 0;
        public double Close = 0;

        public int Tick = 0;

        public float Volume = 0;

        public decimal Value = 0;







    }

    public class Tick
    {
        /// <summary>
        /// Candle's tick setter copies only price, tick, vol and val, so Second is not carried into
        /// a candle.
        /// </summary>
        public int Second { get; set; }
        public int price { get; set; }
        public int tick { get; set; }
        public float vol { get; set; }
        public float val { get; set; }


    }
