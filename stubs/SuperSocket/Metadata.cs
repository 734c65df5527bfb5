// Stand-in for SuperSocket (SuperSocket.SocketBase.Metadata): command filter attributes, run by the
// server in Order before (may cancel) and after each command they are put on.
using System;

namespace SuperSocket.SocketBase.Metadata
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true, Inherited = true)]
    public abstract class CommandFilterAttribute : Attribute
    {
        public int Order { get; set; }

        public abstract void OnCommandExecuting(CommandExecutingContext commandContext);

        public abstract void OnCommandExecuted(CommandExecutingContext commandContext);
    }
}
