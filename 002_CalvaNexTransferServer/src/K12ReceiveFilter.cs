/*
 * Splits the incoming TCP stream into K12 requests, each a fixed 14-byte header followed by a body
 * whose length the header gives. SuperSocket first calls GetBodyLengthFromHeader on the header
 * bytes, then passes header and body to ResolveRequestInfo, which builds a K12RequestInfo.
 */
using System;
using System.Linq;
using System.Text;
using SuperSocket.Facility.Protocol;
using SuperSocket.SocketBase.Protocol;
using SuperSocket.Common;
using SuperSocket.SocketBase;

namespace CalvaNex.TransferServer
{
    public class K12ReceiveFilter : FixedHeaderReceiveFilter<K12RequestInfo>
    {
        public K12ReceiveFilter(int headerSize) :
            base(headerSize)
        {
        }

        public K12ReceiveFilter()
            : this(14)
        { 
        }

        protected override int GetBodyLengthFromHeader(byte[] header, int offset, int length)
        {
            //DataLen = 4bytes
            var bodyLength = System.BitConverter.ToInt32(header.Skip(offset + 2).Take(4).ToArray(), 0);
            // A negative length is rejected as invalid data instead of being used to size the
            // body.
            if (bodyLength < 0)
                throw new System.IO.InvalidDataException(string.Format("Invalid body length {0} in header", bodyLength));
            return bodyLength; 
        }

        protected override K12RequestInfo ResolveRequestInfo(ArraySegment<byte> header, byte[] bodyBuffer, int offset, int length)
        {
            // Header bytes 0-1 are the command key.
            var key = Encoding.UTF8.GetString(header.Array, header.Offset, 2);  //先取得Cmd = K12HeaderSpec

            Console.WriteLine(string.Format("收到命令{0}", key));

            // Bytes 6-9 hold the total block count and bytes 10-13 this block's number, read the
            // same way as the length.
            var TotalBlockCount = System.BitConverter.ToInt32(new byte[] { header.Array[header.Offset + 6], header.Array[header.Offset + 7], header.Array[header.Offset + 8], header.Array[header.Offset + 9] }, 0);
            var CurrentBlockNo = System.BitConverter.ToInt32(new byte[] { header.Array[header.Offset + 10], header.Array[header.Offset + 11], header.Array[header.Offset + 12], header.Array[header.Offset + 13] }, 0);

            var data = bodyBuffer.CloneRange(offset, length); //是實際傳輸的data body內容
            
            // ContentLength re-reads bytes 2-5, so it equals the body length.
            var Info = new K12RequestInfo(key, data) {TotalBlockCount = TotalBlockCount ,CurrentBlockNo =CurrentBlockNo , ContentLength = GetBodyLengthFromHeader(header.Array, header.Offset, 4)};

            return Info;
        }
    }
}
