// Stand-in for the K12AnswerAdapter base-station library: the manager of the USB base station.
// There is no device: Open() "plugs in" a simulated base (raising INDEV), sent frames are kept in
// GetCommandManager().SentFrames, and Receive(status, model) hands a keypad's frame to the
// receive-data handlers as the base would.
using System.Collections.Generic;

namespace K12AnswerAdapter
{
    public delegate void DeviceChangedHandler(BaseStatus status);

    public delegate void ReceiveDataHandler(ResponseStatus status, BaseModel model);

    /// <summary>Raw frames to and from the base (flag 1: received), for logging.</summary>
    public delegate void BackDataHandler(byte[] data, int flag);

    public class BaseManager
    {
        private static readonly BaseManager _instance = new BaseManager();
        private readonly object _sync = new object();
        private readonly CommandManager _commandManager;
        private DeviceChangedHandler _deviceChanged;
        private ReceiveDataHandler _receiveData;

        private BaseManager()
        {
            _commandManager = new CommandManager(this);
        }

        public static BaseManager GetInstance()
        {
            return _instance;
        }

        /// <summary>True once Open() has opened the simulated base.</summary>
        public bool IsOpen { get; private set; }

        /// <summary>With add true the handler is kept, with false it is dropped.</summary>
        public void SetDeviceChangedHandler(DeviceChangedHandler handler, bool add)
        {
            lock (_sync)
            {
                _deviceChanged -= handler;
                if (add)
                    _deviceChanged += handler;
            }
        }

        public void SetReceiveDataHandler(ReceiveDataHandler handler, bool add)
        {
            lock (_sync)
            {
                _receiveData -= handler;
                if (add)
                    _receiveData += handler;
            }
        }

        public void SetBackDataHandler(BackDataHandler handler, bool add)
        {
        }

        /// <summary>The stand-in sends each frame once and never repeats it.</summary>
        public void SetRepeateCmdInfo(int cmd, int times, int ms)
        {
        }

        public void SetNewDefice(bool isNew)
        {
        }

        /// <summary>Opens the simulated base; the first time, raises the device-changed handlers with INDEV.</summary>
        public bool Open()
        {
            DeviceChangedHandler handler;
            lock (_sync)
            {
                if (IsOpen)
                    return true;
                IsOpen = true;
                handler = _deviceChanged;
            }
            handler?.Invoke(BaseStatus.INDEV);
            return true;
        }

        public CommandManager GetCommandManager()
        {
            return _commandManager;
        }

        /// <summary>Hands a keypad's (or the base's) decoded frame to the receive-data handlers.</summary>
        public void Receive(ResponseStatus status, BaseModel model)
        {
            ReceiveDataHandler handler;
            lock (_sync)
            {
                handler = _receiveData;
            }
            handler?.Invoke(status, model);
        }
    }

    public class CommandManager
    {
        private readonly BaseManager _owner;
        private readonly List<byte[]> _sentFrames = new List<byte[]>();

        internal CommandManager(BaseManager owner)
        {
            _owner = owner;
        }

        /// <summary>A copy of every frame sent so far (SendCommand and RepeatSendCommand), oldest first.</summary>
        public IReadOnlyList<byte[]> SentFrames
        {
            get
            {
                lock (_sentFrames)
                {
                    return _sentFrames.ToArray();
                }
            }
        }

        /// <summary>Keeps the frame; "" means sent, any other text is the error.</summary>
        public string SendCommand(byte[] data, bool isRepeat)
        {
            if (!_owner.IsOpen)
                return "Base station is not open";
            if (data == null || data.Length == 0)
                return "No data to send";
            lock (_sentFrames)
            {
                _sentFrames.Add((byte[])data.Clone());
            }
            return string.Empty;
        }

        public void RepeatSendCommand(byte[] data)
        {
            SendCommand(data, false);
        }
    }
}
