/*
 * Aggregates trades into one candle: each accepted Tick is appended to ticksList and folded into
 * open, high, low and close prices and summed volume, value and tick fields, while the first time
 * assigned fixes its text label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Candle
    {
        public DateTime time
        {
            set
            {
                // Only the first assignment sticks, because datestring is filled only while it is
                // still empty.
                if (datestring.Length == 0)
                    datestring = value.ToString("yyyy/MM/dd HH:mm:ss");
            }
        }
        public string datestring = "";
        public Tick tick
        {
            get
            {

                // An empty list yields a fresh Tick whose tick is 0, so the first incoming tick
                // always passes the ordering check in the setter.
                if (ticksList.Count == 0)
                    return new Tick();
                return ticksList.LastOrDefault();
            }
            set
            {

                if (value == null || value.tick <= 0)
                    return;
                Tick lasttick = tick;
                // Ticks must arrive with strictly increasing tick numbers; a repeat or an older
                // one is dropped.
                if (ticksList.Count > 0 && lasttick.tick >= value.tick)
                    return;
                Tick t = new Tick();
                t.price = value.price;
                t.tick = value.tick;
                t.vol = value.vol;
                t.val = value.val;
                // Only entries with positive value, volume and tick change the totals; ticks adds
                // up the tick numbers themselves, not a count.
                if (t.val > 0 && t.vol > 0 && t.tick > 0)
                {

                    ticksList.Add(t);
                    price = value.price;
                    vol += value.vol;
                    val += value.val;
                    ticks += value.tick;
                }


            }
        }



        public int price
        {
            get
            {
                return pricec;
            }

            set
            {
                pricec = value;
                // Zero means unset here: prices 50, 55, 48 in turn give open 50, high 55, low 48,
                // close 48.
                priceh = priceh == 0 ? value : value > priceh ? value : priceh;
                pricel = pricel == 0 ? value : value < pricel ? value : pricel;
                priceo = priceo == 0 ? value : priceo;
            }
        }
        public int priceo { get; set; }
        public int priceh { get; set; }
        public int pricel { get; set; }
        public int pricec { get; set; }
        public int ticks { get; set; }

        public float vol { get; set; }
        public float val { get; set; }

        public List<Tick> ticksList = new List<Tick>();
    }
