/*
 * Hosts a SuperSocket server for one client connection and advertises its ports by UDP broadcast
 * on every local address. Commands arrive through MessageHub subscriptions and through events on
 * singleton managers, and this form turns them into opening, paging, hiding and closing child
 * windows: documents, pictures, random pickers, media players and live views. The static
 * SocketSessionEntity.Clients list is filled and emptied by the session handlers, and nearly every
 * send loop reads it; Memory holds class, teacher and student data. The centre panel swaps between
 * QR code, success, error and server-not-started controls, and a one-second timer rechecks the
 * configured address to drive those swaps. Most handlers use Invoke or BeginInvoke to reach the UI
 * thread before touching forms, and a disconnect closes windows, then clears memory, then returns
 * to the QR view.
 */
using K12AnswerAdapter;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Command;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Logging;
using SuperSocket.SocketBase.Protocol;
using CalvaNex.PlatForm.EnvironmentSet;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Properties;
using CalvaNex.PlatForm.Service;
using CalvaNex.PlatForm.UControl;
using CalvaNex.PlatForm.Upgrade;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using Easy.MessageHub;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using CloseReason = SuperSocket.SocketBase.CloseReason;

namespace CalvaNex.PlatForm
{
    /// <summary>
    /// Handlers are attached with += only and no line in this class removes them, so each
    /// constructed instance stays subscribed to the singleton managers and static events for the
    /// life of the process.
    /// </summary>
    public class MainForm : Form
    {

        #region 定时距离
        /// <summary>
        /// A System.Timers.Timer, so its Elapsed handler runs on a thread-pool thread rather than
        /// the UI thread; it is rebuilt on every new session connection.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// 断开文档窗体
        /// </summary>
        public static Action DisconCloseDocumentViewEventHandler;
        /// <summary>
        /// Opened and closed by LiveUdpModel flags; recreated when the previous instance is null or
        /// already disposed.
        /// </summary>
        private FrmLive frmLive;
        /// <summary>
        /// Created lazily on the first LiveCommandInfo and set back to null when a stop body
        /// arrives, so the next start builds a new form.
        /// </summary>
        private FrmLiveVLC frmLiveVLC;

        /// <summary>
        /// 心跳包
        /// </summary>
        private void IntitMonitorHeartBeatTime()
        {
            // 10 000 ms, so the monitor checks at the same pace as the 10-second tolerance it
            // applies to HeartBeatTime.
            int TimerInterval = 10000;
            // Disposing the previous timer keeps a reconnect from leaving two timers that both run
            // the timeout check.
            if (timer != null)
            {
                timer.Dispose();
            }
            timer = new System.Timers.Timer(TimerInterval);
            // AutoReset true makes the check repeat every interval until
            // MonitorHeartBeatTimeOutExcute turns it off.
            timer.AutoReset = true;
            timer.Enabled = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(MonitorHeartBeatTimeOutExcute);
        }

        /// <summary>
        /// Matches the TimerCallback signature. Sends an empty body under command "04" to every
        /// non-null client; an exception on any client ends the loop for the clients after it and
        /// is logged.
        /// </summary>
        private static void timerHeartBeat(object state)
        {
            try
            {
                for (int i = 0; i < SocketSessionEntity.Clients.Count; i++)
                {
                    if (SocketSessionEntity.Clients[i] != null)
                    {
                        // The packet is rebuilt for each client even though its content is
                        // identical.
                        byte[] array = Utility.PackageHelper.MessageToBytes("", "04");
                        SocketSessionEntity.Clients[i].Send(array, 0, array.Length);
                    }
                }
            }
            catch (Exception e)
            {
                LoggerUtil.GetInstance().Error("心跳包ERROR", e);
            }
        }

        /// <summary>
        /// Looks only at the first client, since MaxConnectionNumber is 1. Once the session has
        /// been idle for more than 10 seconds and no screen recording is active, it logs and
        /// disables the timer, so no further checks run until the next connection builds a new
        /// timer. Example: HeartBeatTime at t, check at t+11 s, so t+10 s is earlier than now,
        /// CompareTo returns a positive value and the timer stops.
        /// </summary>
        private void MonitorHeartBeatTimeOutExcute(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (SocketSessionEntity.Clients.Count > 0)
            {
                DateTime dt1 = DateTime.Now;
                // In this class HeartBeatTime is set only when the session connects and before
                // each PPT image package is sent.
                if (dt1.CompareTo(SocketSessionEntity.Clients.First().HeartBeatTime.AddSeconds(10)) > 0 && (!CacheScreenRecordStatus.ScrRecordStatu))
                {
                    LoggerUtil.GetInstance().Info("执行超时。。。。。。。。。");
                    timer.Enabled = false;
                }
            }
        }

#endregion

        /// <summary>
        /// Static, and replaced by every MainForm construction; the same log4net logger is handed
        /// to LoggerUtil and is also used directly in GoToPageForm.
        /// </summary>
        public static ILog Logger;
        /// <summary>
        /// Cursor offset inside the form captured on MouseDown, used to drag the borderless window.
        /// </summary>
        private Point mPoint;
        private FrmCanUpgrade frmCanUpgrade;
        /// <summary>
        /// Counts Start retries of a server that reports NotStarted. Retries are allowed while the
        /// count is 3 or less, so at most four, and the count is never reset in this class.
        /// </summary>
        private int _serverFailRestartCount;
        private readonly DocumentControlManager _docManager;
        private readonly RandomAnswerManager _randAnwerManager;
        private readonly RandomGroupManager _randGroupManager;
        private readonly FlashDiskManager _flashDiskManager;
        /// <summary>
        /// Keyed by the document file name. The same string is stored as the view's Tag, which
        /// GoToPageForm matches against Application.OpenForms.
        /// </summary>
        private Dictionary<string, OfficeDocementView> dicDocumentForm;
        /// <summary>
        /// Same keying scheme as dicDocumentForm, for PDF views.
        /// </summary>
        private Dictionary<string, PdfDocumentView> dicPDFDocumentForm;
        private RandomAnswer randAnswerForm;
        private RandomGroup randGroupForm;
        private RandomGroupResult randomGroupResult;
        private OfficeDocementView view;
        private AttendClassForm _attend;
        /// <summary>
        /// Created lazily and reused. Set back to null when the success view is shown, so the next
        /// QR navigation builds a new control and subscribes to its startup event again.
        /// </summary>
        private QRCodeControl qRCodeControl;
        private SuccControl succControl;
        private NetworkFailControl networkFailControl;
        private ServerNotStart serverNotStartControl;
        /// <summary>
        /// Built on each QR startup request and read by the network-check tick, which compares its
        /// InterNetwork with the configured address.
        /// </summary>
        private NetworkInterfaceInfo networkInterfaceInfo;
        /// <summary>
        /// Replaced by a new server whenever StartupSuperSocketService runs.
        /// </summary>
        private K12SocketServer _appServer;
        /// <summary>
        /// Alternates on each double-click of the base-station label; the hidden menu opens on
        /// every second double-click.
        /// </summary>
        private bool isDClick;

        private IContainer components;
        private Label lbBsaeState;
        private PictureBox picBoxBaseSate;
        private BoxControl boxCtrlMenu;
        private Label lblVersion;
        private Panel pnlContainer;
        /// <summary>
        /// Designer-created one-second WinForms timer. It starts disabled and is enabled the first
        /// time the QR view is navigated to.
        /// </summary>
        private System.Windows.Forms.Timer tmrCheckNetworkIsFail;

