using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using K12AnswerAdapter;
using CalvaNex.PlatForm.Models;
using CalvaNex.Strings.Models;
using CalvaNex.Strings;
using System.Collections;
using CalvaNex.TransferServer;
using Easy.MessageHub;
using Newtonsoft.Json;
using System.Threading;
using CalvaNex.Utility;

namespace CalvaNex.PlatForm.Service
{
    /// <summary>
    /// Singleton that links the base station to the pad. It sends tasks, assembles per-student
    /// answers from paged frames, and forwards them as JSON. Unsent results are retried every 2
    /// seconds.
    /// </summary>
    public class K12DeviceManager
    {
        //发答题已回收数据到Pad
        private List<string> _answerRecordList = new List<string>();
        private BaseManager _baseManager;

        /// <summary>
        /// volatile is needed for the double-checked lock in GetInstance.
        /// </summary>
        private static volatile K12DeviceManager _instance = null;
        private static readonly object lockHelper = new object();
        /// <summary>
        /// Guards adds to BackAnswer from receive threads.
        /// </summary>
        private static readonly object lockFile = new object();

        /// <summary>
        /// Holds the last command that was sent successfully. RepeateSend and PadRepeateSend
        /// re-issue it.
        /// </summary>
        private BackCommond _backCommond;
        //当前下发答题name
        private string _cQName = string.Empty;

        //Pad答题编号
        private int _cNumber;

        //作业答题编号
        private int _pNumber;
        private System.Timers.Timer timer1;
        //发送Pad数据对列
        Queue<BackSendClientMsg> SendPadMsgBack = new Queue<BackSendClientMsg>();

