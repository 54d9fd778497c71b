// Stand-in for the SNMP library the server calls (Messenger.Get and the types around it); that
// package is not served here. Written from the callers: it sends one SNMPv1 GetRequest over UDP,
// BER-encoded, and decodes the GetResponse. Only the members the server uses are present.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Only V1 is defined and encoded here; SharpSnmpLib also defines V2 and V3.
    /// </summary>
    public enum VersionCode
    {
        V1 = 0,
    }

    public class OctetString
    {
        public byte[] Raw { get; }
        public OctetString(string text) => Raw = Encoding.UTF8.GetBytes(text);
        public OctetString(byte[] raw) => Raw = raw;
        public override string ToString() => Encoding.UTF8.GetString(Raw);
    }

    public class ObjectIdentifier
    {
        public uint[] Arcs { get; }
        public ObjectIdentifier(string dotted) => Arcs = dotted.Trim('.').Split('.').Select(uint.Parse).ToArray();
        public ObjectIdentifier(uint[] arcs) => Arcs = arcs;
        public override string ToString() => string.Join(".", Arcs);
    }

    public class Variable
    {
        public ObjectIdentifier Id { get; }
        /// <summary>The value; its ToString() gives the value as text (numbers in decimal).</summary>
        public object Data { get; }
        /// <summary>
        /// The id-only constructor stores the string "Null" where SharpSnmpLib stores a Null data
        /// object. Get sends only the ids of the requested variables, so this value never goes out.
        /// </summary>
        public Variable(ObjectIdentifier id) : this(id, "Null") { }
        public Variable(ObjectIdentifier id, object data) { Id = id; Data = data; }
    }

    /// <summary>
    /// BER (basic encoding rules) for the few SNMPv1 types a GET needs.
    /// </summary>
    internal static class Ber
    {
        public static byte[] Tlv(byte tag, byte[] content)
        {
            var result = new List<byte> { tag };
            if (content.Length < 0x80)
                result.Add((byte)content.Length);
            else
            {
                var len = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                result.Add((byte)(0x80 | len.Length));
                result.AddRange(len);
            }
            result.AddRange(content);
            return result.ToArray();
        }

        public static byte[] Seq(byte tag, params byte[][] items) => Tlv(tag, items.SelectMany(i => i).ToArray());

        public static byte[] Integer(long value)
        {
            var bytes = BitConverter.GetBytes(value).Reverse().ToList(); // big-endian two's complement
            while (bytes.Count > 1 && ((bytes[0] == 0 && bytes[1] < 0x80) || (bytes[0] == 0xFF && bytes[1] >= 0x80)))
                bytes.RemoveAt(0);
            return Tlv(0x02, bytes.ToArray());
        }

        public static byte[] Oid(ObjectIdentifier oid)
        {
            var arcs = oid.Arcs;
            var content = new List<byte>();
            var values = new List<uint> { arcs[0] * 40 + (arcs.Length > 1 ? arcs[1] : 0) };
            values.AddRange(arcs.Skip(2));
            foreach (var v in values)
            {
                var group = new Stack<byte>();
                var rest = v;
                group.Push((byte)(rest & 0x7F));
                while ((rest >>= 7) > 0)
                    group.Push((byte)(0x80 | (rest & 0x7F)));
                content.AddRange(group);
            }
            return Tlv(0x06, content.ToArray());
        }

        /// <summary>Reads one TLV at pos; returns its tag and content and moves pos past it.</summary>
        public static (byte tag, byte[] content) Read(byte[] data, ref int pos)
        {
            var tag = data[pos++];
            int length = data[pos++];
            if ((length & 0x80) != 0)
            {
                var count = length & 0x7F;
                length = 0;
                for (var i = 0; i < count; i++)
                    length = (length << 8) | data[pos++];
            }
            if (length < 0 || pos + length > data.Length)
                throw new InvalidDataException("Truncated SNMP message");
            var content = data.AsSpan(pos, length).ToArray();
            pos += length;
            return (tag, content);
        }

        public static long ToInteger(byte[] content, bool unsigned)
        {
            long value = (!unsigned && content.Length > 0 && content[0] >= 0x80) ? -1 : 0;
            foreach (var b in content)
                value = (value << 8) | b;
            return value;
        }

        public static ObjectIdentifier ToOid(byte[] content)
        {
            var values = new List<uint>();
            uint current = 0;
            foreach (var b in content)
            {
                current = (current << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0)
                {
                    values.Add(current);
                    current = 0;
                }
            }
            var first = Math.Min(values[0] / 40, 2);
            var arcs = new List<uint> { first, values[0] - first * 40 };
            arcs.AddRange(values.Skip(1));
            return new ObjectIdentifier(arcs.ToArray());
        }

        public static object ToValue(byte tag, byte[] content) => tag switch
        {
            0x02 => ToInteger(content, false),                    // INTEGER
            0x04 => new OctetString(content),                     // OCTET STRING
            0x05 => "Null",                                       // NULL
            0x06 => ToOid(content),                               // OBJECT IDENTIFIER
            0x40 => new IPAddress(content),                       // IpAddress
            0x41 or 0x42 or 0x43 or 0x46 => ToInteger(content, true), // Counter32, Gauge32, TimeTicks, Counter64
            _ => Convert.ToHexString(content),
        };
    }
}

