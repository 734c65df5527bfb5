using SuperSocket.SocketBase.Protocol;

namespace CalvaNex.TransferServer
{
    public class K12RequestInfo: BinaryRequestInfo
    {
        public int ContentLength { get; set; }
        public int TotalBlockCount { get; set; }
        /// <summary>
        /// The block numbers are copied straight from header bytes 6–13 with no range check.
        /// </summary>
        public int CurrentBlockNo { get; set; }
        public string CRC32 { get; set;}
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryRequestInfo"/> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="body">The body.</param>
        public K12RequestInfo(string key, byte[] body)
            : base(key, body)
        {
        }
    }
}
