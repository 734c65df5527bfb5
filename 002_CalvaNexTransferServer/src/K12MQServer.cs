/*
 * Exposes the shared Easy.MessageHub singleton to callers.
 */
using Easy.MessageHub;

namespace CalvaNex.TransferServer
{
    public class K12MQServer
    {
        public static MessageHub GetMessageHub()
        {
            return MessageHub.Instance;
        }
    }
}