namespace Lextm.SharpSnmpLib.Messaging
{
    public class TimeoutException : Exception
    {
        public TimeoutException(string message) : base(message) { }
    }

    public static class Messenger
    {
        private const byte GetRequestPdu = 0xA0;
        private const byte GetResponsePdu = 0xA2;

        /// <summary>
        /// Sends a GetRequest for the variables' ids and returns the agent's variable bindings.
        /// Throws TimeoutException when no matching response comes within timeout milliseconds.
        /// </summary>
        public static IList<Variable> Get(VersionCode version, IPEndPoint endpoint, OctetString community, IList<Variable> variables, int timeout)
        {
            var requestId = Random.Shared.Next(1, int.MaxValue);
            var bindings = variables.Select(v => Ber.Seq(0x30, Ber.Oid(v.Id), Ber.Tlv(0x05, Array.Empty<byte>()))).ToArray();
            var message = Ber.Seq(0x30,
                Ber.Integer((int)version),
                Ber.Tlv(0x04, community.Raw),
                Ber.Seq(GetRequestPdu, Ber.Integer(requestId), Ber.Integer(0), Ber.Integer(0), Ber.Seq(0x30, bindings)));

            using var socket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            socket.SendTo(message, endpoint);

            var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
            var buffer = new byte[65535];
            while (true)
            {
                var remaining = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                if (remaining <= 0)
                    throw new TimeoutException($"Request timed out after {timeout} ms: {endpoint}");
                socket.ReceiveTimeout = remaining;
                EndPoint from = new IPEndPoint(endpoint.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                int received;
                try
                {
                    received = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException ex) when (ex.SocketErrorCode is SocketError.TimedOut or SocketError.ConnectionReset or SocketError.ConnectionRefused)
                {
                    throw new TimeoutException($"Request timed out after {timeout} ms: {endpoint}");
                }

                var result = ParseResponse(buffer.AsSpan(0, received).ToArray(), requestId);
                if (result != null)
                    return result;
            }
        }

        /// <summary>Returns the bindings of a GetResponse with the given request id, or null for any other datagram.</summary>
        private static IList<Variable>? ParseResponse(byte[] data, int requestId)
        {
            try
            {
                var pos = 0;
                var (tag, message) = Ber.Read(data, ref pos);
                if (tag != 0x30)
                    return null;
                pos = 0;
                Ber.Read(message, ref pos); // version
                Ber.Read(message, ref pos); // community
                var (pduTag, pdu) = Ber.Read(message, ref pos);
                if (pduTag != GetResponsePdu)
                    return null;
                pos = 0;
                if (Ber.ToInteger(Ber.Read(pdu, ref pos).content, false) != requestId)
                    return null;
                var errorStatus = Ber.ToInteger(Ber.Read(pdu, ref pos).content, false);
                var errorIndex = Ber.ToInteger(Ber.Read(pdu, ref pos).content, false);
                // A non-zero error status throws InvalidOperationException here, while
                // SharpSnmpLib's Messenger.Get throws its ErrorException. The catch filter below
                // does not match it, so Get stops waiting and the exception reaches the caller.
                if (errorStatus != 0)
                    throw new InvalidOperationException($"SNMP error status {errorStatus} at index {errorIndex}");
                var list = Ber.Read(pdu, ref pos).content;
                var result = new List<Variable>();
                pos = 0;
                while (pos < list.Length)
                {
                    var binding = Ber.Read(list, ref pos).content;
                    var p = 0;
                    var id = Ber.ToOid(Ber.Read(binding, ref p).content);
                    var (valueTag, value) = Ber.Read(binding, ref p);
                    result.Add(new Variable(id, Ber.ToValue(valueTag, value)));
                }
                return result;
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                return null; // not a well-formed response: keep waiting
            }
        }
    }
}