        public MainForm()
        {
            // Must run before InitStyle and every other step here, because they read
            // designer-created controls such as pnlContainer.
            InitializeComponent();
            InitStyle();
            this.Load += new EventHandler(MainForm_Load);
            this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            this.WindowState = FormWindowState.Normal;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Resize += new EventHandler(MainForm_Resize);

            _docManager = DocumentControlManager.GetInstance();
            // These three document events call into the open/close/page methods below; whether
            // they arrive on the UI thread is not controlled here, which is why OpenDocumentForm
            // uses Invoke itself.
            _docManager.OpenDocumentEvent += new DocumentControlDelegate(OpenDocumentForm);
            _docManager.CloseDocumentEvent += new DocumentControlDelegate(CloseDocumentForm);
            _docManager.PageChangeEvent += new DocumentControlDelegate(GoToPageForm);

            dicDocumentForm = new Dictionary<string, OfficeDocementView>();
            dicPDFDocumentForm = new Dictionary<string, PdfDocumentView>();
            view = new OfficeDocementView();

            // MainForm_FormClosing takes plain EventArgs, so the same routine fits both this
            // static Action and the FormClosing event, and the box menu's close runs the full
            // shutdown sequence.
            BoxControl.CloseSofeWareHandler += new Action<object, EventArgs>(MainForm_FormClosing);

            _randAnwerManager = RandomAnswerManager.GetInstance();
            _randAnwerManager.RandomAnswerEvent += new RandomAnswerDelegate(RandAnwerManager_RandomAnswerEvent);

            _randGroupManager = RandomGroupManager.GetInstance();
            _randGroupManager.RandomGroupEvent += new RandomGroupDelegate(RandGroupManager_RandomGroupEvent);

            _flashDiskManager = FlashDiskManager.GetInstance();
            _flashDiskManager.FlashDiskEvent += new FlashDiskDelegate(FlashDiskManager_FlashDiskEvent);

            // The logger is set up before ReceiveCommandMessage so that handlers triggered by
            // early messages can already log.
            Logger = new Log4NetLogFactory().GetLog("documentOperater");
            LoggerUtil.GetInstance().SetLogger(Logger);

            ReceiveCommandMessage();
            FormManager.GetInstance().InitDrawBoard();
            // Static event, so PPT image slices from any OfficeDocementView are forwarded to the
            // clients by this form.
            OfficeDocementView.PPTNewSingleImageHandler += new Action<PPTSingleImageInfo>(SendPPTSingleImage);
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Only in Normal state, because the Class navigation minimises the window and the
            // width it reports then would misplace the label.
            if (this.WindowState == FormWindowState.Normal)
            {
                SetBaseLocation();
            }
        }

        private void InitStyle()
        {
            // Centres the panel. With the designer width of 301 and a panel width of 220,
            // (301-220)/2 = 40 by integer division, which matches the designer's x of 40.
            pnlContainer.Left = (this.Width - pnlContainer.Width) / 2;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // boxCtrlMenu needs the owning form before it can act on it, and this is the first
            // point where that is set.
            boxCtrlMenu.MainInstance = this;
            lblVersion.Text = string.Format("版本 {0}", MainFileVersion.AssemblyVersion);
            // The QR view is the first screen shown; this navigation also enables the
            // network-check timer.
            NavigateControl(ControlName.QRCode);
            K12DeviceManager.GetInstance();
            CheckOfficeAndWPS.CheckSofTware();
        }

        /// <summary>
        /// 关闭软件：保存未绑定学生，断开连接并停止服务
        /// </summary>
        private void MainForm_FormClosing(object sender, EventArgs e)
        {
            try
            {
                // Shutdown order: kill helper processes, save unbound students, stop the network
                // timer, tell clients to disconnect, stop the server, end any recording. A failure
                // while saving is only logged, and the later steps still run.
                ProcessKiller.KillProcess();
                List<StudentXml> unboundStudents = new List<StudentXml>();
                // Only students with IsBind false are saved; bound students are not written here.
                foreach (Student student in Memory.StudentList.Where(p => !p.IsBind))
                {
                    unboundStudents.Add(new StudentXml { Name = student.name, SN = student.sn, sNumber = student.sNumber, IsBind = false });
                }
                if (unboundStudents.Count > 0)
                {
                    string className = Memory.ClassName;
                    // Each character that is invalid in a file name is removed from the class
                    // name, so "Class 3/2" becomes "Class 32" and the list is written to xml/Class
                    // 32.xml under the current directory.
                    foreach (char invalidChar in Path.GetInvalidFileNameChars())
                    {
                        className = className.Replace(invalidChar.ToString(), string.Empty);
                    }
                    XmlSerializerHelper.SaveToXml(Environment.CurrentDirectory + "/xml/" + className + ".xml", unboundStudents);
                }
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error(ex.ToString());
            }
            tmrCheckNetworkIsFail.Stop();
            DisconnectionClient();
            if (_appServer != null)
            {
                _appServer.Stop();
            }
            StopScreenRecording();
        }

        /// <summary>
        /// 启动SuperSocket服务
        /// </summary>
        private void StartupSuperSocketService(NetworkInterfaceInfo networkInterfaceInfo)
        {
            // Builds a new server each call and attaches the close/connect handlers before Setup
            // and Start. IsSuccess is true only when both Setup and Start succeed, and only then
            // are the ports broadcast.
            _appServer = new K12SocketServer();
            _appServer.SessionClosed += new SessionHandler<K12SocketSession, CloseReason>(_appServer_SessionClosed);
            _appServer.NewSessionConnected += new SessionHandler<K12SocketSession>(_appServer_NewSessionConnected);
            ServerConfig serverConfig = GetSuperSocketConfig(networkInterfaceInfo);
            if (_appServer.Setup(serverConfig))
            {
                if (_appServer.Start())
                {
                    networkInterfaceInfo.IsSuccess = true;
                    BroadCastToClients(networkInterfaceInfo.Port, networkInterfaceInfo.PortOfLive);
                    return;
                }
                networkInterfaceInfo.IsSuccess = false;
                return;
            }
            networkInterfaceInfo.IsSuccess = false;
        }

