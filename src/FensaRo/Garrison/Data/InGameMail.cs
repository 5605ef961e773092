/*
 * Wraps one in-game mail's fields as typed properties over the NMData byte-keyed store. Times are
 * kept as DateTime.ToBinary longs. Goods are kept as an "id,count;id,count" string that the Goods
 * property parses and rebuilds. Conditions are a ';'-separated string, of which GetConditions
 * reads only the first part. DuplicateMail copies each of the thirteen fields into a fresh
 * instance through the same properties.
 */
using System;
using System.Collections.Generic;
using FensaRo.Utils;

namespace FensaRo.Garrison.Data
{
    public class InGameMail : NMData
    {
        public InGameMail(Dictionary<byte, object> data)
            : base(data)
        {
        }

        public InGameMail()
            : base()
        {

        }

        /// <summary>
        /// Goods is copied as its raw string, so it is not parsed here. BeginTime and EndTime go
        /// through their getters, so a mail without them gives the copy concrete times taken at the
        /// moment of copying.
        /// </summary>
        public InGameMail DuplicateMail()
        {
            var mail = new InGameMail();

            mail.MailID = MailID;
            mail.SenderID = SenderID;
            mail.SenderName = SenderName;
            mail.BeginTime = BeginTime;
            mail.EndTime = EndTime;
            mail.Title = Title;
            mail.Message = Message;
            mail.RawGoods = RawGoods;
            mail.IsRead = IsRead;
            mail.IsDel = IsDel;
            mail.IsColl = IsColl;
            mail.IsMail = IsMail;
            mail.Condition = Condition;

            return mail;
        }

        public int MailID
        {
            get { return GetValue<int>((byte) IDs.MailID); }
            set { SetValue<int>((byte) IDs.MailID, value); }
        }

        public int SenderID
        {
            get { return GetValue<int>((byte) IDs.SenderID); }
            set { SetValue<int>((byte) IDs.SenderID, value); }
        }

        public string SenderName
        {
            get { return GetValue<string>((byte) IDs.SenderName); }
            set { SetValue<string>((byte) IDs.SenderName, value); }
        }

        public string Title
        {
            get { return GetValue<string>((byte) IDs.Title); }
            set { SetValue<string>((byte) IDs.Title, value); }
        }

        public string Message
        {
            get { return GetValue<string>((byte) IDs.Message); }
            set { SetValue<string>((byte) IDs.Message, value); }
        }

        public bool IsRead
        {
            get { return GetValue<bool>((byte)IDs.IsRead ); }
            set { SetValue<bool>((byte)IDs.IsRead, value); }
        }

        public bool IsDel
        {
            get { return GetValue<bool>( (byte)IDs.IsDel ); }
            set { SetValue<bool>( (byte) IDs.IsDel, value ); }
        }

        public bool IsColl
        {
            get { return GetValue<bool>( (byte) IDs.IsColl ); }
            set { SetValue<bool>( (byte) IDs.IsColl, value ); }
        }

        public bool IsMail
        {
            get { return GetValue<bool>((byte)IDs.IsMail); }
            set { SetValue<bool>((byte)IDs.IsMail, value); }
        }
        
        public string Condition
        {
            get { return GetValue<string>( (byte)IDs.Condition ); }
            set { SetValue<string>( (byte)IDs.Condition, value ); }
        }

        public List<int> GetConditions()
        {
            // A null or empty Condition yields null, not an empty list.
            if (string.IsNullOrEmpty(Condition))
            {
                return null;
            }
            var array = Condition.Split(new[] { ';' }); // Currently each condition supports 1 sigle condition type id with all IDs in this type.

            List<int> list = new List<int>();

            // Only the first segment is parsed: "12;30;31" gives [12], and a first segment that is
            // not an integer, as in "x;5", gives an empty list.
            int id;
            if (int.TryParse(array[0], out id))
            {
                list.Add(id);
            }

            return list;
        }

        public DateTime BeginTime
        {
            get 
            {
                // Without a stored value the start reads as the current local time, so an unset
                // mail counts as starting now.
                if (Exist((byte)IDs.BeginTime))
                {
                    return DateTime.FromBinary(GetValue<long>((byte)IDs.BeginTime));
                }
                return DateTime.Now;
            }
            // ToBinary keeps the DateTimeKind, which FromBinary restores.
            set { SetValue<long>((byte)IDs.BeginTime, value.ToBinary()); }
        }

        public DateTime EndTime
        {
            get 
            {
                // An unset end reads as one day after the current moment, computed again on every
                // read.
                if (Exist((byte)IDs.EndTime))
                {
                    return DateTime.FromBinary(GetValue<long>((byte)IDs.EndTime));
                }
                return DateTime.Now.AddDays(1);
            }
            set { SetValue<long>((byte)IDs.EndTime, value.ToBinary()); }
        }

        public string RawGoods
        {
            get { return GetValue<string>((byte)IDs.Goods); }
            set { SetValue<string>((byte)IDs.Goods, value); }
        }

        public Dictionary<int, int> Goods
        {
            get 
            {
                // A pair without exactly one comma ends parsing with null, while an exception
                // gives an empty dictionary. A null raw string throws in Split and so gives empty.
                // An empty raw string splits into one part with no comma and so gives null.
                // "5,2;5,1" throws on the duplicate key in Add and gives empty.
                try
                {
                    var rlist = new Dictionary<int, int>();

                    var raw = GetValue<string>( (byte)IDs.Goods );
                    foreach ( var clist in raw.Split( ';' ) )
                    {
                        var cinfo = clist.Split( ',' );
                        if ( cinfo.Length == 2 )
                            rlist.Add( int.Parse( cinfo[0] ), int.Parse( cinfo[1] ) );
                        else
                            return null;
                    }

                    return rlist;
                }
                catch (Exception)
                {
                    return new Dictionary<int, int>();
                }
            }
            set 
            {
                // A null or empty dictionary leaves the stored goods untouched, so goods cannot be
                // cleared through this setter.
                if (value == null || value.Count == 0)
                {
                    return;
                }

                string rawString = "";

                foreach (var v in value)
                {
                    if (!string.IsNullOrEmpty(rawString))
                    {
                        rawString += ";";
                    }
                    // Pairs are joined in the dictionary's enumeration order, e.g. {5:2, 7:1}
                    // becomes "5,2;7,1".
                    rawString += string.Format("{0}{1}{2}", v.Key, ",", v.Value);
                }

                if (!string.IsNullOrEmpty(rawString))
                {
                    SetValue<string>((byte)IDs.Goods, rawString);
                }
            }
        }

        /// <summary>
        /// Key numbers 0 to 12 must stay unique, since each property and DuplicateMail rely on one
        /// entry per key.
        /// </summary>
        private static class IDs
        {
            public const byte MailID = (byte)0;
            public const byte SenderID = (byte)1;
            public const byte SenderName = (byte)2;
            public const byte Title = (byte)3;
            public const byte Message = (byte)4;
            public const byte Goods = (byte)5;
            public const byte BeginTime = (byte)6;
            public const byte EndTime = (byte)7;
            public const byte IsRead = (byte)8;
            public const byte IsDel = (byte)9;
            public const byte IsColl = (byte)10;
            public const byte IsMail = (byte)11;
            public const byte Condition = (byte)12;
        }

    }
}
