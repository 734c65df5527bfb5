// Stand-in for SuperSocket (SuperSocket.Facility.Protocol): a receive filter for frames made of a
// fixed-size header that gives the body length, then the body. Bytes are gathered across reads;
// one read may hold several frames or part of one.
using System;
using System.Collections.Generic;
using System.IO;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.Facility.Protocol
{
    public abstract class FixedHeaderReceiveFilter<TRequestInfo> : IReceiveFilter<TRequestInfo>
        where TRequestInfo : IRequestInfo
    {
        private static readonly byte[] emptyBody = new byte[0];
        private readonly int headerSize;
        private byte[] buffer = new byte[0];
        private int count;

        protected FixedHeaderReceiveFilter(int headerSize)
        {
            if (headerSize <= 0)
                throw new ArgumentOutOfRangeException("headerSize");
            this.headerSize = headerSize;
        }

        public int MaxRequestLength { get; set; }

        protected abstract int GetBodyLengthFromHeader(byte[] header, int offset, int length);

        protected abstract TRequestInfo ResolveRequestInfo(ArraySegment<byte> header, byte[] bodyBuffer, int offset, int length);

        public IList<TRequestInfo> Filter(byte[] data, int offset, int length)
        {
            Append(data, offset, length);

            var requests = new List<TRequestInfo>();
            int position = 0;
            while (count - position >= headerSize)
            {
                var header = new byte[headerSize];
                Buffer.BlockCopy(buffer, position, header, 0, headerSize);
                int bodyLength = GetBodyLengthFromHeader(header, 0, headerSize);
                if (bodyLength < 0 || (MaxRequestLength > 0 && bodyLength > MaxRequestLength))
                    throw new InvalidDataException(string.Format("Request body length {0} is out of range.", bodyLength));
                if (count - position - headerSize < bodyLength)
                    break;

                var headerSegment = new ArraySegment<byte>(header, 0, headerSize);
                if (bodyLength == 0)
                    requests.Add(ResolveRequestInfo(headerSegment, emptyBody, 0, 0));
                else
                    requests.Add(ResolveRequestInfo(headerSegment, buffer, position + headerSize, bodyLength));
                position += headerSize + bodyLength;
            }

            if (position > 0)
            {
                Buffer.BlockCopy(buffer, position, buffer, 0, count - position);
                count -= position;
            }
            return requests;
        }

        private void Append(byte[] data, int offset, int length)
        {
            if (length <= 0)
                return;
            if (count + length > buffer.Length)
            {
                var larger = new byte[Math.Max(count + length, buffer.Length * 2)];
                Buffer.BlockCopy(buffer, 0, larger, 0, count);
                buffer = larger;
            }
            Buffer.BlockCopy(data, offset, buffer, count, length);
            count += length;
        }
    }
}
