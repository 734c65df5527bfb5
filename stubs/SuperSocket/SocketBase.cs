// Stand-in for SuperSocket (SuperSocket.SocketBase): a small working TCP server. AppServer listens
// with a TcpListener, makes one AppSession per connection (each read on its own thread), cuts the
// bytes into requests with the session's receive filter and runs the command whose Name is the
// request's key, with the command's filter attributes around it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using SuperSocket.SocketBase.Command;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Logging;
using SuperSocket.SocketBase.Metadata;
using SuperSocket.SocketBase.Protocol;

namespace SuperSocket.SocketBase
{
    public enum ServerState
    {
        NotInitialized,
        Initializing,
        NotStarted,
        Starting,
        Running,
        Stopping
    }

    public enum CloseReason
    {
        Unknown,
        ServerShutdown,
        ClientClosing,
        ServerClosing,
        ApplicationError,
        SocketError,
        TimeOut,
        ProtocolError,
        InternalError
    }

    public delegate void SessionHandler<TAppSession>(TAppSession session)
        where TAppSession : IAppSession;

    public delegate void SessionHandler<TAppSession, TParam>(TAppSession session, TParam value)
        where TAppSession : IAppSession;

    public interface IAppSession
    {
        string SessionID { get; }
        IDictionary<object, object> Items { get; }
        ILog Logger { get; }
        bool Connected { get; }
        void Close();
        void Send(byte[] data, int offset, int length);
        void Send(string message);
        bool TrySend(byte[] data, int offset, int length);
    }

    public class CommandExecutingContext
    {
        public IAppSession Session { get; set; }
        public IRequestInfo RequestInfo { get; set; }
        public ICommand CurrentCommand { get; set; }
        public bool Cancel { get; set; }
    }