        /// <summary>
        /// 在局域网内广播服务端口
        /// </summary>
        private void BroadCastToClients(int tPort, int uPort)
        {
            // For every local IP, a UdpClient bound to that address on an OS-chosen port sends the
            // same datagram once per second in a background task. Each task stops only when a send
            // throws.
            List<string> ipAddresses = NetworkHelper.GetAllIpAddresses();
            // Example with ports 5000 and 6000: {"TPort":5000,"UPort":6000,"HostName":"<machine
            // name>"}, sent as UTF-8.
            string json = JsonConvert.SerializeObject(new { TPort = tPort, UPort = uPort, HostName = Dns.GetHostName() });
            byte[] data = Encoding.UTF8.GetBytes(json);
            IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(GlobalConfig.AppSettings.SuperSocket.BroadcastAddress), GlobalConfig.AppSettings.SuperSocket.BroadcastPort);
            foreach (string ip in ipAddresses)
            {
                // Declared inside the loop, so each task captures its own client and sends from
                // the address it was bound to.
                UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), 0));
                Task.Run(() =>
                {
                    while (true)
                    {
                        try
                        {
                            client.Send(data, data.Length, endpoint);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                            break;
                        }
                        Thread.Sleep(1000);
                    }
                });
            }
        }

        private ServerConfig GetSuperSocketConfig(NetworkInterfaceInfo networkInterfaceInfo)
        {
            // "Any" listens on every interface. MaxConnectionNumber 1 allows a single session,
            // which is why other methods treat the first entry of Clients as the client.
            ServerConfig serverConfig = new ServerConfig
            {
                Ip = "Any",
                Port = networkInterfaceInfo.Port,
                ReceiveBufferSize = GlobalConfig.AppSettings.SuperSocket.ReceiveBufferSize,
                MaxRequestLength = GlobalConfig.AppSettings.SuperSocket.MaxRequestLength,
                TextEncoding = GlobalConfig.AppSettings.SuperSocket.TextEncoding.BodyName,
                SendTimeOut = GlobalConfig.AppSettings.SuperSocket.SendTimeOut,
                MaxConnectionNumber = 1,
                LogAllSocketException = GlobalConfig.AppSettings.SuperSocket.LogAllSocketException
            };
            // SuperSocket loads command classes from the listed assemblies; only this executing
            // assembly is given.
            List<ICommandAssemblyConfig> commandAssemblies = new List<ICommandAssemblyConfig>();
            CommandAssemblyConfig commandAssembly = new CommandAssemblyConfig();
            commandAssembly.Assembly = Assembly.GetExecutingAssembly().GetName().Name;
            commandAssemblies.Add(commandAssembly);
            serverConfig.CommandAssemblies = commandAssemblies;
            return serverConfig;
        }

        private void _appServer_SessionClosed(K12SocketSession session, CloseReason value)
        {
            // Looks up the stored session by SessionID; when none matches, closedSession stays
            // null and the Remove call gets null.
            IList<K12SocketSession> clients = SocketSessionEntity.Clients;
            K12SocketSession closedSession = null;
            for (int i = 0; i < clients.Count; i++)
            {
                if (clients[i].SessionID != session.SessionID)
                {
                    continue;
                }
                closedSession = SocketSessionEntity.Clients[i];
                break;
            }
            SocketSessionEntity.Clients.Remove(closedSession);
            if (_attend != null)
            {
                // The attend window shows the link state as plain strings: "disconnect" here,
                // "connect" on a new session.
                _attend.ClassStata = "disconnect";
            }
        }

        private void _appServer_NewSessionConnected(K12SocketSession session)
        {
            // HeartBeatTime is stamped before the session is added to Clients, so the timeout
            // check never sees a default time for it.
            session.HeartBeatTime = DateTime.Now;
            SocketSessionEntity.Clients.Add(session);
            if (_attend != null)
            {
                _attend.ClassStata = "connect";
            }
            // When the Resource folder under the current directory is missing, "NORESOURCE" goes
            // out under "32" to every stored client, not only the new one.
            if (!new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, FilePathConstant.Resource.ToString())).Exists)
            {
                for (int i = 0; i < SocketSessionEntity.Clients.Count; i++)
                {
                    byte[] bytes = PackageHelper.MessageToBytes("NORESOURCE", "32");
                    SocketSessionEntity.Clients[i].Send(bytes, 0, bytes.Length);
                }
            }
            // VersionType 0 is sent when a nonzero Office version is cached; otherwise 1 when the
            // other suite is installed; otherwise nothing. The doubled braces in the format string
            // produce {"VersionType":0}.
            if (CacheOfficeOrWpsVersion.IntOfficeVersion != 0)
            {
                string result = string.Format("{{\"VersionType\":{0}}}", 0);
                SendPadMessage("13", result);
            }
            else if (CacheOfficeOrWpsVersion.IsInstallWPS)
            {
                string result = string.Format("{{\"VersionType\":{0}}}", 1);
                SendPadMessage("13", result);
            }
            K12DeviceManager.GetInstance().SendBackClient();
            // The monitor timer is created 6 seconds after connecting, and its first check follows
            // 10 seconds after that, about 16 seconds in total.
            Task.Run(async () =>
            {
                await Task.Delay(6000);
                IntitMonitorHeartBeatTime();
            });
        }

        /// <summary>
        /// 订阅命令消息
        /// </summary>
        private void ReceiveCommandMessage()
        {
            // The ExcuteCommand overloads are chosen by the type argument of each Subscribe call,
            // so each message type reaches its own handler.
            MessageHub hub = MessageHub.Instance;
            hub.Subscribe<CommandInfo>(ProcessCommand);
            hub.Subscribe<LiveCommandInfo>(ExcuteCommand);
            hub.Subscribe<MediaOperatingModel>(ExcuteCommand);
            hub.Subscribe<ClassOverModel>(ExcuteCommand);
            hub.Subscribe<UpgradingModel>(ExcuteCommand);
            hub.Subscribe<TimeControlModel>(ExcuteCommand);
            hub.Subscribe<LiveUdpModel>(ExcuteCommand);
        }

        private void ExcuteCommand(TimeControlModel obj)
        {
            // Invoke is synchronous, so the publishing thread waits until the UI thread has run
            // the time control.
            this.Invoke(new Action(() =>
            {
                TimeControlManager.Instance.Excute(obj.TimeControlInfo);
            }));
        }

        private void ProcessCommand(CommandInfo info)
        {
            // Dispatches on the command code string. Most codes queue their UI work with
            // BeginInvoke and return at once; "02" and "96" use Invoke and block the caller; "34"
            // runs entirely on the calling thread.
            switch (info.Name)
            {
                case "01":
                    this.BeginInvoke(new Action(() =>
                    {
                        NavigateControl(ControlName.Succ);
                    }));
                    break;
                case "03":
                    this.BeginInvoke(new Action(() =>
                    {
                        NavigateControl(ControlName.Class);
                        CloseRandomForm();
                    }));
                    break;
                case "15":
                    this.BeginInvoke(new Action(() =>
                    {
                        // With more than one file name the image list opens; otherwise the single
                        // picture view gets the first name, or null when the list is empty.
                        if (info.FileNames.Count() > 1)
                        {
                            FormManager.GetInstance().OpenImageList(info.FileNames);
                            return;
                        }
                        FormManager.GetInstance().PictureExecute(0, info.FileNames.FirstOrDefault());
                    }));
                    break;
                case "16":
                    this.BeginInvoke(new Action(() =>
                    {
                        // Closes whichever form "15" would have opened for the same count of file
                        // names.
                        if (info.FileNames.Count() > 1)
                        {
                            FormManager.GetInstance().CloseForm("SImageListForm");
                            return;
                        }
                        FormManager.GetInstance().CloseForm("PictureForm");
                    }));
                    break;
                case "17":
                    this.BeginInvoke(new Action(() =>
                    {
                        FormManager.GetInstance().PictureExecute(1, info.ObjectData);
                    }));
                    break;
                case "24":
                    this.BeginInvoke(new Action(() =>
                    {
                        // DrawObjFlag 0 sends the data to the picture view as operation 2, and 1
                        // sends it to the draw board; any other value does nothing.
                        if (info.DrawObjFlag == 0)
                        {
                            FormManager.GetInstance().PictureExecute(2, info.ObjectData);
                        }
                        else if (info.DrawObjFlag == 1)
                        {
                            FormManager.GetInstance().DrawBoardExecute(info.ObjectData);
                        }
                    }));
                    break;
                case "18":
                    this.BeginInvoke(new Action(() =>
                    {
                        FormManager.GetInstance().PictureExecute(3, info.ObjectData);
                    }));
                    break;
                case "14":
                    this.BeginInvoke(new Action(() =>
                    {
                        // DType 2, 3, and 4 or 5 open the tip form in modes 0, 1 and 2; 6 closes
                        // it; other values are ignored.
                        if (info.DType == 2)
                        {
                            FormManager.GetInstance().ShowTipMsgForm(0, info.WorkName, info.questions);
                        }
                        else if (info.DType == 3)
                        {
                            FormManager.GetInstance().ShowTipMsgForm(1, info.WorkName, info.questions);
                        }
                        else if (info.DType == 4 || info.DType == 5)
                        {
                            FormManager.GetInstance().ShowTipMsgForm(2, info.WorkName, info.questions);
                        }
                        else if (info.DType == 6)
                        {
                            FormManager.GetInstance().CloseForm("TipMsgForm");
                        }
                    }));
                    break;
                case "30":
                    // Ends the process directly from the calling thread, without going through
                    // MainForm_FormClosing's save and disconnect steps.
                    Environment.Exit(0);
                    break;
                case "02":
                    this.Invoke(new Action(() =>
                    {
                        // LoadingFlag 1 shows or updates the progress form; any other value closes
                        // it.
                        if (info.LoadingFlag == 1)
                        {
                            FormManager.GetInstance().ShowProgressFormForm(info.ChineseName, info.FileSize, info.LoadingValue);
                            return;
                        }
                        FormManager.GetInstance().CloseProgressForm();
                    }));
                    break;
                case "06":
                    // OnOff 1 opens the document images and -1 closes them; other values do
                    // nothing.
                    if (info.documentImageInfo.OnOff == 1)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            FormManager.GetInstance().OpenDocImage(info.documentImageInfo.FileName, info.documentImageInfo.NumImage);
                        }));
                    }
                    else if (info.documentImageInfo.OnOff == -1)
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            FormManager.GetInstance().CloseDocImage(info.documentImageInfo.FileName);
                        }));
                    }
                    break;
                default:
                    if (info.Name.Equals("999"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            // The label auto-sizes, so its width changes with the text and
                            // SetBaseLocation must run afterwards to keep the icon and text
                            // centred.
                            lbBsaeState.Text = Memory.BaseInfo.IsConnect ? "基站已连接 频道：" + Memory.BaseInfo.Channel : "基站未连接";
                            picBoxBaseSate.Image = Memory.BaseInfo.IsConnect ? Resources.icon_connected : Resources.ic_warn;
                            SetBaseLocation();
                        }));
                    }
                    else if (info.Name.Equals("31"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            // The first stored session is passed along, or null when no client is
                            // connected.
                            FormManager.GetInstance().HtmlExecute(SocketSessionEntity.Clients.FirstOrDefault(), info.ObjectData);
                        }));
                    }
                    else if (info.Name.Equals("26"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            FormManager.GetInstance().MutilAnsAccurExecute(info.mutilAswerAccuracyInfo);
                        }));
                    }
                    else if (info.Name.Equals("34"))
                    {
                        //不在线的学生学号
                        string[] offlineNumbers = Memory.StudentList.Where(p =>
                        {
                            // A student with no HeartTime counts as offline. Otherwise the student
                            // is offline when HeartTime plus OnlineTime milliseconds is already
                            // past. Example: OnlineTime 30 000 and a last heartbeat 40 s ago put
                            // the cut-off 10 s in the past, so that student's number is listed.
                            if (p.HeartTime.HasValue)
                            {
                                return p.HeartTime.Value.AddMilliseconds(Memory.OnlineTime).CompareTo(DateTime.Now) < 0;
                            }
                            return true;
                        }).Select(p => p.sNumber).ToArray();
                        // The numbers are joined with commas, such as "12,15"; when nobody is
                        // offline an empty body is sent.
                        string result = string.Join(",", offlineNumbers);
                        SendPadMessage("34", result);
                    }
                    else if (info.Name.Equals("20"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            FormManager.GetInstance().InWebAnswer(info.ObjectData);
                        }));
                    }
                    else if (info.Name.Equals("96"))
                    {
                        this.Invoke(new Action(() =>
                        {
                            // Windows are closed before memory is cleared, and Invoke keeps the
                            // caller waiting until both are done.
                            CleanAllForm();
                            CleanMenoryData();
                        }));
                    }
                    else if (info.Name.Equals("36"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            FormManager.GetInstance().ScreenRecordingExecute(info.Flag);
                        }));
                    }
                    else if (info.Name.Equals("21"))
                    {
                        this.BeginInvoke(new Action(() =>
                        {
                            FormManager.GetInstance().SWFMediaPlayerExecute(info.SWFMediaInfo);
                        }));
                    }
                    break;
            }
        }

        /// <summary>
        /// 文档翻页
        /// </summary>
        private void GoToPageForm(string fileName, DocumentInfo documentInfo)
        {
            try
            {
                // Find returns null when the name is absent, so this tests whether an Office view
                // is registered; the key then serves as the Tag to locate the live form in
                // Application.OpenForms.
                if (dicDocumentForm.Keys.ToList().Find(p => p == fileName) != null)
                {
                    string tag = dicDocumentForm.Keys.ToList().Find(p => p == fileName);
                    foreach (Form form in Application.OpenForms)
                    {
                        OfficeDocementView docView = form as OfficeDocementView;
                        // Only the first form whose Tag matches is paged; break stops the scan
                        // there.
                        if (docView != null && docView.Tag.ToString() == tag)
                        {
                            docView.Activate();
                            docView.Focus();
                            docView.DocumentViewChangeManager(fileName, documentInfo);
                            break;
                        }
                    }
                }
                // Checked independently of the Office dictionary, so a name present in both would
                // page both views.
                if (dicPDFDocumentForm.Keys.ToList().Find(p => p == fileName) != null)
                {
                    string tag = dicPDFDocumentForm.Keys.ToList().Find(p => p == fileName);
                    foreach (Form form in Application.OpenForms)
                    {
                        PdfDocumentView pdfView = form as PdfDocumentView;
                        if (pdfView != null && pdfView.Tag.ToString() == tag)
                        {
                            pdfView.Activate();
                            pdfView.Focus();
                            // PDF views take only the target page number; Office views receive the
                            // whole DocumentInfo.
                            pdfView.PDFGoToPage(documentInfo.PageChange.NumberPage);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed here and logged only when error logging is enabled.
                if (Logger.IsErrorEnabled)
                {
                    Logger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// 关闭文档
        /// </summary>
        private void CloseDocumentForm(string fileName, DocumentInfo documentInfo)
        {
            // An Office view is closed by first sending draw-board command 3, then asking the view
            // to close the document, closing the form, removing the entry and killing helper
            // processes.
            if (dicDocumentForm.Keys.ToList().Find(p => p == fileName) != null)
            {
                FormManager.GetInstance().DrawBoardExecute(new DrawBoardModel { cmd = 3 });
                string tag = dicDocumentForm.Keys.ToList().Find(p => p == fileName);
                OfficeDocementView docView = dicDocumentForm.FirstOrDefault(p => p.Key == tag).Value;
                if (docView != null)
                {
                    docView.CloseDocument(fileName, documentInfo);
                    docView.Close();
                }
                dicDocumentForm.Remove(tag);
                ProcessKiller.KillProcess();
            }
            if (dicPDFDocumentForm.Keys.ToList().Find(p => p == fileName) != null)
            {
                string tag = dicPDFDocumentForm.Keys.ToList().Find(p => p == fileName);
                // The PDF view is closed and its entry removed, with none of the extra Office
                // steps.
                dicPDFDocumentForm.FirstOrDefault(p => p.Key == tag).Value.Close();
                dicPDFDocumentForm.Remove(tag);
            }
        }

        /// <summary>
        /// 打开文档
        /// </summary>
        private void OpenDocumentForm(string fileName, DocumentInfo documentInfo)
        {
            try
            {
                // When the file is already open as an Office view, the view is activated and
                // "PageChange" and "BeginShow" are sent under "05" to all clients.
                if (dicDocumentForm.Keys.ToList().Find(p => p == fileName) != null)
                {
                    string tag = dicDocumentForm.Keys.ToList().Find(p => p == fileName);
                    OfficeDocementView docView = dicDocumentForm.FirstOrDefault(p => p.Key == tag).Value;
                    this.Invoke(new Action(() => docView.Activate()));
                    DocementForm_MessageSendBackEvent("PageChange", "05");
                    DocementForm_MessageSendBackEvent("BeginShow", "05");
                    // Slide images are regenerated when Temp\PPT\<name without extension> is
                    // missing or IsSendImage is 1. For "lesson.pptx" the folder checked is
                    // Temp\PPT\lesson.
                    if (!new DirectoryInfo(Path.Combine(Environment.CurrentDirectory, FilePathConstant.Temp.ToString(), "PPT", Path.GetFileNameWithoutExtension(fileName))).Exists
                        || documentInfo.IsSendImage == 1)
                    {
                        docView.ConventPPTToImage(documentInfo);
                    }
                    return;
                }
                if (dicPDFDocumentForm.Keys.ToList().Find(p => p == fileName) != null)
                {
                    string tag = dicPDFDocumentForm.Keys.ToList().Find(p => p == fileName);
                    this.Invoke(new Action(() => dicPDFDocumentForm.FirstOrDefault(p => p.Key == tag).Value.Activate()));
                    return;
                }
                // A name not yet open is routed by DocumentChecks; types other than PPT and PDF
                // open nothing.
                if (DocumentType.PPT == DocumentChecks.DocumentCheck(fileName))
                {
                    this.Invoke(new Action(() =>
                    {
                        OfficeDocementView docView = new OfficeDocementView();
                        // The view is registered before Show, and the send-back handler is
                        // attached before OpenDocument, so messages raised while opening already
                        // reach the clients.
                        dicDocumentForm.Add(fileName, docView);
                        docView.Tag = fileName;
                        docView.Text = fileName;
                        docView.Show();
                        docView.MessageSendBackEvent += new MessageSendBackDelegate(DocementForm_MessageSendBackEvent);
                        docView.OpenDocument(fileName, documentInfo);
                    }));
                }
                else if (DocumentType.PDF == DocumentChecks.DocumentCheck(fileName))
                {
                    this.Invoke(new Action(() =>
                    {
                        PdfDocumentView pdfView = new PdfDocumentView();
                        dicPDFDocumentForm.Add(fileName, pdfView);
                        pdfView.Tag = fileName;
                        pdfView.Text = fileName;
                        pdfView.Show();
                        pdfView.OpenPDF(fileName, documentInfo);
                    }));
                }
            }
            catch (Exception ex)
            {
                // On failure a registered, undisposed Office view for this name is closed and
                // dropped, so the next open attempt starts fresh; clients receive "Fail" under
                // "95".
                if (dicDocumentForm.ContainsKey(fileName) && !dicDocumentForm[fileName].IsDisposed)
                {
                    dicDocumentForm[fileName].Close();
                    dicDocumentForm.Remove(fileName);
                }
                DocementForm_MessageSendBackEvent("Fail", "95");
                LoggerUtil.GetInstance().Error("打开PPT课件出错", ex);
            }
        }

        private void DocementForm_MessageSendBackEvent(string message, string command)
        {
            // Sends the same message and command to every stored session.
            foreach (K12SocketSession session in SocketSessionEntity.Clients)
            {
                byte[] bytes = PackageHelper.MessageToBytes(message, command);
                session.Send(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// 随机抽答
        /// </summary>
        private void RandAnwerManager_RandomAnswerEvent(RandomAnswerInfo randomAnswerInfo)
        {
            // Flag "S" creates the picker if needed, shows it, sets the count, clears its store
            // and starts timer1. The Flag checks and the IsShow check are separate ifs, so one
            // message can both act and change visibility.
            if (randomAnswerInfo.Flag == "S")
            {
                this.Invoke(new Action(() =>
                {
                    if (randAnswerForm == null)
                    {
                        randAnswerForm = new RandomAnswer();
                    }
                    randAnswerForm.Show();
                    randAnswerForm.RandomNumber = randomAnswerInfo.RandomQuantity;
                    randAnswerForm.ClearStore();
                    randAnswerForm.timer1.Enabled = true;
                }));
            }
            if (randomAnswerInfo.Flag == "P" && randAnswerForm != null)
            {
                this.Invoke(new Action(() =>
                {
                    // A non-empty AssignList is handed to the form and timer1 keeps running; an
                    // empty list stops timer1 instead. UpdataWeight runs in both cases.
                    if (randomAnswerInfo.AssignList.Count > 0)
                    {
                        randAnswerForm.AssignStudentNumberList = randomAnswerInfo.AssignList;
                    }
                    else
                    {
                        randAnswerForm.timer1.Enabled = false;
                    }
                    randAnswerForm.UpdataWeight();
                }));
            }
            if (randomAnswerInfo.Flag == "C" && randAnswerForm != null)
            {
                // Unlike the other branches, this hide and timer stop run on the calling thread
                // with no Invoke.
                randAnswerForm.Hide();
                randAnswerForm.timer1.Enabled = false;
            }
            // IsShow 1 makes sure the picker exists and sets it visible; 0 hides an existing one;
            // other values leave visibility unchanged.
            if (randomAnswerInfo.IsShow == 1)
            {
                if (randAnswerForm == null)
                {
                    this.Invoke(new Action(() =>
                    {
                        randAnswerForm = new RandomAnswer();
                        randAnswerForm.Show();
                    }));
                }
                randAnswerForm.Visible = true;
            }
            else if (randomAnswerInfo.IsShow == 0 && randAnswerForm != null)
            {
                randAnswerForm.Visible = false;
            }
        }

        private void CloseRandomForm()
        {
            // Called when class begins ("03"); closes the picker and drops it, so the next "S"
            // builds a new one.
            if (randAnswerForm != null)
            {
                randAnswerForm.Close();
                randAnswerForm = null;
            }
        }

        /// <summary>
        /// 随机分组
        /// </summary>
        private void RandGroupManager_RandomGroupEvent(RandomGroupInfo randomGroupInfo)
        {
            // Flag "S" always shows a fresh picker: an existing one is hidden and replaced, and
            // any earlier result window is hidden and dropped.
            if (randomGroupInfo.Flag == "S")
            {
                this.Invoke(new Action(() =>
                {
                    if (randGroupForm == null)
                    {
                        randGroupForm = new RandomGroup();
                    }
                    else
                    {
                        randGroupForm.Hide();
                        randGroupForm = new RandomGroup();
                    }
                    if (randomGroupResult != null)
                    {
                        randomGroupResult.Hide();
                        randomGroupResult = null;
                    }
                    randGroupForm.RandomNumber = randomGroupInfo.RandomQuantity;
                    randGroupForm.Groups = randomGroupInfo.Groups;
                    randGroupForm.timer1.Enabled = true;
                    randGroupForm.Show();
                }));
            }
            if (randomGroupInfo.Flag == "P" && randGroupForm != null)
            {
                // timer1 is stopped synchronously on the UI thread before ReturnJson is read, so
                // the picker has already stopped changing when its result is taken.
                this.Invoke(new Action(() => randGroupForm.timer1.Enabled = false));
                string json = randGroupForm.ReturnJson();
                // With more than one group the picker is hidden and the groups move to the result
                // window, and the picker reference is dropped. With one group the picker stays,
                // and a later "P" reads it again.
                if (randomGroupInfo.Groups.Count() > 1)
                {
                    this.Invoke(new Action(() =>
                    {
                        randGroupForm.Hide();
                        if (randomGroupResult == null)
                        {
                            randomGroupResult = new RandomGroupResult();
                        }
                        randomGroupResult.Groups = randGroupForm.ReturnGroups;
                        randomGroupResult.Show();
                    }));
                    randGroupForm = null;
                }
                // The JSON is sent under "43" to every client in both of those cases.
                byte[] bytes = PackageHelper.MessageToBytes(json, "43");
                for (int i = 0; i < SocketSessionEntity.Clients.Count; i++)
                {
                    SocketSessionEntity.Clients[i].Send(bytes, 0, bytes.Length);
                }
            }
            // Flag "C" hides and drops both the picker and the result window.
            if (randomGroupInfo.Flag == "C")
            {
                if (randGroupForm != null)
                {
                    this.Invoke(new Action(() =>
                    {
                        randGroupForm.Hide();
                        randGroupForm.timer1.Enabled = false;
                    }));
                    randGroupForm = null;
                }
                if (randomGroupResult != null)
                {
                    this.Invoke(new Action(() => randomGroupResult.Hide()));
                    randomGroupResult = null;
                }
            }
        }

        private void CloseRandomGroupForm()
        {
            if (randGroupForm != null)
            {
                randGroupForm.Close();
                randGroupForm = null;
            }
        }

        /// <summary>
        /// U盘文件浏览
        /// </summary>
        private void FlashDiskManager_FlashDiskEvent(FlashDiskInfo flashDiskInfo)
        {
            // A null message is ignored.
            if (flashDiskInfo == null)
            {
                return;
            }
            RetFlashDiskInfo ret = new RetFlashDiskInfo();
            // "O", or "N" with an empty path, lists the drives with an empty FilePath and status
            // "0"; status "1" marks a directory listing.
            if (flashDiskInfo.Operat == "O" || (flashDiskInfo.Operat == "N" && flashDiskInfo.OperatFilePath == ""))
            {
                List<DiskFileInfo> drivers = FlashDiskHelper.GetDrivers();
                ret.FilePath = "";
                SendToTeacher(ret, drivers, "0");
            }
            else if (flashDiskInfo.Operat == "N")
            {
                // "N" with a path lists that directory and echoes the path back.
                List<DiskFileInfo> files = FlashDiskHelper.GetDiskFiles(flashDiskInfo.OperatFilePath);
                ret.FilePath = flashDiskInfo.OperatFilePath;
                SendToTeacher(ret, files, "1");
            }
            else if (flashDiskInfo.Operat == "P")
            {
                // "P" goes up one level. Example: "D:\docs\math" lists "D:\docs" and returns that
                // as FilePath.
                string path = flashDiskInfo.OperatFilePath;
                string lastName = Path.GetFileName(path);
                // When CheckPath accepts the path, or its last segment contains "desktop" or "桌面"
                // in any case (a substring test), the drive list is sent instead, with FilePath
                // set to the path as received.
                if (FlashDiskHelper.CheckPath(path) || lastName.ToLower().Contains("desktop") || lastName.ToLower().Contains("桌面"))
                {
                    List<DiskFileInfo> drivers = FlashDiskHelper.GetDrivers();
                    ret.FilePath = path;
                    SendToTeacher(ret, drivers, "0");
                    return;
                }
                path = new DirectoryInfo(Directory.GetParent(path).FullName).FullName;
                List<DiskFileInfo> files = FlashDiskHelper.GetDiskFiles(path);
                ret.FilePath = path;
                SendToTeacher(ret, files, "1");
            }
        }

        private static void SendToTeacher(RetFlashDiskInfo ret, List<DiskFileInfo> disks, string status)
        {
            // Fills the reply, serialises it to JSON and sends it under "44" to every client.
            ret.Files = disks;
            ret.Status = status;
            byte[] bytes = PackageHelper.MessageToBytes(JsonConvert.SerializeObject(ret), "44");
            for (int i = 0; i < SocketSessionEntity.Clients.Count; i++)
            {
                SocketSessionEntity.Clients[i].Send(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// 切换主界面显示的控件
        /// </summary>
        private void NavigateControl(ControlName name)
        {
            // While the network-fail control is already first in the panel, a repeated Error
            // request returns early, so the one-second tick does not rebuild the panel.
            if (pnlContainer.Controls.Count > 0 && pnlContainer.Controls[0].Name == "NetworkFailControl" && ControlName.Error == name)
            {
                return;
            }
            switch (name)
            {
                case ControlName.QRCode:
                    if (qRCodeControl == null)
                    {
                        qRCodeControl = new QRCodeControl();
                        qRCodeControl.StartupSuperSocketSuccessed += new QRCodeControl.NetworkHandler(QRCodeControl_StartupSuperSocketSuccessed);
                    }
                    // When the QR code cannot be generated, the server-not-started view is shown
                    // instead. The network timer is switched on either way.
                    if (qRCodeControl.GenerateQRCode())
                    {
                        // BeginInvoke queues the panel swap, so it happens after this call
                        // returns.
                        this.BeginInvoke(new Action(() =>
                        {
                            pnlContainer.Controls.Clear();
                            pnlContainer.Controls.Add(qRCodeControl);
                        }));
                    }
                    else
                    {
                        NavigateControl(ControlName.ServerNotStart);
                    }
                    if (!tmrCheckNetworkIsFail.Enabled)
                    {
                        tmrCheckNetworkIsFail.Enabled = true;
                    }
                    break;
                case ControlName.Succ:
                    if (succControl == null)
                    {
                        succControl = new SuccControl();
                        succControl.Disconnection += new EventHandler(Succ_Disconnection);
                    }
                    // The teacher name is refreshed on every navigation, because the control
                    // instance is reused.
                    succControl.SetTeacherName(Memory.TeacherName);
                    pnlContainer.Controls.Clear();
                    pnlContainer.Controls.Add(succControl);
                    qRCodeControl = null;
                    break;
                case ControlName.Error:
                    if (networkFailControl == null)
                    {
                        networkFailControl = new NetworkFailControl();
                    }
                    pnlContainer.Controls.Clear();
                    pnlContainer.Controls.Add(networkFailControl);
                    break;
                case ControlName.Class:
                    // Class mode minimises this window and shows the attend form in its place; the
                    // attend form is created once and reused until CleanAllForm closes it.
                    this.WindowState = FormWindowState.Minimized;
                    if (_attend == null)
                    {
                        _attend = new AttendClassForm(Memory.ClassName);
                    }
                    _attend.ClassStata = "connect";
                    _attend.Show();
                    break;
                case ControlName.ServerNotStart:
                    if (serverNotStartControl == null)
                    {
                        serverNotStartControl = new ServerNotStart();
                    }
                    pnlContainer.Controls.Clear();
                    pnlContainer.Controls.Add(serverNotStartControl);
                    break;
                default:
                    break;
            }
        }

        private NetworkInterfaceInfo QRCodeControl_StartupSuperSocketSuccessed(object sender)
        {
            // Built from configuration on every call, so a changed configured address or port is
            // picked up here.
            networkInterfaceInfo = new NetworkInterfaceInfo
            {
                InterNetwork = GlobalConfig.AppSettings.SuperSocket.IPv4Address,
                Port = GlobalConfig.AppSettings.SuperSocket.Port,
                InterNetworkOfLive = GlobalConfig.AppSettings.NetworkLive.UDP_Live_IPv4Address,
                PortOfLive = GlobalConfig.AppSettings.NetworkLive.UDP_Live_Port
            };
            // Decision order: with no configured IPv4 the result is failure; with no server one is
            // started; a server whose Ip is neither "Any" nor the configured address, or whose
            // port differs, is replaced; a NotStarted server is retried; any other state counts as
            // success.
            if (networkInterfaceInfo.InterNetwork == null)
            {
                networkInterfaceInfo.IsSuccess = false;
            }
            else if (_appServer == null)
            {
                StartupSuperSocketService(networkInterfaceInfo);
            }
            else if ((_appServer.Config.Ip != "Any" && _appServer.Config.Ip != networkInterfaceInfo.InterNetwork)
                || _appServer.Config.Port != networkInterfaceInfo.Port)
            {
                StartupSuperSocketService(networkInterfaceInfo);
            }
            else if (_appServer.State == ServerState.NotStarted)
            {
                // The count allows four Start calls (0 through 3). After that, IsSuccess is left
                // as the freshly built object has it.
                if (_serverFailRestartCount <= 3)
                {
                    networkInterfaceInfo.IsSuccess = _appServer.Start();
                    _serverFailRestartCount++;
                }
            }
            else
            {
                networkInterfaceInfo.IsSuccess = true;
            }
            return networkInterfaceInfo;
        }

        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Stores where inside the form the button went down.
            mPoint.X = e.X;
            mPoint.Y = e.Y;
        }

        private void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves the form so that the stored offset stays under the cursor. Example: pressed at
            // (30,10) inside the form, cursor now at screen (500,300), so the form moves to
            // (470,290).
            if (e.Button == MouseButtons.Left)
            {
                Point position = Control.MousePosition;
                position.Offset(-mPoint.X, -mPoint.Y);
                this.Location = position;
            }
        }

        private void lbBsaeState_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The first double-click only arms the flag; the second opens the hidden menu and
            // disarms it.
            if (isDClick)
            {
                HidMenuForm hidMenuForm = new HidMenuForm();
                hidMenuForm.Show();
                isDClick = false;
                return;
            }
            isDClick = true;
        }

        private void SendPadMessage(string cmd, string msg)
        {
            // The UTF-8 body goes to BuildPackage, which returns a list of packets; all of them
            // are sent in order to each client.
            for (int i = 0; i < SocketSessionEntity.Clients.Count; i++)
            {
                byte[] body = Encoding.UTF8.GetBytes(msg);
                foreach (byte[] package in PackageHelper.BuildPackage(cmd, body))
                {
                    SocketSessionEntity.Clients[i].Send(package, 0, package.Length);
                }
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        private void SendPPTSingleImage(PPTSingleImageInfo imageInfo)
        {
            // Packets are built once under "08" and sent to every client.
            List<byte[]> packages = PackageHelper.SingleImageListByte(imageInfo, "08");
            for (int i = 0; i < SocketSessionEntity.Clients.Count; i++)
            {
                foreach (byte[] package in packages)
                {
                    if (SocketSessionEntity.Clients.Count > 0)
                    {
                        // HeartBeatTime is refreshed before each packet, which keeps the timeout
                        // monitor from treating the session as idle while a long image set is
                        // being sent.
                        SocketSessionEntity.Clients[i].HeartBeatTime = DateTime.Now;
                        SocketSessionEntity.Clients[i].Send(package, 0, package.Length);
                    }
                }
            }
        }

        private void SetBaseLocation()
        {
            // Centres the icon and label as one unit. Example: width 301, label 90 and icon 16
            // give (301-106)/2 = 97, so the icon sits at x 97 and the label at x 113.
            int left = (this.Width - (lbBsaeState.Width + picBoxBaseSate.Width)) / 2;
            picBoxBaseSate.Location = new Point(left, picBoxBaseSate.Location.Y);
            lbBsaeState.Location = new Point(left + picBoxBaseSate.Width, lbBsaeState.Location.Y);
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        private void DisconnectionClient()
        {
            try
            {
                // Walks from the end so RemoveAt does not shift entries still to be visited. Each
                // client receives the first packet of a "98" message with a null body, is closed,
                // and is removed.
                var @clients = SocketSessionEntity.Clients;
                for (int i = @clients.Count - 1; i >= 0; i--)
                {
                    byte[] _bytes = PackageHelper.BuildPackage("98", null)[0];
                    clients[i].Send(_bytes, 0, _bytes.Length);
                    clients[i].Close();
                    clients.RemoveAt(i);
                }
            }
            catch (Exception ex)
            {

                // An exception on one client stops the loop, so clients earlier in the list stay
                // connected and stored.
                LoggerUtil.GetInstance().Error(ex.Message, ex);
            }
        }

        private void Succ_Disconnection(object sender, EventArgs e)
        {
            // While recording, the user must confirm; Cancel aborts the whole disconnect and
            // nothing else happens.
            if (ScreenRecordSemaphore.IsRecording)
            {
                if(MessageBox.Show("正在录屏是否退出","录屏中...",MessageBoxButtons.OKCancel,MessageBoxIcon.Question)==DialogResult.OK)
                {
                   StopScreenRecording();
                }else{
                    return;
                }
            }
            // Order matters: clients are told to disconnect first, then windows close, then memory
            // is cleared, and finally the QR view (which restarts network checks) is shown.
            DisconnectionClient();

            CleanAllForm();
            //清除数据缓存
            CleanMenoryData();

            NavigateControl(ControlName.QRCode);
        }

     
        /// <summary>
        /// 退出时清除所有缓存资源
        /// </summary>
        private void CleanAllForm()
        {
            // 清除画图资源
            FormManager.GetInstance().ClearDrawBoard();

            // Closes every child window this form or FormManager tracks, stops media players,
            // resets the time control with flag "R", deletes cached student images and received
            // files, and restores the main window.
            if (_attend != null)
            {
                _attend.Close();
                _attend = null;
            }

            if (frmCanUpgrade != null)
            {
                frmCanUpgrade.Close();
                frmCanUpgrade = null;
            }

            FormManager.GetInstance().CloseForm("ProgressBarForm");
            FormManager.GetInstance().CloseForm("PictureForm");
            FormManager.GetInstance().CloseForm("SImageForm");
            FormManager.GetInstance().CloseForm("SImageListForm");
            FormManager.GetInstance().CloseForm("SWFMediaPlayer");
            FormManager.GetInstance().CloseForm("WebAnswer");
            FormManager.GetInstance().CloseForm("TipMsgForm");

            if (randAnswerForm != null)
            {
                randAnswerForm.Close();
                randAnswerForm = null;
            }

            if (randGroupForm != null)
            {
                randGroupForm.Close();
                randGroupForm = null;
            }

            if (randomGroupResult != null)
            {
                randomGroupResult.Close();
                randomGroupResult = null;
            }

            FormManager.GetInstance().CloseForm("MutilAnswerAccuracyForm");

            // The handler fires once per open Office view, so three open views raise it three
            // times.
            foreach (var item in dicDocumentForm)
            {
                if (DisconCloseDocumentViewEventHandler != null)
                {
                    DisconCloseDocumentViewEventHandler();
                }
                item.Value.Close();
            }
            dicDocumentForm.Clear();

            foreach (var item in dicPDFDocumentForm)
            {
                item.Value.Close();
            }
            dicPDFDocumentForm.Clear();

            // Players are stopped and both media dictionaries are emptied, so the next media
            // command creates a new player form.
            foreach (KeyValuePair<string, Form> item in activedForms)
            {
                ((FrmVLCMediaPlayer)item.Value).Stop();
            }
            activedForms.Clear();
            pausedPlayerDic.Clear();

            TimeControlManager.Instance.Excute(new TimeControlInfo() { Flag = "R" });

            //清除学生截图缓存
            ClearResource.ClearCacheResourceOfImage();

            //清除文件接收文接
            ClearResource.ClearCacheResourceOfReceiveFile();

            // Reverses the minimise done by the Class navigation.
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// 清除内存数据
        /// </summary>
        private void CleanMenoryData()
        {
            // StudentList gets a new empty list rather than being cleared, so code still holding
            // the old list keeps its contents.
            Memory.ClassName = string.Empty;
            Memory.StudentList = new List<Student>();
            Memory.TeacherName = string.Empty;
        }

        /// <summary>
        /// 退出前关闭录屏
        /// </summary>
        private void StopScreenRecording()
        {
            // Recording stops through both FormManager and the recording manager with flag 3. The
            // semaphore is then reset, so a second call does nothing.
            if (ScreenRecordSemaphore.IsRecording)
            {

                FormManager.GetInstance().ScreenRecordingExecute(3);
                ScreenRecordingManager.GetInstance().Execute(new ScreenRecordingInfo { Flag = 3 }, true);
                ScreenRecordSemaphore.IsRecording = false;
            }
        }

        private void ExcuteCommand(ClassOverModel classOverModel)
        {
            this.Invoke(new Action(() =>
            {
                // Succ_Disconnection may already have stopped the recording, in which case this
                // second stop does nothing.
                Succ_Disconnection(this, null);
                StopScreenRecording();
            }));
        }

        /// <summary>
        /// 监测网络状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrCheckNetworkIsFail_Tick(object sender, EventArgs e)
        {
            //显示切换Ip的二维码界面
            tmrCheckNetworkIsFail.Enabled = false;
            // The timer is switched off during the body and on again at the end, so the next tick
            // is counted from the end of this one. A configured address that differs from the one
            // last used leads to the QR view, which asks to start the server on the new address.
            if (GlobalConfig.AppSettings.SuperSocket.IPv4Address != null && (networkInterfaceInfo.InterNetwork != GlobalConfig.AppSettings.SuperSocket.IPv4Address))
            {
                NavigateControl(ControlName.QRCode);
            }
            else if (pnlContainer.Controls.Count > 0
                 && pnlContainer.Controls[0].Name == "NetworkFailControl"
                 && GlobalConfig.AppSettings.SuperSocket.IPv4Address != null
                 && (networkInterfaceInfo.InterNetwork == GlobalConfig.AppSettings.SuperSocket.IPv4Address))
            {
                NavigateControl(ControlName.QRCode);
            }
            else if (pnlContainer.Controls.Count > 0
                && pnlContainer.Controls[0].Name == "NetworkFailControl" && succControl != null && networkInterfaceInfo.InterNetwork != null
                && networkInterfaceInfo.InterNetwork == GlobalConfig.AppSettings.SuperSocket.IPv4Address)
            {

                NavigateControl(ControlName.Succ);
            }
            else if (GlobalConfig.AppSettings.SuperSocket.IPv4Address == null
                || networkInterfaceInfo.InterNetwork != GlobalConfig.AppSettings.SuperSocket.IPv4Address
                || networkInterfaceInfo.InterNetwork == null)
            {
                NavigateControl(ControlName.Error);
            }
            tmrCheckNetworkIsFail.Enabled = true;
        }
        /// <summary>
        /// Player forms keyed by MediaID, or by file name for FTP playback.
        /// </summary>
        private IDictionary<string, Form> activedForms = new Dictionary<string, Form>();
        /// <summary>
        /// Per-player paused flag. It is created alongside activedForms and consulted when other
        /// players must be paused.
        /// </summary>
        private IDictionary<string, bool> pausedPlayerDic = new Dictionary<string, bool>();
        public IDictionary<string, Form> ActivedForms
        {
            get { return activedForms; }
        }
        private void ExcuteCommand(MediaOperatingModel cmd)
        {
            string mediaID = cmd.MediaID;

            // An unknown MediaID gets a new player form, titled with MediaName and marked as not
            // paused.
            if (!activedForms.ContainsKey(mediaID))
            {
                activedForms[mediaID] = new FrmVLCMediaPlayer { MainInstance = this, Text = cmd.MediaName };
                pausedPlayerDic[mediaID] = false;
            }
            FrmVLCMediaPlayer frmMedia = (FrmVLCMediaPlayer)activedForms[mediaID];


            // The player is driven on the UI thread, through Invoke when called from another
            // thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new InvokeFormHandler<FrmVLCMediaPlayer, MediaOperatingModel>(InvokeVLCMediaPlayerFormMethod), frmMedia, cmd);
            }
            else
            {
                InvokeVLCMediaPlayerFormMethod(frmMedia, cmd);
            }
        }

        private void ExecuteCommand(FtpPlaerInfo cmd)
        {
            // Name serves as both the key and the window title, and Path is passed to the player
            // as MediaName.
            string mediaID = cmd.Name;

            if (!activedForms.ContainsKey(mediaID))
            {
                activedForms[mediaID] = new FrmVLCMediaPlayer { MainInstance = this, Text = cmd.Name };
                pausedPlayerDic[mediaID] = false;
            }
            FrmVLCMediaPlayer frm = (FrmVLCMediaPlayer)activedForms[mediaID];

            if (this.InvokeRequired)
            {
                // Both branches do the same thing: show the player and play from the cached FTP
                // path. Only the thread they run on differs.
                this.Invoke(new Action(() =>
                {
                    MediaInfo model = new MediaInfo();
                    model.MediaID = cmd.Name;
                    model.MediaName = cmd.Path;
                    frm.Show();
                    frm.Play(model, CacheFtpPath.FtpPath);
                }));
            }
            else
            {
                MediaInfo model = new MediaInfo();
                model.MediaID = cmd.Name;

                model.MediaName = cmd.Path;
                frm.Show();
                frm.Play(model, CacheFtpPath.FtpPath);

            }
        }


        /// <summary>
        /// 操作视频控件
        /// </summary>
        /// <param name="frmMedia"></param>
        /// <param name="moModel"></param>
        private void InvokeVLCMediaPlayerFormMethod(FrmVLCMediaPlayer frmMedia, MediaOperatingModel moModel)
        {
            // Each key is parsed as a MediaActionCommand name, so a key that matches no member
            // makes Enum.Parse throw and stops the remaining keys.
            foreach (KeyValuePair<string, object> kv in moModel.KVPItems)
            {
                MediaActionCommand action = (MediaActionCommand)Enum.Parse(typeof(MediaActionCommand), kv.Key);

                switch (action)
                {
                    case MediaActionCommand.Play:
                        MediaInfo mInfo = new MediaInfo();
                        mInfo.MediaID = moModel.MediaID;
                        mInfo.MediaName = moModel.MediaName;
                        mInfo.Types = moModel.Types;
                        mInfo.MediaPath = moModel.MediaPath;
                        // Playback proceeds when an FTP path is cached or the local file exists.
                        // Otherwise the player is closed, removed, and the rest of the keys are
                        // skipped.
                        if (CacheFtpPath.FtpPath != string.Empty || File.Exists(mInfo.MediaFullName))
                        {
                            //暂停其他播放器
                            foreach (var item in activedForms.Where(w => w.Key != moModel.MediaID))
                            {
                                // Every other player not yet paused is paused, marked and hidden,
                                // so only this player is visible and running.
                                if (pausedPlayerDic[item.Key]) { continue; }
                                ((FrmVLCMediaPlayer)item.Value).Pause();
                                pausedPlayerDic[item.Key] = true;
                                item.Value.Hide();
                            }
                            frmMedia.Show();
                            if (CacheFtpPath.FtpPath != string.Empty)
                            {
                                frmMedia.Play(mInfo, CacheFtpPath.FtpPath);
                                Console.WriteLine(CacheFtpPath.FtpPath);
                            }

                            else
                            {
                                frmMedia.Play(mInfo);
                            }

                            // Reports the length and ID under "10", for example
                            // {"VideoAllTimes":120,"UUID":"abc"}.
                            string result = string.Format("{{\"VideoAllTimes\":{0},\"UUID\":\"{1}\"}}", frmMedia.VideoAllTimes, mInfo.MediaID);
                            this.SendPadMessage("10", result);
                        }
                        else
                        {
                            frmMedia.Close();
                            activedForms.Remove(moModel.MediaID);
                            return;
                        }
                        break;
                    case MediaActionCommand.Stop:
                        // Stop drops the player from both dictionaries and clears the FTP path, so
                        // later plays fall back to local files until a new path is cached.
                        frmMedia.Stop();
                        activedForms.Remove(moModel.MediaID);
                        pausedPlayerDic.Remove(moModel.MediaID);
                        CacheFtpPath.FtpPath = string.Empty;
                        break;
                    case MediaActionCommand.Pause:
                        frmMedia.Pause();
                        pausedPlayerDic[moModel.MediaID] = true;
                        break;
                    case MediaActionCommand.Restore:
                        foreach (var item in activedForms.Where(w => w.Key != moModel.MediaID))
                        {
                            if (pausedPlayerDic[item.Key]) { continue; }
                            ((FrmVLCMediaPlayer)item.Value).Pause();
                            pausedPlayerDic[item.Key] = true;
                            item.Value.Hide();
                        }
                        // Restore pauses the others the same way Play does, then resumes this
                        // player and marks it unpaused.
                        frmMedia.Show();
                        frmMedia.Restore();
                        pausedPlayerDic[moModel.MediaID] = false;
                        break;
                    case MediaActionCommand.Volume:
                        // The value is parsed from its string form, so "80" and a boxed 80 both
                        // give 80.
                        int volume = int.Parse(kv.Value.ToString());
                        frmMedia.Volume(volume);
                        break;
                    case MediaActionCommand.Locate:
                        // An unboxing cast: the value must be a boxed long, and a boxed int here
                        // throws InvalidCastException.
                        long newPosition = (long)kv.Value;
                        frmMedia.SetLocate(newPosition);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 直播的状态
        /// </summary>
        /// <param name="liveUdpInfo"></param>
        private void ExcuteCommand(LiveUdpModel liveUdpInfo)
        {
            // Flag 1 shows the live form, making a new one when the old is null or disposed; flag
            // 2 closes it and drops it; other flags are ignored.
            if (liveUdpInfo.Flag == 1)
            {
                //打开直播
                this.Invoke(new Action(() =>
                {
                    if (frmLive == null || frmLive.IsDisposed)
                    {
                        frmLive = new FrmLive();
                    }
                    frmLive.Show();
                }));
            }
            else if (liveUdpInfo.Flag == 2)
            {
                //关闭直播
                this.Invoke(new Action(() =>
                {
                    frmLive?.Close();
                    frmLive = null;
                }));
            }
        }

        /// <summary>
        /// 直播（vlc）
        /// </summary>
        /// <param name="cmd"></param>
        private void ExcuteCommand(LiveCommandInfo cmd)
        {
            // The form is created on the calling thread before any marshalling, and is reused
            // across commands until a stop arrives.
            if (frmLiveVLC == null)
            {
                frmLiveVLC = new FrmLiveVLC();
            }
            if (this.InvokeRequired)
            {
                this.Invoke(new InvokeFormHandler<FrmLiveVLC, LiveCommandInfo>(InvokeLiveFormVLCMethod), frmLiveVLC, cmd);
            }
            else
            {
                InvokeLiveFormVLCMethod(frmLiveVLC, cmd);
            }
        }
        private void InvokeLiveFormVLCMethod(FrmLiveVLC frmLiveVLC, LiveCommandInfo cmd)
        {
            // Two byte values start playback and two others stop it; any other body is ignored.
            // The method acts on the field, not on its parameter.
            switch (cmd.Body)
            {
                case (byte)79:
                case (byte)111:
                    this.frmLiveVLC.Show();

                    string url = "udp://@:" + GlobalConfig.AppSettings.NetworkLive.UDP_Live_Port;
                    this.frmLiveVLC.Play(url);
                    break;

                case (byte)67:
                case (byte)99:
                    this.frmLiveVLC.Stop();
                    this.frmLiveVLC = null;
                    break;
                default:
                    break;
            }
        }


        private void ExcuteCommand(UpgradingModel cmd)
        {
            // ShowDialog blocks the thread that delivered the message until the upgrade window
            // closes; failures are logged and do not propagate.
            try
            {
                FrmUpgrading frmUpgrading = new FrmUpgrading(cmd.FileName);

                frmUpgrading.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggerUtil.GetInstance().Error("软件升级", ex);
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the network-check timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a borderless 301 by 430 window centred on screen, with the panel, the
        /// base-station icon and label, the version label and the box menu. The network timer is
        /// given a 1000 ms interval but is not enabled here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.lbBsaeState = new System.Windows.Forms.Label();
            this.picBoxBaseSate = new System.Windows.Forms.PictureBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.tmrCheckNetworkIsFail = new System.Windows.Forms.Timer(this.components);
            this.boxCtrlMenu = new CalvaNex.PlatForm.UControl.BoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBaseSate)).BeginInit();
            this.SuspendLayout();
            // 
            // lbBsaeState
            // 
            this.lbBsaeState.AutoSize = true;
            this.lbBsaeState.BackColor = System.Drawing.Color.Transparent;
            this.lbBsaeState.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbBsaeState.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lbBsaeState.ForeColor = System.Drawing.Color.FromArgb(74, 74, 74);
            this.lbBsaeState.Location = new System.Drawing.Point(115, 368);
            this.lbBsaeState.Name = "lbBsaeState";
            this.lbBsaeState.Size = new System.Drawing.Size(90, 21);
            this.lbBsaeState.TabIndex = 7;
            this.lbBsaeState.Text = "基站未连接";
            this.lbBsaeState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbBsaeState.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbBsaeState_MouseDoubleClick);
            // 
            // picBoxBaseSate
            // 
            this.picBoxBaseSate.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picBoxBaseSate.Image = global::CalvaNex.PlatForm.Properties.Resources.ic_warn;
            this.picBoxBaseSate.Location = new System.Drawing.Point(100, 371);
            this.picBoxBaseSate.Name = "picBoxBaseSate";
            this.picBoxBaseSate.Size = new System.Drawing.Size(16, 16);
            this.picBoxBaseSate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picBoxBaseSate.TabIndex = 6;
            this.picBoxBaseSate.TabStop = false;
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = System.Drawing.Color.Transparent;
            this.lblVersion.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblVersion.ForeColor = System.Drawing.Color.FromArgb(117, 117, 117);
            this.lblVersion.Location = new System.Drawing.Point(4, 395);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(293, 20);
            this.lblVersion.TabIndex = 19;
            this.lblVersion.Text = "版本 0.0.0.0";
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlContainer
            // 
            this.pnlContainer.BackColor = System.Drawing.Color.Transparent;
            this.pnlContainer.Location = new System.Drawing.Point(40, 54);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(220, 296);
            this.pnlContainer.TabIndex = 14;
            // 
            // tmrCheckNetworkIsFail
            // 
            this.tmrCheckNetworkIsFail.Interval = 1000;
            this.tmrCheckNetworkIsFail.Tick += new System.EventHandler(this.tmrCheckNetworkIsFail_Tick);
            // 
            // boxCtrlMenu
            // 
            this.boxCtrlMenu.BackColor = System.Drawing.Color.Transparent;
            this.boxCtrlMenu.Cursor = System.Windows.Forms.Cursors.Hand;
            this.boxCtrlMenu.Location = new System.Drawing.Point(229, 5);
            this.boxCtrlMenu.MainInstance = null;
            this.boxCtrlMenu.MaximumSize = new System.Drawing.Size(66, 26);
            this.boxCtrlMenu.MinimumSize = new System.Drawing.Size(66, 26);
            this.boxCtrlMenu.Name = "boxCtrlMenu";
            this.boxCtrlMenu.Size = new System.Drawing.Size(66, 26);
            this.boxCtrlMenu.TabIndex = 16;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(301, 430);
            this.Controls.Add(this.picBoxBaseSate);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.boxCtrlMenu);
            this.Controls.Add(this.lbBsaeState);
            this.Controls.Add(this.pnlContainer);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "K12互动课堂教师大屏端";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBaseSate)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Typed callback used with Invoke to pass a form and its command payload to the UI thread;
        /// T is limited to Form.
        /// </summary>
        public delegate void InvokeFormHandler<T, V>(T form, V value) where T : Form;
    }
}
