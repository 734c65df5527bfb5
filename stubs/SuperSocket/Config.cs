// Stand-in for SuperSocket (SuperSocket.SocketBase.Config): the server settings the program
// builds in MainForm (address, port, buffer sizes, encoding, connection limit, command assemblies).
using System.Collections.Generic;

namespace SuperSocket.SocketBase.Config
{
    public interface ICommandAssemblyConfig
    {
        string Assembly { get; }
    }

    public class CommandAssemblyConfig : ICommandAssemblyConfig
    {
        public string Assembly { get; set; }
    }

    public interface IServerConfig
    {
        string Ip { get; }
        int Port { get; }
        int ReceiveBufferSize { get; }
        int MaxRequestLength { get; }
        string TextEncoding { get; }
        int SendTimeOut { get; }
        int MaxConnectionNumber { get; }
        bool LogAllSocketException { get; }
        IEnumerable<ICommandAssemblyConfig> CommandAssemblies { get; }
    }

    public class ServerConfig : IServerConfig
    {
        public string Ip { get; set; }
        public int Port { get; set; }
        public int ReceiveBufferSize { get; set; }
        public int MaxRequestLength { get; set; }
        public string TextEncoding { get; set; }
        public int SendTimeOut { get; set; }
        public int MaxConnectionNumber { get; set; }
        public bool LogAllSocketException { get; set; }
        public IEnumerable<ICommandAssemblyConfig> CommandAssemblies { get; set; }
    }
}
