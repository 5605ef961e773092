/*
 * Describes a timed store event as typed properties over the NMData store and works out its time
 * window. StartTime places the event on DayID's weekday in the current local week at TimeSlot
 * hours, shifted by a client-server offset. EndTime adds Duration hours, and IsActive tests a
 * moment against that window. EventKey and BuildDBString format identifying fields as strings.
 */
using System;
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class StoreEvent : NMData
    {
        public StoreEvent() : base()
        {
        }

        public StoreEvent(Dictionary<byte, object> data) : base(data)
        {
        }

        public int DayID
        {
            get { return GetValue<int>((byte) IDs.DayID); }
            set { SetValue<int>((byte) IDs.DayID, value); }
        }

        public int StoreID
        {
            get { return GetValue<int>((byte) IDs.StoreID); }
            set { SetValue<int>((byte) IDs.StoreID, value); }
        }

        public int TimeSlot
        {
            get { return GetValue<int>((byte) IDs.TimeSlot); }
            set { SetValue<int>((byte) IDs.TimeSlot, value); }
        }

        public int Duration
        {
            get { return GetValue<int>((byte) IDs.Duration); }
            set { SetValue<int>((byte) IDs.Duration, value); }
        }

        public int Limit
        {
            get { return GetValue<int>((byte) IDs.Limit); }
            set { SetValue<int>((byte) IDs.Limit, value); }
        }

        public int Current
        {
            get { return GetValue<int>((byte) IDs.Current); }
            set { SetValue<int>((byte) IDs.Current, value); }
        }

        public DateTime StartTime(TimeSpan clientServerDifference = default(TimeSpan))
        {
            // DayID is compared with DayOfWeek, where Sunday is 0. On a Wednesday (3) with DayID 5
            // and TimeSlot 14, the start is Today + 2 days + 14 hours, which is Friday 14:00. A
            // DayID below today's gives an earlier day of the same week.
            return
                DateTime.Today
                + new TimeSpan((DayID - (int) DateTime.Now.DayOfWeek), TimeSlot, 0, 0, 0)
                + clientServerDifference;
        }

        public DateTime EndTime(TimeSpan clientServerDifference = default(TimeSpan))
        {
            return StartTime(clientServerDifference) + new TimeSpan(Duration, 0, 0);
        }

        public string EventKey
        {
            get
            {
                // e.g. StoreID 7, DayID 5 and TimeSlot 14 give "7-5-14".
                return string.Format("{0}-{1}-{2}", StoreID, DayID, TimeSlot);
            }

        }

        public string BuildDBString()
        {
            // Includes Current but neither Duration nor Limit, e.g. "7,5,14,3".
            return string.Format("{0},{1},{2},{3}", StoreID, DayID, TimeSlot, Current);
        }

        public bool IsActive(TimeSpan delta, DateTime clientRelativeNow)
        {
            // The window is half-open: the event is active at its start and no longer active at
            // its exact end.
            return StartTime(delta) <= clientRelativeNow && EndTime(delta) > clientRelativeNow;
        }

        public static class IDs
        {
            public const byte DayID = (byte) 1;
            public const byte StoreID = (byte) 2;
            public const byte TimeSlot = (byte) 3;
            public const byte Duration = (byte) 4;
            public const byte Limit = (byte) 5;
            public const byte Current = (byte) 6;
        }
    }
}
