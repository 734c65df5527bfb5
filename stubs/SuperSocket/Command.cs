// Stand-in for SuperSocket (SuperSocket.SocketBase.Command): the base of the program's commands.
// The server keeps one instance of each command class and runs it for requests whose key is its Name.
namespace SuperSocket.SocketBase.Command
{
    public interface ICommand
    {
        string Name { get; }
    }

    public abstract class CommandBase<TAppSession, TRequestInfo> : ICommand
        where TAppSession : IAppSession
        where TRequestInfo : Protocol.IRequestInfo
    {
        public virtual string Name
        {
            get { return GetType().Name; }
        }

        public abstract void ExecuteCommand(TAppSession session, TRequestInfo requestInfo);
    }
}
