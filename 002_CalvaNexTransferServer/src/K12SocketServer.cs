/*
 * SuperSocket server that pairs K12 sessions with requests parsed by a K12ReceiveFilter the
 * factory creates per connection; dispatch stays with the base class.
 */
using SuperSocket.SocketBase.Protocol;
using SuperSocket.SocketBase;

namespace CalvaNex.TransferServer
{
    public class K12SocketServer : AppServer<K12SocketSession, K12RequestInfo>
    {
        public K12SocketServer()
            : base(new DefaultReceiveFilterFactory<K12ReceiveFilter, K12RequestInfo>())
        {
        }

        protected override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            base.ExecuteCommand(session, requestInfo);
        }
    }
}