        /// <summary>
        /// 题型组合下发
        /// </summary>
        List<Question> QuestionList = new List<Question>();
        /// <summary>
        /// JSON of each multi-page answer set assembled since the last homework or grading task
        /// passed validation.
        /// </summary>
        public List<string> BackAnswer = new List<string>();
        /// <summary>
        /// Selects the new or old frame decoders. Set on the base manager too, through
        /// SetOldOrNewDevice.
        /// </summary>
        public bool IsNewDevice { get; private set; }
        //记录计数器
        int pCount = 0;
        private K12DeviceManager()
        {
            // System.Timers raises Elapsed on a thread-pool thread, so the retry pass can run at
            // the same time as receive handlers. The queue lock covers that.
            timer1 = new System.Timers.Timer();
            timer1.Interval = 2000;
            timer1.Elapsed += Timer1_Elapsed;
            timer1.Enabled = true;
            _baseManager = BaseManager.GetInstance();
            // Handlers are registered before Open, so frames that arrive during opening are
            // already routed.
            _baseManager.SetDeviceChangedHandler(DeviceChangeEvent, true);
            _baseManager.SetReceiveDataHandler(ResponseDataEvent, true);
            _baseManager.SetBackDataHandler(BackDataEvent, true);
            //设置重发机制
            _baseManager.SetRepeateCmdInfo(35, 30, 60);
            _baseManager.SetRepeateCmdInfo(11, 3, 3000);
            _baseManager.SetRepeateCmdInfo(12, 3, 5000);
            // If Open fails, the base counts as disconnected. A later plug-in event can still
            // restore the connection through GTBI.
            if (!_baseManager.Open())
            {
                Memory.BaseInfo.IsConnect = false;
            }
            // Starts in old-device mode, so the old decoders handle frames until
            // SetOldOrNewDevice(true) is called.
            SetOldOrNewDevice(false);
            _backCommond = new BackCommond();
            string appPath = Environment.CurrentDirectory + "/answer";
            if (!Directory.Exists(appPath))
            {
                //创建文件夹
                Directory.CreateDirectory(appPath);
            }
        }
        private void Timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            //重发发送失败的Pad数据
            SendBackClient();
        }
        public static K12DeviceManager GetInstance()
        {
            // Double-checked locking. _instance is volatile so the outer check cannot see a
            // half-built object.
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                        _instance = new K12DeviceManager();
                }
            }
            return _instance;
        }
        /// <summary>
        /// 设置设备类型
        /// </summary>
        /// <param name="flag">false 老设备,true 新设备</param>
        public void SetOldOrNewDevice(bool flag)
        {
            IsNewDevice = flag;
            _baseManager.SetNewDefice(IsNewDevice);
        }
        /// <summary>
        /// 设备返回数据事件
        /// </summary>
        /// <param name="status"></param>
        /// <param name="model"></param>
        protected internal void ResponseDataEvent(ResponseStatus status, BaseModel model)
        {
            try
            {
                // Frames with no model, or marked failed, stop here. Failures are only logged.
                if (model == null)
                    return;
                if (!model.Status)
                {
                    LoggerUtil.GetInstance().Info($"[DEV-行105]-{model.ErrorMsg}");
                    return;
                }
                if (status == ResponseStatus.SUCCESS)
                {
                    // Dispatch by device command code. IsNewDevice chooses between the new and old
                    // decoders for answer, grading and single-question frames.
                    if (model.Cmd == 0x22)
                        Receive_CNSG(model as CNSGModel);
                    else if (model.Cmd == 0x0E)
                    {//基站信息响应
                        Memory.BaseInfo.IsConnect = true;
                        Receive_SDBI(model as SDBIModel);
                    }
                    else if (model.Cmd == 0x26)//学生心跳
                    {
                        var student = Memory.StudentList.FirstOrDefault((p) => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress));
                        if (student != null)
                            student.HeartTime = DateTime.Now;
                    }
                    else if (model.Cmd == 0x30)
                    {
                        Receive_DVOL(model as DVOLModel);
                    }
                    else if (model.Cmd == 0x03)
                    {
                        LoggerUtil.GetInstance().Info($"[DEV-行135]-{model.ToString()}");
                        if (IsNewDevice)
                            Receive_SDWK_NEW(model as SDWKModel);
                        else
                            Receive_SDWK(model as SDWKModel);
                    }
                    else if (model.Cmd == 0x06)
                    {
                        LoggerUtil.GetInstance().Info($"[DEV-行140]-{model.ToString()}");
                        if (IsNewDevice)
                            Receive_SDGD_NEW(model as SDGDModel);
                        else
                            Receive_SDGD(model as SDGDModel);
                    }
                    else if (model.Cmd == 0x08)
                    {
                        LoggerUtil.GetInstance().Info($"[DEV-行145]-{model.ToString()}");
                        if (IsNewDevice)
                            Receive_SDCM_NEW(model as SDCMModel);
                        else
                            Receive_SDCM(model as SDCMModel);
                    }
                    else if (model.Cmd == 0x0A)
                    {
                        LoggerUtil.GetInstance().Info($"[DEV-行150]-{model.ToString()}");
                        if (IsNewDevice)
                            Receive_SDEX_NEW(model as SDEXModel);
                        else
                            Receive_SDEX(model as SDEXModel);
                    }
                }
                else if (status == ResponseStatus.ACKNO)
                {
                    // Acks drive the bind chain: CSRS, STNO, DLHZ, BDOK.
                    ACKOModel acko = model as ACKOModel;
                    if (acko.Cmd == 0x23)
                        Receive_CSRS(acko);
                    else if (model.Cmd == 0x0B)
                        Receive_STNO(acko);
                    else if (model.Cmd == 0x0C)
                        Receive_DLHZ(acko);
                    else if (acko.Cmd == 0x24)
                        Receive_BDOK(acko);
                }
                else if (status == ResponseStatus.ERROR)
                {
                    // An error on the base-info command marks the base as disconnected.
                    if (model.Cmd == 0x0E)
                        Memory.BaseInfo.IsConnect = false;
                }
            }
            catch (Exception e)
            {
                // Every handler exception is logged here, so one bad frame never leaves this
                // callback.
                LoggerUtil.GetInstance().Info($"[DEV-行205]-{e.ToString()}");
            }
        }

        /// <summary>
        /// 设备插拔事件
        /// </summary>
        /// <param name="status"></param>
        protected void DeviceChangeEvent(BaseStatus status)
        {
            if (status == BaseStatus.INDEV)
            {
                LoggerUtil.GetInstance().ShowDebugMessage("基站已插入");
                BulidCmdStatus bulidCmdStatus;
                // Asks the base for its info. The SDBI reply refills BaseInfo and marks the base
                // connected.
                var data = BulidCommond.Bulid_CMD_GTBI(out bulidCmdStatus);
                Send(bulidCmdStatus, data, true);
            }
            else
            {
                LoggerUtil.GetInstance().ShowDebugMessage("基站已拔出");
                Memory.BaseInfo.IsConnect = false;
                // Both this path and SDBI publish "999" after the connection state changes.
                MessageHub.Instance.Publish(new CommandInfo() { Name = "999" });
            }
        }
        /// <summary>
        /// 设备返回数据
        /// </summary>
        /// <param name="data"></param>
        protected void BackDataEvent(byte[] data, int flag)
        {
            // With flag 1, frames whose byte 9 is 0x26, the heartbeat code, are not hex-logged.
            // Such frames must be at least 10 bytes long.
            if (flag == 1 && data[9] == 0x26)
                return;
            LoggerUtil.GetInstance().ShowDebugMessage(K12AnswerAdapter.Common.ByteConvertToHexStr(data, ' '));
        }
        /// <summary>
        /// 学生签到
        /// </summary>
        /// <param name="model"></param>
        private void Receive_CNSG(CNSGModel model)
        {
            bool isSend = false;
            // The lowercasing has no effect on the match, because the comparison below ignores
            // case anyway.
            var deviceSN = model.DeviceSN.ToLower();
            string signStudentNumber = model.StudentNum;
            int status = 0;// 学生签到状态0成功1不在班级中
            var student = Memory.StudentList.FirstOrDefault((p) => p.sn.Equals(deviceSN, StringComparison.CurrentCultureIgnoreCase));

            if (student != null)
            {
                if (student.SignTime != null)
                {
                    DateTime newSignTime = (DateTime)student.SignTime;
                    newSignTime = newSignTime.AddMilliseconds(1000);
                    // A repeat sign-in within one second of the last one is dropped and gets no
                    // reply at all.
                    if (newSignTime.CompareTo(DateTime.Now) > 0)
                        return;
                }
                // 考虑本来已经绑定了，不需要重复签到的情况
                if (string.IsNullOrEmpty(signStudentNumber) || !student.sNumber.Equals(signStudentNumber) || !student.IsBind)
                {
                    // 已经不同班级
                    //发OK，然后重新绑定   
                    student.IsBind = false;
                    //名称的长度大于4，取4
                    if (student.name.Length > 4)
                    {
                        // student.name is shortened in place, so later binds and the STNO name use
                        // at most four characters.
                        student.name = student.name.Substring(0, 4);
                    }
                    var name = K12AnswerAdapter.Common.GetConvertFontName(student.name, false);
                    // The name is sent one character per DLHZ frame, and NameAry is the queue of
                    // characters still to send.
                    student.NameAry.Clear();
                    for (int i = 0; i < name.Length; i++)
                    {
                        student.NameAry.Add(name.Substring(i, 1));//逐字发送
                    }
                }
                else
                {
                    // 已经签到过
                    student.IsBind = true;
                }

                // 先判断是否已经重复签到
                isSend = true;
                if (student.SignTime != null)
                {
                    DateTime newSignTime = (DateTime)student.SignTime;
                    newSignTime = newSignTime.AddSeconds(2);
                    // A sign-in between one and two seconds after the last one is answered without
                    // repeat. From two seconds on, the reply is sent with repeat.
                    if (newSignTime.CompareTo(DateTime.Now) >= 0)
                        isSend = false;
                }
                student.SignTime = DateTime.Now;


            }
            else
            {
                // An unknown keypad still gets a reply, with status 1 and isSend false, so the
                // reply is sent without repeat.
                status = 1;
                LoggerUtil.GetInstance().Info($"[DEV]-[{deviceSN}]签到失败,不在班级中");
            }
            BulidCmdStatus bulidCmdStatus;
            byte[] data = BulidCommond.Bulid_CMD_CSRS(out bulidCmdStatus, model.MacAddress, Memory.BaseInfo.MacAddress, Memory.BaseInfo.BaseName, Memory.BaseInfo.Channel, status);
            Send(bulidCmdStatus, data, isSend);
        }
        /// <summary>
        /// 接收基站信息
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDBI(SDBIModel model)
        {
            Memory.BaseInfo.BaseSN = model.BaseSN;
            Memory.BaseInfo.MacAddress = model.MacAddress;
            Memory.BaseInfo.BaseName = model.BaseName;
            Memory.BaseInfo.Channel = model.Channel;
            LoggerUtil.GetInstance().ShowDebugMessage($"基站名:{Memory.BaseInfo.BaseName}-基站信道:{Memory.BaseInfo.Channel}");
            MessageHub.Instance.Publish(new CommandInfo() { Name = "999" });
        }
        /// <summary>
        /// 音量返回
        /// </summary>
        /// <param name="model"></param>
        private void Receive_DVOL(DVOLModel model)
        {
            var student = Memory.StudentList.FirstOrDefault(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress));
            // A volume frame from a student who has not submitted re-issues the last command.
            // _answerRecordList is filled only by the new-device homework path, so in every other
            // mode this fires on every volume frame.
            if (student != null && !_answerRecordList.Contains(student.sNumber))
            {
                RepeateSend();
            }
            if (student != null)
            {
                student.HeartTime = DateTime.Now;
            }
        }


        #region 班级绑定使用方法 
        /// <summary>
        /// 绑定响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_CSRS(ACKOModel model)
        {
            var student = Memory.StudentList.FirstOrDefault(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress));
            if (student != null)
            {
                //重复签到
                if (student.IsBind)
                {
                    // The keypad is already bound, so instead of starting the bind again the last
                    // task command is re-issued.
                    RepeateSend();
                    return;
                }
                BulidCmdStatus bulidCmdStatus;
                // Bind chain: CSRS ack, then STNO with number and name, then one DLHZ per name
                // character, then BDOK. Each step is started by the device's ack of the step
                // before.
                byte[] data = BulidCommond.Bulid_CMD_STNO(out bulidCmdStatus, model.MacAddress, student.sNumber, "", student.name);
                Send(bulidCmdStatus, data, true);
            }
        }
        /// <summary>
        /// 发送号码响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_STNO(ACKOModel model)
        {
            var student = Memory.StudentList.FirstOrDefault(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress));
            if (student != null)
            {
                if (student.NameAry.Count > 0)
                {
                    string txt = student.NameAry.First();
                    BulidCmdStatus bulidCmdStatus;
                    byte[] data = BulidCommond.Bulid_CMD_DLHZ(out bulidCmdStatus, model.MacAddress, txt);
                    Send(bulidCmdStatus, data, true);
                }
                else
                {
                    BulidCmdStatus bulidCmdStatus;
                    byte[] data = BulidCommond.Bulid_CMD_BDOK(out bulidCmdStatus, model.MacAddress);
                    Send(bulidCmdStatus, data, true);
                }
            }
        }
        /// <summary>
        /// 读出汉字响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_DLHZ(ACKOModel model)
        {
            var student = Memory.StudentList.FirstOrDefault(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress));
            if (student != null)
            {
                // An ack for a character that is no longer queued is a duplicate. Returning here
                // keeps the chain from moving ahead twice. Remove drops only the first match, so
                // repeated characters are acked in order.
                if (student.NameAry.Contains(model.Name))
                {
                    student.NameAry.Remove(model.Name);
                }
                else
                {
                    return;
                }
                if (student.NameAry.Count > 0)
                {
                    string txt = student.NameAry.First();
                    BulidCmdStatus bulidCmdStatus;
                    byte[] data = BulidCommond.Bulid_CMD_DLHZ(out bulidCmdStatus, model.MacAddress, txt);
                    Send(bulidCmdStatus, data, true);
                }
                else
                {
                    BulidCmdStatus bulidCmdStatus;
                    byte[] data = BulidCommond.Bulid_CMD_BDOK(out bulidCmdStatus, model.MacAddress);
                    Send(bulidCmdStatus, data, true);
                }
            }
        }
        /// <summary>
        /// 班级绑定成功响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_BDOK(ACKOModel model)
        {
            var student = Memory.StudentList.FirstOrDefault(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress));
            if (student != null)
            {
                // IsBind is set only after BDOK is acked. A bind that stops midway leaves the
                // student unbound.
                student.IsBind = true;
            }
        }
        #endregion
        /// <summary>
        /// 答案响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDWK(SDWKModel model)
        {
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                var index = model.WorkName;//题目名称
                var count = model.WorkCount;//题的个数
                var allPage = model.AllPage;//总包数
                var page = model.Page;//当前包
                lock (student.lockobj)
                {
                    // The first copy of a page is kept. Resent pages never overwrite it, and each
                    // page counts once toward AllPage.
                    if (!student.MapAnswer.Keys.Contains(page))
                    {
                        student.MapAnswer.Add(page, model.Answers.ToArray());
                    }
                }
                // The page is stored before this check. After submission, later frames are kept
                // but no longer sent on.
                if (student.IsAnswer)
                {
                    LoggerUtil.GetInstance().ShowDebugMessage("学生已提交");
                    return;
                }

                // Complete when the number of distinct pages equals AllPage. Answers are flattened
                // in page order, and each one maps onto QuestionList by position.
                if (student.MapAnswer.Count == allPage)
                {
                    List<Answer> answerlist = new List<Answer>();
                    int questionIndex = 0;
                    foreach (var key in student.MapAnswer.Keys.OrderBy(p => p))
                    {
                        foreach (var obj in student.MapAnswer[key])
                        {
                            Answer definiteAnswer = new Answer();
                            // For type 2 the keypad's A and B become Y and N. Anything else
                            // becomes empty.
                            if (QuestionList[questionIndex].type == 2)
                            {
                                if (obj.Equals("A"))
                                {
                                    definiteAnswer.answer = "Y";
                                }
                                else if (obj.Equals("B"))
                                {
                                    definiteAnswer.answer = "N";
                                }
                                else
                                {
                                    definiteAnswer.answer = "";
                                }
                            }
                            else
                            {
                                definiteAnswer.answer = obj;
                            }
                            // Numbers are "big.small" when bnum is set, otherwise just the small
                            // number. Example: bnum 2, number 3 gives "2.3"; bnum 0 gives "3".
                            definiteAnswer.number = QuestionList[questionIndex].bnum > 0 ? QuestionList[questionIndex].bnum + "." + QuestionList[questionIndex].number : QuestionList[questionIndex].number.ToString();
                            definiteAnswer.type = QuestionList[questionIndex].type;
                            answerlist.Add(definiteAnswer);
                            questionIndex++;
                        }
                    }
                    ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                    receiveAnswer.cmd = 2;
                    receiveAnswer.sNumber = student.sNumber;
                    // Only the last three characters of WorkName are sent. A WorkName shorter than
                    // three characters throws, and the throw is caught in ResponseDataEvent.
                    receiveAnswer.name = model.WorkName.Substring(model.WorkName.Length - 3, 3);
                    receiveAnswer.answers = answerlist.ToArray();
                    // A student counts as submitted only when WorkName matches the last task name.
                    // If the names differ, every later page frame rebuilds and resends the full
                    // set.
                    if (_cQName == model.WorkName)
                    {
                        //发送Pad
                        student.IsAnswer = true;
                    }
                    SendClient(receiveAnswer);
                    WriteAnswerFile(receiveAnswer.name, JsonConvert.SerializeObject(receiveAnswer));
                }
            }

        }

        /// <summary>
        /// 答案响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDWK_NEW(SDWKModel model)
        {
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                var index = model.WorkName;//题目名称
                var count = model.WorkCount;//题的个数
                var allPage = model.AllPage;//总包数
                var page = model.Page;//当前包
                lock (student.lockobj)
                {
                    if (!student.MapAnswer.Keys.Contains(page))
                    {
                        var da = model.Result.ToArray();
                        // This decoder assumes every page holds 36 questions: page 1 starts at
                        // question index 36 and page 2 at 72. The Take count comes from the frame,
                        // so a short last page reads only the types it needs.
                        string[] values = AnalyzeCommond.AnalyzeAnswer(da, QuestionList.Skip(page * 36).Take(model.Result.Count).Select((p) => p.nType).ToArray());
                        student.MapAnswer.Add(page, values);
                    }
                }
                Console.WriteLine($"接收学生Name{model.WorkName}");
                if (student.IsAnswer)
                {
                    LoggerUtil.GetInstance().ShowDebugMessage("学生已提交");
                    return;
                }
                if (student.MapAnswer.Count == allPage)
                {
                    List<Answer> answerlist = new List<Answer>();
                    int questionIndex = 0;
                    foreach (var key in student.MapAnswer.Keys.OrderBy(p => p))
                    {
                        foreach (var obj in student.MapAnswer[key])
                        {
                            Answer definiteAnswer = new Answer();
                            definiteAnswer.answer = obj;
                            definiteAnswer.type = QuestionList[questionIndex].type;
                            // The Y/N mapping applies only when the group did not also decode the
                            // value as type 2. When nType is 2, the decoded value is passed on
                            // unchanged.
                            if (QuestionList[questionIndex].type == 2 && QuestionList[questionIndex].nType != 2)
                            {
                                if (obj.Equals("A"))
                                {
                                    definiteAnswer.answer = "Y";
                                }
                                else if (obj.Equals("B"))
                                {
                                    definiteAnswer.answer = "N";
                                }
                                else
                                {
                                    definiteAnswer.answer = string.Empty;
                                }
                            }
                            definiteAnswer.number = QuestionList[questionIndex].bnum > 0 ? QuestionList[questionIndex].bnum + "." + QuestionList[questionIndex].snum : QuestionList[questionIndex].snum.ToString();
                            answerlist.Add(definiteAnswer);
                            questionIndex++;
                        }
                    }
                    ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                    receiveAnswer.cmd = 2;
                    receiveAnswer.sNumber = student.sNumber;
                    receiveAnswer.name = model.WorkName;
                    receiveAnswer.answers = answerlist.ToArray();
                    if (_cQName == model.WorkName)
                    {
                        //发送Pad
                        student.IsAnswer = true;
                        // Recording the student here stops later volume frames from this student
                        // re-issuing the command.
                        _answerRecordList.Add(student.sNumber);
                    }
                    SendClient(receiveAnswer);
                    WriteAnswerFile(receiveAnswer.name, JsonConvert.SerializeObject(receiveAnswer));
                }
            }
        }
        /// <summary>
        /// 答案响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDGD(SDGDModel model)
        {
            LoggerUtil.GetInstance().Debug($"***dev->pc***[多道批改] 地址:{K12AnswerAdapter.Common.ByteConvertToString(model.MacAddress, "us-ascii")} 作业名:{model.WorkName} 当前页:{model.Page}");
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                var index = model.WorkName;//题目名称
                var count = model.WorkCount;//题的个数
                var allPage = model.AllPage;//总包数
                var page = model.Page;//当前包
                if (page == 0)
                {
                    // Page 0 carries the graded student's number, padded to two digits: "7"
                    // becomes "07". oNumber keeps the value from the last page 0 received.
                    student.oNumber = model.StudentNum.PadLeft(2, '0');
                }
                lock (student.lockobj)
                {
                    if (!student.MapAnswer.Keys.Contains(page))
                    {
                        student.MapAnswer.Add(page, model.CorrectResult.ToArray());
                    }
                }
                if (student.IsAnswer)
                {
                    LoggerUtil.GetInstance().ShowDebugMessage("学生已提交");
                    return;
                }
                if (student.MapAnswer.Count == allPage)
                {
                    List<Answer> answerlist = new List<Answer>();
                    int questionIndex = 0;
                    foreach (var key in student.MapAnswer.Keys.OrderBy(p => p))
                    {
                        foreach (var obj in student.MapAnswer[key])
                        {
                            Answer definiteAnswer = new Answer();
                            definiteAnswer.answer = obj;
                            definiteAnswer.number = QuestionList[questionIndex].bnum > 0 ? QuestionList[questionIndex].bnum + "." + QuestionList[questionIndex].number : QuestionList[questionIndex].number.ToString();
                            definiteAnswer.type = QuestionList[questionIndex].type;
                            answerlist.Add(definiteAnswer);
                            questionIndex++;
                        }
                    }
                    ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                    receiveAnswer.cmd = 3;
                    receiveAnswer.sNumber = student.sNumber;
                    receiveAnswer.oNumber = student.oNumber;
                    receiveAnswer.name = model.WorkName.Substring(model.WorkName.Length - 3, 3);
                    receiveAnswer.answers = answerlist.ToArray();
                    if (_cQName == model.WorkName)
                    {
                        //发送Pad
                        student.IsAnswer = true;
                    }
                    SendClient(receiveAnswer);
                    WriteAnswerFile(receiveAnswer.name, JsonConvert.SerializeObject(receiveAnswer));
                }
            }

        }

        private void Receive_SDGD_NEW(SDGDModel model)
        {
            LoggerUtil.GetInstance().Debug($"***dev->pc***[多道批改] 地址:{K12AnswerAdapter.Common.ByteConvertToString(model.MacAddress, "us-ascii")} 作业名:{model.WorkName} 当前页:{model.Page}");
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                var index = model.WorkName;//题目名称
                var count = model.WorkCount;//题的个数
                var allPage = model.AllPage;//总包数
                var page = model.Page;//当前包
                if (page == 0)
                {
                    // With no number in the frame, the grader's own number is used as oNumber.
                    if (string.IsNullOrEmpty(model.StudentNum))
                    {
                        student.oNumber = student.sNumber;
                    }
                    else
                    {
                        student.oNumber = model.StudentNum.PadLeft(2, '0');
                    }
                }
                lock (student.lockobj)
                {
                    if (!student.MapAnswer.Keys.Contains(page))
                    {
                        int sindex = 0;
                        if (page > 0)
                        {
                            sindex = 30 + (page - 1) * 36;
                        }
                        string[] values = AnalyzeCommond.AnalyzeAnswer(model.Result.ToArray(), QuestionList.Skip(sindex).Take(model.Result.Count).Select((p) => p.nType).ToArray());
                        student.MapAnswer.Add(page, values);
                    }
                }
                if (student.IsAnswer)
                {
                    LoggerUtil.GetInstance().ShowDebugMessage("学生已提交");
                    return;
                }
                if (student.MapAnswer.Count == allPage)
                {
                    List<Answer> answerlist = new List<Answer>();
                    int questionIndex = 0;
                    foreach (var key in student.MapAnswer.Keys.OrderBy(p => p))
                    {
                        foreach (var obj in student.MapAnswer[key])
                        {
                            Answer definiteAnswer = new Answer();
                            definiteAnswer.answer = obj;
                            definiteAnswer.type = QuestionList[questionIndex].type;
                            if (QuestionList[questionIndex].type == 2 && QuestionList[questionIndex].nType != 2)
                            {
                                if (obj.Equals("A"))
                                {
                                    definiteAnswer.answer = "Y";
                                }
                                else if (obj.Equals("B"))
                                {
                                    definiteAnswer.answer = "N";
                                }
                                else
                                {
                                    definiteAnswer.answer = string.Empty;
                                }
                            }
                            else if (QuestionList[questionIndex].type == 3 && QuestionList[questionIndex].nType != 3)
                            {
                                if (obj.Equals("A"))
                                {
                                    definiteAnswer.answer = "Y";
                                }
                                else if (obj.Equals("B"))
                                {
                                    definiteAnswer.answer = "N";
                                }
                                else
                                {
                                    definiteAnswer.answer = string.Empty;
                                }
                            }
                            definiteAnswer.number = QuestionList[questionIndex].bnum > 0 ? QuestionList[questionIndex].bnum + "." + QuestionList[questionIndex].snum : QuestionList[questionIndex].snum.ToString();
                            answerlist.Add(definiteAnswer);
                            questionIndex++;
                        }
                    }
                    ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                    receiveAnswer.cmd = 3;
                    receiveAnswer.sNumber = student.sNumber;
                    receiveAnswer.oNumber = student.oNumber;
                    receiveAnswer.name = model.WorkName;
                    receiveAnswer.answers = answerlist.ToArray();
                    if (_cQName == model.WorkName)
                    {
                        //发送Pad
                        student.IsAnswer = true;
                    }
                    SendClient(receiveAnswer);
                    WriteAnswerFile(receiveAnswer.name, JsonConvert.SerializeObject(receiveAnswer));
                }
            }
        }
        /// <summary>
        /// 单道批改响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDCM(SDCMModel model)
        {
            LoggerUtil.GetInstance().Debug($"***dev->pc***[单道批改] 地址:{K12AnswerAdapter.Common.ByteConvertToString(model.MacAddress, "us-ascii")} 批改学号:{model.StudentNum} 题号:{model.QuestionNo} 答案:{model.CorrectResult}");
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                receiveAnswer.cmd = 1;
                receiveAnswer.sNumber = student.sNumber;
                receiveAnswer.oNumber = model.StudentNum;
                // Single-question modes use only the first question. An empty QuestionList throws,
                // and the throw is caught in ResponseDataEvent.
                Question question = QuestionList.First();
                Answer definiteAnswer = new Answer()
                {
                    answer = model.CorrectResult,
                    number = question.bnum > 0 ? question.bnum + "." + question.number : question.number.ToString(),
                };
                receiveAnswer.answers = new Answer[] { definiteAnswer };
                // Only the first result per student is sent. Later frames are dropped until the
                // next task resets IsAnswer. Unlike the multi-page handlers, this path does not
                // add to BackAnswer.
                if (student.IsAnswer == false)
                {
                    student.IsAnswer = true;
                    SendClient(receiveAnswer);
                }
            }
        }
        /// <summary>
        /// 单道批改响应
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDCM_NEW(SDCMModel model)
        {
            LoggerUtil.GetInstance().Debug($"***dev->pc***[单道批改] 地址:{K12AnswerAdapter.Common.ByteConvertToString(model.MacAddress, "us-ascii")} 批改学号:{model.StudentNum} 题号:{model.QuestionNo} 答案:{model.CorrectResult}");
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                receiveAnswer.cmd = 1;
                receiveAnswer.sNumber = student.sNumber;
                receiveAnswer.oNumber = model.StudentNum;
                Question question = QuestionList.First();
                Answer definiteAnswer = new Answer()
                {
                    answer = AnalyzeCommond.AnalyzeAnswer(model.Result, question.nType),
                    number = question.bnum > 0 ? question.bnum + "." + question.snum : question.snum.ToString(),
                };
                receiveAnswer.answers = new Answer[] { definiteAnswer };
                if (student.IsAnswer == false)
                {
                    student.IsAnswer = true;
                    SendClient(receiveAnswer);
                }
            }
        }
        /// <summary>
        /// 接收老版单道答题
        /// </summary>
        /// <param name="model"></param>
        private void Receive_SDEX(SDEXModel model)
        {
            LoggerUtil.GetInstance().Debug($"***dev->pc***[单道答题] 地址:{K12AnswerAdapter.Common.ByteConvertToString(model.MacAddress, "us-ascii")} 答案:{model.Answer}");
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                receiveAnswer.cmd = 0;
                receiveAnswer.sNumber = student.sNumber;
                Question question = QuestionList.First();
                Answer definiteAnswer = new Answer()
                {
                    type = question.type,
                    number = question.bnum > 0 ? question.bnum + "." + question.number : question.number.ToString(),
                };
                if (question.type == 2)
                {
                    if (model.Answer.Equals("A"))
                    {
                        definiteAnswer.answer = "Y";
                    }
                    else if (model.Answer.Equals("B"))
                    {
                        definiteAnswer.answer = "N";
                    }
                    else
                    {
                        definiteAnswer.answer = "";
                    }
                }
                else
                {
                    definiteAnswer.answer = model.Answer;
                }
                receiveAnswer.answers = new Answer[] { definiteAnswer };
                if (student.IsAnswer == false)
                {
                    student.IsAnswer = true;
                    SendClient(receiveAnswer);
                }
            }
        }
        private void Receive_SDEX_NEW(SDEXModel model)
        {
            LoggerUtil.GetInstance().Debug($"***dev->pc***[单道答题] 地址:{K12AnswerAdapter.Common.ByteConvertToString(model.MacAddress, "us-ascii")} 答案:{model.Answer}");
            var student = Memory.StudentList.Where(p => K12AnswerAdapter.Common.CompareBytes(p.macAddress, model.MacAddress)).FirstOrDefault();
            if (student != null)
            {
                ReceiveAnswer receiveAnswer = new ReceiveAnswer();
                receiveAnswer.cmd = 0;
                receiveAnswer.sNumber = student.sNumber;
                Question question = QuestionList.First();
                Answer definiteAnswer = new Answer()
                {
                    answer = AnalyzeCommond.AnalyzeAnswer(model.Result, question.type),
                    type = question.type,
                    number = question.bnum > 0 ? question.bnum + "." + question.snum : question.snum.ToString(),
                };
                receiveAnswer.answers = new Answer[] { definiteAnswer };
                if (student.IsAnswer == false)
                {
                    student.IsAnswer = true;
                    SendClient(receiveAnswer);
                }
            }
        }
        /// <summary>
        /// 发送答题指令
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SendQuestionCmd(SendQuestion model)
        {
            try
            {
                // Results of the previous round still waiting for the pad are discarded, so they
                // cannot arrive after the new task.
                ClearQueueBackData();
                if (!string.IsNullOrEmpty(model.name))
                {
                    _cQName = model.name;
                }
                if (model.cmd == 0)
                {
                    // Single throws unless there is exactly one question. The exception lands in
                    // the catch below, which returns an empty string.
                    if (model.questions.Single()?.type == 3)//单道判断
                    {
                        return Send_CMDL(model);
                    }
                    else
                    {
                        //单道选择题和单道非选择题
                        return Send_EXDL(model);
                    }
                }
                else if (model.cmd == 1)
                {
                    return Send_CMDL(model);
                }
                else if (model.cmd == 2)
                {
                    return Send_WKDL(model);
                }
                else if (model.cmd == 3)
                {
                    return Send_GDDL(model);
                }
                else if (model.cmd == 4)
                {
                    return Send_CLWK(model);
                }
                else if (model.cmd == 5)
                {
                    return Send_RCGD(model);
                }
                else if (model.cmd == 6)
                {
                    return Send_RCGD();
                }
                // An unknown cmd sends nothing and returns an empty string.
                return string.Empty;
            }
            catch (Exception e)
            {
                LoggerUtil.GetInstance().Info($"[DEV-行645]-{e.ToString()}");
                return string.Empty;
            }

        }
        //下发答题
        public string SendQuestionCmd_NEW(SendQuestion model)
        {
            try
            {
                // _cQName is changed only by a non-empty name. The receive handlers compare it
                // with WorkName to mark a student as submitted.
                if (!string.IsNullOrEmpty(model.name))
                {
                    _cQName = model.name;
                    Console.WriteLine($"下发答题name{_cQName}");
                }
                ClearQueueBackData();
                // Every student is taken as not yet submitted, so volume frames from any of them
                // will re-issue the new command.
                _answerRecordList.Clear();
                if (model.cmd == 0)
                {
                    //单道选择题和单道非选择题
                    return Send_EXDL_NEW(model);
                }
                else if (model.cmd == 1)
                {
                    //单道判断题下发
                    return Send_EXDL_NEW(model);
                }
                else if (model.cmd == 2)
                {
                    return Send_WKDL_NEW(model);
                }
                else if (model.cmd == 3)
                {
                    return Send_GDDL_NEW(model);
                }
                else if (model.cmd == 4)
                {
                    return Send_CLWK_NEW(model);
                }
                else if (model.cmd == 5)
                {
                    return Send_RCGD_NEW(model);
                }
                else if (model.cmd == 6)
                {
                    return Send_RCGD();
                }
            }
            catch (Exception e)
            {
                LoggerUtil.GetInstance().Info($"[DEV-行645]-{e.ToString()}");
            }
            return string.Empty;
        }
        /// <summary>
        /// 发送作业答题
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_WKDL(SendQuestion model)
        {
            QuestionList.Clear();
            BulidCmdStatus bulidCmdStatus;
            foreach (var key in Memory.StudentList)
            {
                key.AnswerList = new List<string>();
                key.MapAnswer = new Dictionary<int, string[]>();
                key.IsAnswer = false;
            }
            string txt = string.Empty;
            if (model.questions == null || model.questions.Count() == 0)
                return "没有题目";
            QuestionList.AddRange(model.questions);
            // The starting group is the first question's snum minus one. Example: snum 5 gives 4.
            int group = 0;
            byte[] questionTypes = new byte[model.questions.Length];
            //计算起始题号
            group = model.questions[0].snum - 1;
            // Types 0 and 2 are sent as 0; every other type is sent as 1.
            questionTypes = model.questions.Select(p => p.type == 0 || p.type == 2 ? (byte)0 : (byte)1).ToArray();
            byte[] data = BulidCommond.Bulid_CMD_WKDL(out bulidCmdStatus, ConstantManager.Baddress, model.name, questionTypes, 0, group);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                // This runs only when Send returned no message, that is, on success. The sent
                // bytes are kept so RepeateSend and PadRepeateSend can re-issue the same command
                // later.
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }
        /// <summary>
        /// 发送作业答题
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_WKDL_NEW(SendQuestion model)
        {
            // Clears the question list and every student's pages and submitted flag before
            // validation. A rejected task still leaves the previous round reset.
            ClearQuestionData();
            string txt = string.Empty;
            int? questionsNum = model.questions?.Count();
            if (!questionsNum.HasValue || questionsNum.Value == 0)
                return "没有题目";
            // With cType 0 the runs are built by type and consecutive number; any other value
            // groups by big question.
            List<byte> QuestionbyteList = model.cType == 0 ? CheckQuestionGroup(model.questions) : GroupQuestion(model.questions);
            // Each group takes 3 bytes, so the limit of 30 bytes allows at most 10 groups. On
            // rejection the pad gets cmd 99 and nothing goes to the base. QuestionList stays empty
            // because it was cleared above.
            if (QuestionbyteList.Count > 30 || QuestionbyteList.Count == 0)
            {
                ReceiveAnswer _receiveAnswer = new ReceiveAnswer();
                _receiveAnswer.cmd = 99;
                SendClient(_receiveAnswer);
                return "下发题目格式不正确";
            }
            else
            {
                // The backup answers are reset only once the new task has passed validation.
                DeleteAnswerFile();
                // Added after grouping, so the nType values set there are present when answers
                // come back.
                QuestionList.AddRange(model.questions);
                BulidCmdStatus bulidCmdStatus;
                byte[] data = BulidCommond.Bulid_CMD_WKDL_NEW_NEW(out bulidCmdStatus, ConstantManager.Baddress, model.course, model.name, questionsNum.Value, QuestionbyteList.ToArray());
                var rm = Send(bulidCmdStatus, data, true);
                //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
                if (string.IsNullOrEmpty(rm))
                {
                    _backCommond.Commond = data;
                    _backCommond.IsRepeate = true;
                }
                return rm;
            }
        }
        /// <summary>
        /// 多道批改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_GDDL(SendQuestion model)
        {
            QuestionList.Clear();
            BulidCmdStatus bulidCmdStatus;
            foreach (var key in Memory.StudentList)
            {
                key.AnswerList = new List<string>();
                key.MapAnswer = new Dictionary<int, string[]>();
                key.IsAnswer = false;
            }
            string txt = string.Empty;
            if (model.questions == null || model.questions.Count() == 0)
                return "没有题目";
            QuestionList.AddRange(model.questions);
            int group = 0;
            // This array is never filled, so every entry stays zero. Only its length follows the
            // question count.
            byte[] questionTypes = new byte[model.questions.Length];
            //计算起始题号
            group = model.questions[0].snum - 1;
            byte[] data = BulidCommond.Bulid_CMD_GDDL(out bulidCmdStatus, ConstantManager.Baddress, model.name, questionTypes, 0, group);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }

        private string Send_GDDL_NEW(SendQuestion model)
        {
            ClearQuestionData();
            string txt = string.Empty;
            int? questionsNum = model.questions?.Count();
            if (!questionsNum.HasValue || questionsNum.Value == 0)
                return "没有题目";
            // Here only cType 1 groups by big question; every other value uses the run-based
            // grouping.
            List<byte> QuestionbyteList = model.cType == 1 ? GroupQuestion(model.questions) : CheckQuestionGroup(model.questions);
            if (QuestionbyteList.Count > 30 || QuestionbyteList.Count == 0)
            {
                ReceiveAnswer _receiveAnswer = new ReceiveAnswer();
                _receiveAnswer.cmd = 99;
                SendClient(_receiveAnswer);
                return "下发题目格式不正确";
            }
            else
            {
                DeleteAnswerFile();
                QuestionList.AddRange(model.questions);
                BulidCmdStatus bulidCmdStatus;
                byte[] data = BulidCommond.Bulid_CMD_GDDL_NEW_NEW(out bulidCmdStatus, ConstantManager.Baddress, model.course, model.name, questionsNum.Value, QuestionbyteList.ToArray());
                var rm = Send(bulidCmdStatus, data, true);
                //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
                if (string.IsNullOrEmpty(rm))
                {
                    _backCommond.Commond = data;
                    _backCommond.IsRepeate = true;
                }
                return rm;
            }
        }
        /// <summary>
        /// 发送整班答题
        /// </summary>
        /// <param name="model"></param>
        private string Send_EXDL(SendQuestion model)
        {
            QuestionList.Clear();
            pCount = 0;
            string txt = string.Empty;
            if (model.questions == null || model.questions.Count() == 0)
                return "没有题目";
            QuestionList.AddRange(model.questions);
            foreach (var key in Memory.StudentList)
            {
                key.IsAnswer = false;
            }
            BulidCmdStatus bulidCmdStatus;
            Question question = model.questions.First();
            // Six digits made of month, day and hour, taken when the command is built.
            string examday = DateTime.Now.ToString("MMddHH");
            // Pad questions and the CMDL path use separate counters, so their numbers run on their
            // own.
            int qNumber = GetQNumber(0);
            // Types 0, 2 and 3 go out as attribute 0, and every other type as 1.
            byte courseAttribute = Convert.ToByte(question.type == 0 || question.type == 2 || question.type == 3 ? 0 : 1);
            byte[] data = BulidCommond.Bulid_CMD_EXDL(out bulidCmdStatus, ConstantManager.Baddress,
                courseAttribute, qNumber, examday);
            var rm = Send(bulidCmdStatus, data, true);

            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                // Number records the question number of the command kept for re-issue.
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
                _backCommond.Number = question.number;
            }
            return rm;
        }
        private string Send_EXDL_NEW(SendQuestion model)
        {
            ClearQuestionData();
            pCount = 0;
            string txt = string.Empty;
            if (model.questions == null || model.questions.Count() == 0)
                return "没有题目";
            Question question = model.questions[0];
            // nType is copied from type, so answer decoding uses the question's own type.
            question.nType = question.type;
            QuestionList.Add(question);
            string examday = DateTime.Now.ToString("MMddHH");
            BulidCmdStatus bulidCmdStatus;
            int qNumber = GetQNumber(0);
            // The raw type goes into the attribute byte. A value outside 0–255 makes
            // Convert.ToByte throw.
            byte courseAttribute = Convert.ToByte(question.type);
            byte[] data = BulidCommond.Bulid_CMD_EXDL(out bulidCmdStatus, ConstantManager.Baddress,
                courseAttribute, qNumber, examday);
            var rm = Send(bulidCmdStatus, data, true);

            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
                _backCommond.Number = question.snum;
            }
            return rm;
        }
        /// <summary>
        /// 发送抢答
        /// </summary>
        /// <param name="model"></param>
        private string Send_CMDL(SendQuestion model)
        {
            ClearQuestionData();
            pCount = 0;
            string txt = string.Empty;
            if (model.questions == null || model.questions.Count() == 0)
                return "没有题目";
            Question question = model.questions.First();
            question.nType = question.type;
            QuestionList.Add(question);
            string examday = DateTime.Now.ToString("MMddHH");
            BulidCmdStatus bulidCmdStatus;
            int qNumber = GetQNumber(1);
            byte[] data = BulidCommond.Bulid_CMD_CMDL(out bulidCmdStatus, ConstantManager.Baddress,
                1, qNumber, examday);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
                _backCommond.Number = question.number;
            }
            return rm;
        }
        /// <summary>
        /// 作业批改命令
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_CLWK(SendQuestion model)
        {

            // When mark is above zero, nothing is sent and an empty string is returned.
            if (model.mark > 0)
                return "";
            pCount = 0;
            BulidCmdStatus bulidCmdStatus;
            byte[] data = BulidCommond.Bulid_CMD_CLWK(out bulidCmdStatus, ConstantManager.Baddress,
                model.name);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }
        /// <summary>
        /// 作业批改命令
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_CLWK_NEW(SendQuestion model)
        {

            if (model.mark > 0)
                return "";
            pCount = 0;
            BulidCmdStatus bulidCmdStatus;
            byte[] data = BulidCommond.Bulid_CMD_CLWK_NEW(out bulidCmdStatus, ConstantManager.Baddress,
                model.course, model.name);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }
        /// <summary>
        /// 日常工作
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_RCGD(SendQuestion model)
        {
            if (model.mark > 0)
                return "";
            pCount = 0;
            BulidCmdStatus bulidCmdStatus;
            byte[] data = BulidCommond.Bulid_CMD_RCGD(out bulidCmdStatus, ConstantManager.Baddress, model.name);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }
        /// <summary>
        /// 日常工作
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string Send_RCGD_NEW(SendQuestion model)
        {
            if (model.mark > 0)
                return "";
            pCount = 0;
            BulidCmdStatus bulidCmdStatus;
            byte[] data = BulidCommond.Bulid_CMD_RCGD_NEW(out bulidCmdStatus, ConstantManager.Baddress, model.course, model.name);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }
        /// <summary>
        /// 下发返回桌面
        /// </summary>
        /// <returns></returns>
        private string Send_RCGD()
        {
            // Sends only the return-to-home command. Question lists and student state are left as
            // they are.
            BulidCmdStatus bulidCmdStatus;
            byte[] data = BulidCommond.Bulid_CMD_HOME(out bulidCmdStatus, ConstantManager.Baddress);
            var rm = Send(bulidCmdStatus, data, true);
            //命令失败，加入容错机制（比如拔出重插后的情况可以响应）
            if (string.IsNullOrEmpty(rm))
            {
                _backCommond.Commond = data;
                _backCommond.IsRepeate = true;
            }
            return rm;
        }
        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="status"></param>
        /// <param name="data"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public string Send(BulidCmdStatus status, byte[] data, bool isRepeat = true)
        {
            string msg = string.Empty;
            msg = StatusMapStr(status);
            if (string.IsNullOrEmpty(msg))
            {
                // An empty message means the command was built and sent. Any text is an error and
                // is returned to the caller.
                msg = _baseManager.GetCommandManager().SendCommand(data, isRepeat);
                if (!string.IsNullOrEmpty(msg))
                {
                    LoggerUtil.GetInstance().ShowDebugMessage("下发命令失败：" + msg);
                }
            }
            else
            {
                // A build failure sends nothing to the base and tells the pad with cmd 99. A
                // failure reported by SendCommand only logs.
                LoggerUtil.GetInstance().ShowDebugMessage("下发命令失败：" + msg);
                ReceiveAnswer _receiveAnswer = new ReceiveAnswer();
                _receiveAnswer.cmd = 99;
                SendClient(_receiveAnswer);
            }
            return msg;
        }

        /// <summary>
        /// Builds one 3-byte entry per big question (bnum): header byte, first small number, last
        /// small number. Groups follow the order of first appearance.
        /// </summary>
        private List<byte> GroupQuestion(Question[] questions)
        {
            List<byte> bytelist = new List<byte>();
            foreach (var item in questions.GroupBy(p => p.bnum))
            {
                Question que = item.First();
                int bigqnum = que.bnum, type = que.type;
                // The group takes one type for all its questions. Type 1 wins over 0, and 0 wins
                // over 3. If none of these is present, the first question's type is kept, for
                // example 2.
                if (item.Count(p => p.type == 1) > 0)
                {
                    type = 1;
                }
                else if (item.Count(p => p.type == 0) > 0)
                {
                    type = 0;
                }
                else if (item.Count(p => p.type == 3) > 0)
                {
                    type = 3;
                }
                for (int i = 0; i < item.Count(); i++)
                {
                    // nType is written onto the caller's Question objects. Those same objects are
                    // added to QuestionList afterwards, and the answer decoders read nType from
                    // them.
                    item.ElementAt(i).nType = type;
                }
                // The range is the first snum plus the group size minus one. It is correct only
                // when the small numbers inside a big question are consecutive and the first one
                // is the lowest.
                int sindex = que.snum;
                int eindex = sindex + item.Count() - 1;
                byte[] dat = new byte[3];
                string q1 = Convert.ToString(type, 2).PadLeft(2, '0');
                string q2 = Convert.ToString(bigqnum, 2).PadLeft(6, '0');
                // The group header byte has the type in the top two bits and the big-question
                // number in the low six. Example: type 1, bnum 3 gives "01" + "000011" = 0x43.
                // PadLeft never truncates, so a type above 3 or a bnum above 63 makes the string
                // longer than eight digits, and Convert.ToByte throws OverflowException.
                dat[0] = Convert.ToByte(q1 + q2, 2);
                // Start and end numbers must fit in 0–255, or Convert.ToByte throws.
                dat[1] = Convert.ToByte(sindex);
                dat[2] = Convert.ToByte(eindex);
                bytelist.AddRange(dat);
            }
            return bytelist;
        }

        /// <summary>
        /// Builds 3-byte entries for runs of questions that share a type and have consecutive snum.
        /// Example: snum 1 and 2 of type 0, then snum 3 of type 1, give 0x00,1,2 followed by
        /// 0x40,3,3.
        /// </summary>
        private List<byte> CheckQuestionGroup(Question[] questions)
        {
            List<byte> bytelist = new List<byte>();
            int b = 0, q = 0, s = 0, e = 0;
            for (int i = 0; i < questions.Length; i++)
            {
                Question item = questions[i];
                item.nType = item.type;
                if (i == 0)
                {
                    s = item.snum; e = item.snum; b = item.type;
                }
                else if (item.type == b && item.snum == e + 1)
                {
                    e = item.snum;
                }
                // A change of type, or a gap in snum, closes the run so far. A new run then starts
                // at the current question.
                if (item.type != b || item.snum != e)
                {
                    byte[] dat = new byte[3];
                    string q1 = Convert.ToString(b, 2).PadLeft(2, '0');
                    // q is never changed here, so the low six bits of the header are always zero
                    // in this encoding.
                    string q2 = Convert.ToString(q, 2).PadLeft(6, '0');
                    dat[0] = Convert.ToByte(q1 + q2, 2);
                    dat[1] = Convert.ToByte(s);
                    dat[2] = Convert.ToByte(e);
                    bytelist.AddRange(dat);
                    s = item.snum; e = item.snum; b = item.type;
                }
                //最后一个组
                if (i == questions.Length - 1)
                {
                    // The run that is still open when the input ends is written here. Its type
                    // comes from the last question, which always belongs to that run.
                    byte[] dat = new byte[3];
                    string q1 = Convert.ToString(item.type, 2).PadLeft(2, '0');
                    string q2 = Convert.ToString(q, 2).PadLeft(6, '0');
                    dat[0] = Convert.ToByte(q1 + q2, 2);
                    dat[1] = Convert.ToByte(s);
                    dat[2] = Convert.ToByte(e);
                    bytelist.AddRange(dat);
                }
            }
            return bytelist;
        }

        private void ClearQuestionData()
        {
            QuestionList.Clear();
            foreach (var key in Memory.StudentList)
            {
                key.AnswerList = new List<string>();
                key.MapAnswer = new Dictionary<int, string[]>();
                key.IsAnswer = false;
            }
        }
        /// <summary>
        /// 指令重发
        /// </summary>
        private void RepeateSend()
        {
            if (_backCommond.IsRepeate)
            {
                BulidCmdStatus bulidCmdStatus;
                // Cloned so that building the RSCM wrapper cannot change the stored bytes.
                byte[] dat = (_backCommond.Commond.Clone()) as byte[];
                byte[] data = BulidCommond.Bulid_CMD_RSCM(out bulidCmdStatus, ConstantManager.Baddress, dat);
                if (bulidCmdStatus == BulidCmdStatus.SUCCESS)
                {
                    _baseManager.GetCommandManager().RepeatSendCommand(data);
                }
            }
        }
        /// <summary>
        /// Pad促发重发
        /// </summary>
        public void PadRepeateSend()
        {
            if (_backCommond.IsRepeate)
            {
                byte[] dat = (_backCommond.Commond.Clone()) as byte[];
                // Passing SUCCESS skips the build-status check, so the stored bytes go straight to
                // SendCommand.
                Send(BulidCmdStatus.SUCCESS, dat, true);
            }
        }
        private string StatusMapStr(BulidCmdStatus status)
        {
            // Only the three listed build errors produce text. Every other status yields an empty
            // string, which Send treats as "built correctly".
            string msg = string.Empty;
            switch (status)
            {
                case BulidCmdStatus.ERROR_NOTCON:
                    msg = "基站没有连接";
                    break;
                case BulidCmdStatus.ERROR_NOADD:
                    msg = "发送地址错误";
                    break;
                case BulidCmdStatus.ERROR_FORMAT:
                    msg = "发送数据格式错误";
                    break;
                default:
                    msg = string.Empty;
                    break;
            }
            return msg;
        }

        private void SendClient(ReceiveAnswer model)
        {
            string jsonStr = JsonConvert.SerializeObject(model);
            byte[] data = Encoding.UTF8.GetBytes(jsonStr);
            List<byte[]> bytes = PackageHelper.BuildPackage("14", data);
            foreach (var da in bytes)
            {
                // Only the first connected client receives data. With no connected client the
                // result is null, and the message is queued for retry.
                var result = PlatForm.Models.SocketSessionEntity.Clients.FirstOrDefault((p) => p.Connected)?.TrySend(da, 0, da.Length);
                if (result == null || result == false)
                {
                    // The whole message, with all its packages, is queued. Packages sent before
                    // the failure are therefore sent again on retry.
                    lock (SendPadMsgBack)
                    {
                        SendPadMsgBack.Enqueue(new BackSendClientMsg()
                        {
                            DataList = bytes,
                            JsonData = jsonStr,
                        });
                    }
                    LoggerUtil.GetInstance().ShowDebugMessage($"PC->Pad:[发送失败]{jsonStr}");
                    return;
                }
            }
            // pCount counts successful deliveries since the last task was sent. An answer
            // delivered again also counts again.
            LoggerUtil.GetInstance().ShowDebugMessage($"PC->Pad:已有{++pCount}人提交-->{jsonStr}");
        }
        public void SendBackClient()
        {
            // The lock is held for the whole pass, including socket sends. A concurrent SendClient
            // failure waits until the pass ends.
            lock (SendPadMsgBack)
            {
                // Count is read again on every pass. Failures go back to the tail and keep the
                // count, while successes shrink it. Some items may therefore wait for the next
                // 2-second tick.
                for (int i = 0; i < SendPadMsgBack.Count; i++)
                {
                    if (SendPadMsgBack.Count == 0)
                        return;
                    var item = SendPadMsgBack.Dequeue();
                    bool? result = false;
                    foreach (var da in item.DataList)
                    {
                        result = PlatForm.Models.SocketSessionEntity.Clients.FirstOrDefault((p) => p.Connected)?.TrySend(da, 0, da.Length);
                        if (result == null || result == false)
                        {
                            // A failed item goes back to the end of the queue and the rest of its
                            // packages are skipped. The next attempt resends it from its first
                            // package.
                            SendPadMsgBack.Enqueue(item);
                            LoggerUtil.GetInstance().ShowDebugMessage($"PC->Pad:[重发失败]{item.JsonData}");
                            break;
                        }
                    }
                    if (result != null && result == true)
                        LoggerUtil.GetInstance().ShowDebugMessage($"PC->Pad:[重发成功-第{++pCount}人]{item.JsonData}");
                }
            }
        }
        public void ClearQueueBackData()
        {
            lock (SendPadMsgBack)
            {
                SendPadMsgBack.Clear();
            }
        }
        /// <summary>
        /// 获取题目编号（0：pad答题1：作业答题）
        /// </summary>
        /// <returns></returns>
        private int GetQNumber(int flag)
        {
            // Each counter starts at 0, so the first number is 1. After 255 it goes back to 1,
            // never 0, so every number fits one byte.
            if (flag == 0)
            {
                _cNumber++;
                //最大值设置为255
                if (_cNumber > 255)
                {
                    _cNumber = 1;
                }
                return _cNumber;
            }
            else
            {
                _pNumber++;
                //最大值设置为255
                if (_pNumber > 255)
                {
                    _pNumber = 1;
                }
                return _pNumber;
            }
        }

        /// <summary>
        /// 发送单题批改信息
        /// bNum ,大题序号
        /// sNum ,小题序号
        /// type ,题盘类型
        /// </summary>
        public byte QNumberConvertByte(int bNum, int sNum, bool type)
        {
            // Packs a question reference into one byte. Example: bNum 2, sNum 3, type true gives
            // bNum 1 and sNum 2, so the bits set are 0, 2 and 5. That makes 1 + 4 + 32 = 37
            // (0x25).
            bNum = bNum > 0 ? bNum - 1 : 0;
            BitArray bits = new BitArray(8);
            //单双道
            bits.Set(0, type);
            //s号
            sNum = sNum > 0 ? sNum - 1 : 0;
            // Only the low four bits of sNum−1 are copied. Small-question numbers above 16 wrap:
            // sNum 17 becomes 16, whose low bits are 0000. In the same way only three bits of
            // bNum−1 survive, so big-question numbers above 8 wrap.
            BitArray sNumberBit = new BitArray(BitConverter.GetBytes(sNum));
            for (int i = 0; i < 4; i++)
            {
                bits.Set(1 + i, sNumberBit[i]);
            }
            BitArray s = new BitArray(BitConverter.GetBytes(bNum));
            for (int i = 0; i < 3; i++)
            {
                bits.Set(5 + i, s[i]);
            }
            //反转
            byte rvalue = 0;
            for (int j = 0; j < 8; j++)
            {
                // Each pass shifts right and sets bit 7 from bits[j], so after eight passes
                // bits[j] lands at byte bit j. Bit 0 is the type flag, bits 1–4 hold sNum−1 and
                // bits 5–7 hold bNum−1.
                rvalue = (byte)((rvalue >> 1) | ((bits[j]) ? 128 : 0));
            }
            return rvalue;
        }

        public void WriteAnswerFile(string fileName, string data)
        {
            try
            {
                lock (lockFile)
                {
                    // Appends the assembled JSON under lockFile. fileName plays no part.
                    BackAnswer.Add(data);
                }
            }
            catch (Exception e)
            {
                LoggerUtil.GetInstance().Error(e);
            }
        }

        public void DeleteAnswerFile()
        {
            try
            {
                // The list is replaced, not cleared. A caller still holding the old BackAnswer
                // reference keeps the old answers.
                BackAnswer = new List<string>();
            }
            catch (Exception e)
            {
                LoggerUtil.GetInstance().Error("删除答案备份文件出错", e);
            }
        }
    }
}
