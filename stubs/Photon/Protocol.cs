// Stand-in for the Photon client library's wire protocol: a framing of our own (not Photon's)
// that PhotonPeer and the game-server stand-in both use over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A frame is an int32 body length, then the body: a message type byte and the message.
    /// Init and InitAck carry the application name; Request, Response and Event carry their code
    /// (Response also its return code and debug message) and a byte-keyed parameter map. Each value
    /// is a type byte followed by the value; the reader rebuilds the exact CLR type.
    /// </summary>
    public static class Protocol
    {
        public const byte Init = 0;
        public const byte InitAck = 1;
        public const byte Request = 2;
        public const byte Response = 3;
        public const byte Event = 4;

        private const int MaxFrame = 64 * 1024 * 1024;

        private enum Tag : byte
        {
            Null, Bool, Byte, Short, Int, Long, Float, Double, String,
            ByteArray, ShortArray, IntArray, LongArray, FloatArray, DoubleArray, BoolArray, StringArray,
            ObjectArray, ByteDict, StringDict, IntDict, ByteDictArray,
        }

        public static void WriteInit(Stream stream, byte type, string applicationName)
        {
            Send(stream, type, w => WriteString(w, applicationName));
        }

        public static void WriteRequest(Stream stream, OperationRequest request)
        {
            Send(stream, Request, w =>
            {
                w.Write(request.OperationCode);
                WriteValue(w, request.Parameters ?? new Dictionary<byte, object>());
            });
        }

        public static void WriteResponse(Stream stream, OperationResponse response)
        {
            Send(stream, Response, w =>
            {
                w.Write(response.OperationCode);
                w.Write(response.ReturnCode);
                WriteString(w, response.DebugMessage);
                WriteValue(w, response.Parameters ?? new Dictionary<byte, object>());
            });
        }

        public static void WriteEvent(Stream stream, EventData eventData)
        {
            Send(stream, Event, w =>
            {
                w.Write(eventData.Code);
                WriteValue(w, eventData.Parameters ?? new Dictionary<byte, object>());
            });
        }

        /// <summary>
        /// Reads one frame and returns the application name (Init, InitAck), an OperationRequest,
        /// an OperationResponse or an EventData; null when the stream ends between frames.
        /// </summary>
        public static object Read(Stream stream, out byte type)
        {
            type = 0;
            byte[] head = new byte[4];
            if (!ReadFully(stream, head, true))
                return null;
            int length = BitConverter.ToInt32(head, 0);
            if (length < 1 || length > MaxFrame)
                throw new InvalidDataException("bad frame length " + length);
            byte[] body = new byte[length];
            ReadFully(stream, body, false);

            using (BinaryReader r = new BinaryReader(new MemoryStream(body), Encoding.UTF8))
            {
                type = r.ReadByte();
                switch (type)
                {
                    case Init:
                    case InitAck:
                        return ReadString(r);
                    case Request:
                        return new OperationRequest { OperationCode = r.ReadByte(), Parameters = (Dictionary<byte, object>)ReadValue(r) };
                    case Response:
                        return new OperationResponse { OperationCode = r.ReadByte(), ReturnCode = r.ReadInt16(), DebugMessage = ReadString(r), Parameters = (Dictionary<byte, object>)ReadValue(r) };
                    case Event:
                        return new EventData { Code = r.ReadByte(), Parameters = (Dictionary<byte, object>)ReadValue(r) };
                    default:
                        throw new InvalidDataException("bad message type " + type);
                }
            }
        }

        private static void Send(Stream stream, byte type, Action<BinaryWriter> body)
        {
            MemoryStream ms = new MemoryStream();
            using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8, true))
            {
                w.Write(0);
                w.Write(type);
                body(w);
            }
            byte[] frame = ms.ToArray();
            BitConverter.GetBytes(frame.Length - 4).CopyTo(frame, 0);
            lock (stream)
            {
                stream.Write(frame, 0, frame.Length);
                stream.Flush();
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    if (read == 0 && endAllowed)
                        return false;
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return true;
        }

        private static void WriteString(BinaryWriter w, string s)
        {
            if (s == null)
            {
                w.Write(-1);
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            w.Write(bytes.Length);
            w.Write(bytes);
        }

        private static string ReadString(BinaryReader r)
        {
            int length = r.ReadInt32();
            return length < 0 ? null : Encoding.UTF8.GetString(r.ReadBytes(length));
        }

        private static void WriteValue(BinaryWriter w, object value)
        {
            switch (value)
            {
                case null: w.Write((byte)Tag.Null); break;
                case bool v: w.Write((byte)Tag.Bool); w.Write(v); break;
                case byte v: w.Write((byte)Tag.Byte); w.Write(v); break;
                case short v: w.Write((byte)Tag.Short); w.Write(v); break;
                case int v: w.Write((byte)Tag.Int); w.Write(v); break;
                case long v: w.Write((byte)Tag.Long); w.Write(v); break;
                case float v: w.Write((byte)Tag.Float); w.Write(v); break;
                case double v: w.Write((byte)Tag.Double); w.Write(v); break;
                case string v: w.Write((byte)Tag.String); WriteString(w, v); break;
                case Enum v: WriteValue(w, Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()))); break;
                case byte[] v: w.Write((byte)Tag.ByteArray); w.Write(v.Length); w.Write(v); break;
                case short[] v: w.Write((byte)Tag.ShortArray); w.Write(v.Length); foreach (short x in v) w.Write(x); break;
                case int[] v: w.Write((byte)Tag.IntArray); w.Write(v.Length); foreach (int x in v) w.Write(x); break;
                case long[] v: w.Write((byte)Tag.LongArray); w.Write(v.Length); foreach (long x in v) w.Write(x); break;
                case float[] v: w.Write((byte)Tag.FloatArray); w.Write(v.Length); foreach (float x in v) w.Write(x); break;
                case double[] v: w.Write((byte)Tag.DoubleArray); w.Write(v.Length); foreach (double x in v) w.Write(x); break;
                case bool[] v: w.Write((byte)Tag.BoolArray); w.Write(v.Length); foreach (bool x in v) w.Write(x); break;
                case string[] v when v.GetType() == typeof(string[]):
                    w.Write((byte)Tag.StringArray); w.Write(v.Length); foreach (string x in v) WriteString(w, x); break;
                case Dictionary<byte, object>[] v when v.GetType() == typeof(Dictionary<byte, object>[]):
                    w.Write((byte)Tag.ByteDictArray); w.Write(v.Length); foreach (Dictionary<byte, object> x in v) WriteValue(w, x); break;
                case object[] v when v.GetType() == typeof(object[]):
                    w.Write((byte)Tag.ObjectArray); w.Write(v.Length); foreach (object x in v) WriteValue(w, x); break;
                case Dictionary<byte, object> v:
                    w.Write((byte)Tag.ByteDict); w.Write(v.Count);
                    foreach (KeyValuePair<byte, object> kv in v) { w.Write(kv.Key); WriteValue(w, kv.Value); }
                    break;
                case Dictionary<string, object> v:
                    w.Write((byte)Tag.StringDict); w.Write(v.Count);
                    foreach (KeyValuePair<string, object> kv in v) { WriteString(w, kv.Key); WriteValue(w, kv.Value); }
                    break;
                case Dictionary<int, object> v:
                    w.Write((byte)Tag.IntDict); w.Write(v.Count);
                    foreach (KeyValuePair<int, object> kv in v) { w.Write(kv.Key); WriteValue(w, kv.Value); }
                    break;
                default:
                    throw new NotSupportedException("cannot serialize a value of type " + value.GetType());
            }
        }

        private static object ReadValue(BinaryReader r)
        {
            Tag tag = (Tag)r.ReadByte();
            switch (tag)
            {
                case Tag.Null: return null;
                case Tag.Bool: return r.ReadBoolean();
                case Tag.Byte: return r.ReadByte();
                case Tag.Short: return r.ReadInt16();
                case Tag.Int: return r.ReadInt32();
                case Tag.Long: return r.ReadInt64();
                case Tag.Float: return r.ReadSingle();
                case Tag.Double: return r.ReadDouble();
                case Tag.String: return ReadString(r);
                case Tag.ByteArray: return r.ReadBytes(r.ReadInt32());
                case Tag.ShortArray: return ReadArray(r, x => x.ReadInt16());
                case Tag.IntArray: return ReadArray(r, x => x.ReadInt32());
                case Tag.LongArray: return ReadArray(r, x => x.ReadInt64());
                case Tag.FloatArray: return ReadArray(r, x => x.ReadSingle());
                case Tag.DoubleArray: return ReadArray(r, x => x.ReadDouble());
                case Tag.BoolArray: return ReadArray(r, x => x.ReadBoolean());
                case Tag.StringArray: return ReadArray(r, ReadString);
                case Tag.ObjectArray: return ReadArray(r, ReadValue);
                case Tag.ByteDictArray: return ReadArray(r, x => (Dictionary<byte, object>)ReadValue(x));
                case Tag.ByteDict:
                    {
                        int n = r.ReadInt32();
                        Dictionary<byte, object> d = new Dictionary<byte, object>(n);
                        for (int i = 0; i < n; i++) { byte k = r.ReadByte(); d[k] = ReadValue(r); }
                        return d;
                    }
                case Tag.StringDict:
                    {
                        int n = r.ReadInt32();
                        Dictionary<string, object> d = new Dictionary<string, object>(n);
                        for (int i = 0; i < n; i++) { string k = ReadString(r); d[k] = ReadValue(r); }
                        return d;
                    }
                case Tag.IntDict:
                    {
                        int n = r.ReadInt32();
                        Dictionary<int, object> d = new Dictionary<int, object>(n);
                        for (int i = 0; i < n; i++) { int k = r.ReadInt32(); d[k] = ReadValue(r); }
                        return d;
                    }
                default:
                    throw new InvalidDataException("bad value type " + tag);
            }
        }

        private static T[] ReadArray<T>(BinaryReader r, Func<BinaryReader, T> read)
        {
            int n = r.ReadInt32();
            if (n < 0 || n > r.BaseStream.Length)
                throw new InvalidDataException("bad array length " + n);
            T[] a = new T[n];
            for (int i = 0; i < n; i++)
                a[i] = read(r);
            return a;
        }
    }
}
