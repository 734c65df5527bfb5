// Stand-in for SuperSocket (SuperSocket.SocketBase.Protocol): requests (a key and a body) and the
// receive filters that cut a session's incoming bytes into requests, one filter per session.
using System.Collections.Generic;

namespace SuperSocket.SocketBase.Protocol
{
    public interface IRequestInfo
    {
        string Key { get; }
    }

    public class RequestInfo<TBody> : IRequestInfo
    {
        public RequestInfo(string key, TBody body)
        {
            Key = key;
            Body = body;
        }

        public string Key { get; private set; }
        public TBody Body { get; private set; }
    }

    public class BinaryRequestInfo : RequestInfo<byte[]>
    {
        public BinaryRequestInfo(string key, byte[] body)
            : base(key, body)
        {
        }
    }

    // Takes the bytes of one read and returns the requests they complete (bytes of an unfinished
    // request are kept for the next read). Throws when the data breaks the protocol.
    public interface IReceiveFilter<TRequestInfo>
        where TRequestInfo : IRequestInfo
    {
        int MaxRequestLength { get; set; }
        IList<TRequestInfo> Filter(byte[] data, int offset, int length);
    }

    public interface IReceiveFilterFactory<TRequestInfo>
        where TRequestInfo : IRequestInfo
    {
        IReceiveFilter<TRequestInfo> CreateFilter();
    }

    public class DefaultReceiveFilterFactory<TReceiveFilter, TRequestInfo> : IReceiveFilterFactory<TRequestInfo>
        where TRequestInfo : IRequestInfo
        where TReceiveFilter : IReceiveFilter<TRequestInfo>, new()
    {
        public IReceiveFilter<TRequestInfo> CreateFilter()
        {
            return new TReceiveFilter();
        }
    }
}