    public abstract class AppServer<TAppSession, TRequestInfo>
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
        where TRequestInfo : IRequestInfo
    {
        private readonly object stateLock = new object();
        private readonly IReceiveFilterFactory<TRequestInfo> receiveFilterFactory;
        private readonly ConcurrentDictionary<string, TAppSession> sessions = new ConcurrentDictionary<string, TAppSession>();
        private readonly Dictionary<string, CommandBase<TAppSession, TRequestInfo>> commands =
            new Dictionary<string, CommandBase<TAppSession, TRequestInfo>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<Type, CommandFilterAttribute[]> commandFilters = new Dictionary<Type, CommandFilterAttribute[]>();
        private TcpListener listener;
        private volatile ServerState state = ServerState.NotInitialized;

        protected AppServer(IReceiveFilterFactory<TRequestInfo> receiveFilterFactory)
        {
            if (receiveFilterFactory == null)
                throw new ArgumentNullException("receiveFilterFactory");
            this.receiveFilterFactory = receiveFilterFactory;
            Logger = new Log4NetLogFactory().GetLog(GetType().Name);
        }

        public event SessionHandler<TAppSession> NewSessionConnected;

        public event SessionHandler<TAppSession, CloseReason> SessionClosed;

        public IServerConfig Config { get; private set; }

        public ServerState State
        {
            get { return state; }
        }

        public ILog Logger { get; private set; }

        internal Encoding TextEncoding { get; private set; }

        public bool Setup(IServerConfig config)
        {
            if (config == null)
                throw new ArgumentNullException("config");
            lock (stateLock)
            {
                if (state != ServerState.NotInitialized && state != ServerState.NotStarted)
                    return false;
                state = ServerState.Initializing;
                try
                {
                    Config = config;
                    TextEncoding = Encoding.GetEncoding(config.TextEncoding);
                    LoadCommands();
                    state = ServerState.NotStarted;
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Error("Server setup failed.", e);
                    state = ServerState.NotInitialized;
                    return false;
                }
            }
        }

        public bool Start()
        {
            lock (stateLock)
            {
                if (state == ServerState.Running)
                    return true;
                if (state != ServerState.NotStarted)
                    return false;
                state = ServerState.Starting;
                try
                {
                    listener = new TcpListener(ParseAddress(Config.Ip), Config.Port);
                    listener.Start();
                }
                catch (Exception e)
                {
                    Logger.Error(string.Format("Failed to listen on {0}:{1}.", Config.Ip, Config.Port), e);
                    listener = null;
                    state = ServerState.NotStarted;
                    return false;
                }
                var thread = new Thread(AcceptLoop) { IsBackground = true, Name = GetType().Name + " accept" };
                thread.Start(listener);
                state = ServerState.Running;
                return true;
            }
        }

        public void Stop()
        {
            lock (stateLock)
            {
                if (state != ServerState.Running)
                    return;
                state = ServerState.Stopping;
                try
                {
                    listener.Stop();
                }
                catch (Exception e)
                {
                    Logger.Error("Failed to stop the listener.", e);
                }
                listener = null;
                foreach (var session in sessions.Values.ToArray())
                {
                    session.Close(CloseReason.ServerShutdown);
                }
                state = ServerState.NotStarted;
            }
        }

        protected virtual void ExecuteCommand(TAppSession session, TRequestInfo requestInfo)
        {
            CommandBase<TAppSession, TRequestInfo> command;
            if (requestInfo == null || requestInfo.Key == null || !commands.TryGetValue(requestInfo.Key, out command))
            {
                session.RaiseUnknownRequest(requestInfo);
                return;
            }

            var context = new CommandExecutingContext { Session = session, RequestInfo = requestInfo, CurrentCommand = command };
            var filters = commandFilters[command.GetType()];
            try
            {
                foreach (var filter in filters)
                {
                    filter.OnCommandExecuting(context);
                }
                if (context.Cancel)
                    return;
                command.ExecuteCommand(session, requestInfo);
                foreach (var filter in filters)
                {
                    filter.OnCommandExecuted(context);
                }
            }
            catch (Exception e)
            {
                session.RaiseException(e);
            }
        }

        internal void RunRequest(TAppSession session, TRequestInfo requestInfo)
        {
            try
            {
                ExecuteCommand(session, requestInfo);
            }
            catch (Exception e)
            {
                session.RaiseException(e);
            }
        }

        internal void OnSessionStarted(TAppSession session)
        {
            var handler = NewSessionConnected;
            if (handler == null)
                return;
            try
            {
                handler(session);
            }
            catch (Exception e)
            {
                Logger.Error("NewSessionConnected handler failed.", e);
            }
        }

        internal void OnSessionClosed(TAppSession session, CloseReason reason)
        {
            TAppSession removed;
            sessions.TryRemove(session.SessionID, out removed);
            var handler = SessionClosed;
            if (handler == null)
                return;
            try
            {
                handler(session, reason);
            }
            catch (Exception e)
            {
                Logger.Error("SessionClosed handler failed.", e);
            }
        }

        private void AcceptLoop(object state)
        {
            var tcpListener = (TcpListener)state;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcpListener.AcceptTcpClient();
                }
                catch (Exception e)
                {
                    if (listener == tcpListener && Config.LogAllSocketException)
                        Logger.Error("Accept failed.", e);
                    return;
                }
                if (listener != tcpListener)
                {
                    client.Close();
                    return;
                }
                if (Config.MaxConnectionNumber > 0 && sessions.Values.Count(s => s.Connected) >= Config.MaxConnectionNumber)
                {
                    Logger.InfoFormat("Connection refused: the limit of {0} sessions is reached.", Config.MaxConnectionNumber);
                    client.Close();
                    continue;
                }

                var session = new TAppSession();
                session.Initialize(this, client, receiveFilterFactory.CreateFilter());
                sessions[session.SessionID] = session;
                if (listener != tcpListener)
                {
                    // Never started, so no receive ends it: the socket is closed here.
                    session.Close(CloseReason.ServerShutdown);
                    client.Close();
                    return;
                }
                session.StartReceiving();
            }
        }

        private void LoadCommands()
        {
            var assemblies = new List<Assembly>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (Config.CommandAssemblies != null)
            {
                foreach (var assemblyConfig in Config.CommandAssemblies)
                {
                    if (assemblyConfig == null || string.IsNullOrWhiteSpace(assemblyConfig.Assembly))
                        continue;
                    if (names.Add(assemblyConfig.Assembly.Trim()))
                        assemblies.Add(LoadAssembly(assemblyConfig.Assembly.Trim()));
                }
            }

            commands.Clear();
            commandFilters.Clear();
            foreach (var assembly in assemblies)
            {
                foreach (var type in GetTypes(assembly))
                {
                    if (type == null || !type.IsClass || type.IsAbstract || type.ContainsGenericParameters
                        || !typeof(CommandBase<TAppSession, TRequestInfo>).IsAssignableFrom(type)
                        || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    var command = (CommandBase<TAppSession, TRequestInfo>)Activator.CreateInstance(type);
                    if (command.Name == null || commands.ContainsKey(command.Name))
                    {
                        Logger.ErrorFormat("Command {0} skipped: its name '{1}' is empty or already taken.", type.FullName, command.Name);
                        continue;
                    }
                    commands.Add(command.Name, command);
                    commandFilters[type] = type.GetCustomAttributes(typeof(CommandFilterAttribute), true)
                        .Cast<CommandFilterAttribute>().OrderBy(f => f.Order).ToArray();
                }
            }
        }

        private static Assembly LoadAssembly(string name)
        {
            foreach (var loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (string.Equals(loaded.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                    return loaded;
            }
            return Assembly.Load(name);
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static IPAddress ParseAddress(string ip)
        {
            if (ip.Equals("Any", StringComparison.OrdinalIgnoreCase))
                return IPAddress.Any;
            return IPAddress.Parse(ip);
        }
    }

    public abstract class AppSession<TAppSession, TRequestInfo> : IAppSession
        where TAppSession : AppSession<TAppSession, TRequestInfo>, new()
        where TRequestInfo : IRequestInfo
    {
        private static ILog defaultLogger;
        private readonly object sendLock = new object();
        private TcpClient client;
        private NetworkStream stream;
        private IReceiveFilter<TRequestInfo> receiveFilter;
        private int closed;
        private CloseReason closeReason;

        protected AppSession()
        {
            SessionID = Guid.NewGuid().ToString();
            Items = new ConcurrentDictionary<object, object>();
        }

        public string SessionID { get; private set; }

        public AppServer<TAppSession, TRequestInfo> AppServer { get; private set; }

        public IDictionary<object, object> Items { get; private set; }

        public ILog Logger
        {
            get
            {
                if (AppServer != null)
                    return AppServer.Logger;
                return defaultLogger ?? (defaultLogger = new Log4NetLogFactory().GetLog(GetType().Name));
            }
        }

        public bool Connected
        {
            get { return client != null && Volatile.Read(ref closed) == 0; }
        }

        public void Close()
        {
            Close(CloseReason.ServerClosing);
        }

        public void Send(byte[] data, int offset, int length)
        {
            TrySend(data, offset, length);
        }

        public void Send(string message)
        {
            var encoding = AppServer != null ? AppServer.TextEncoding : Encoding.UTF8;
            var data = encoding.GetBytes(message ?? string.Empty);
            TrySend(data, 0, data.Length);
        }

        public bool TrySend(byte[] data, int offset, int length)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (offset < 0 || length < 0 || offset + length > data.Length)
                throw new ArgumentOutOfRangeException("length");
            if (!Connected)
                return false;
            try
            {
                lock (sendLock)
                {
                    stream.Write(data, offset, length);
                }
                return true;
            }
            catch (Exception e)
            {
                LogSocketException("Send failed.", e);
                Close(CloseReason.SocketError);
                return false;
            }
        }

        protected virtual void OnSessionStarted()
        {
        }

        protected virtual void HandleException(Exception e)
        {
            Logger.Error(string.Format("Session {0}: {1}", SessionID, e.Message), e);
        }

        protected virtual void HandleUnknownRequest(TRequestInfo requestInfo)
        {
        }

        protected virtual void OnSessionClosed(CloseReason reason)
        {
        }

        internal void Initialize(AppServer<TAppSession, TRequestInfo> appServer, TcpClient tcpClient, IReceiveFilter<TRequestInfo> filter)
        {
            AppServer = appServer;
            client = tcpClient;
            stream = tcpClient.GetStream();
            receiveFilter = filter;
            receiveFilter.MaxRequestLength = appServer.Config.MaxRequestLength;
            if (appServer.Config.SendTimeOut > 0)
                tcpClient.SendTimeout = appServer.Config.SendTimeOut;
        }

        internal void StartReceiving()
        {
            var thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "Session " + SessionID };
            thread.Start();
        }

        internal void RaiseException(Exception e)
        {
            try
            {
                HandleException(e);
            }
            catch (Exception inner)
            {
                Logger.Error("HandleException failed.", inner);
            }
        }

        internal void RaiseUnknownRequest(TRequestInfo requestInfo)
        {
            try
            {
                HandleUnknownRequest(requestInfo);
            }
            catch (Exception e)
            {
                RaiseException(e);
            }
        }

        /// <summary>
        /// Ends the sending side; the session's receive ends when the peer closes too, and raises SessionClosed
        /// on the session's own thread.
        /// </summary>
        internal void Close(CloseReason reason)
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            closeReason = reason;
            try
            {
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
            }
        }

        private void ReceiveLoop()
        {
            try
            {
                OnSessionStarted();
            }
            catch (Exception e)
            {
                RaiseException(e);
            }
            AppServer.OnSessionStarted((TAppSession)this);

            int size = AppServer.Config.ReceiveBufferSize > 0 ? AppServer.Config.ReceiveBufferSize : 4096;
            var buffer = new byte[size];
            while (true)
            {
                int read;
                try
                {
                    read = stream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception e)
                {
                    if (Connected)
                        LogSocketException("Receive failed.", e);
                    Close(CloseReason.SocketError);
                    break;
                }
                if (read == 0)
                {
                    Close(CloseReason.ClientClosing);
                    break;
                }

                IList<TRequestInfo> requests;
                try
                {
                    requests = receiveFilter.Filter(buffer, 0, read);
                }
                catch (Exception e)
                {
                    Logger.Error(string.Format("Session {0}: protocol error.", SessionID), e);
                    Close(CloseReason.ProtocolError);
                    break;
                }
                foreach (var request in requests)
                {
                    if (!Connected)
                        break;
                    AppServer.RunRequest((TAppSession)this, request);
                }
            }
            client.Close();
            try
            {
                OnSessionClosed(closeReason);
            }
            catch (Exception e)
            {
                Logger.Error("OnSessionClosed failed.", e);
            }
            AppServer.OnSessionClosed((TAppSession)this, closeReason);
        }

        private void LogSocketException(string message, Exception e)
        {
            if (AppServer != null && AppServer.Config.LogAllSocketException)
                Logger.Error(string.Format("Session {0}: {1}", SessionID, message), e);
        }
    }
}
