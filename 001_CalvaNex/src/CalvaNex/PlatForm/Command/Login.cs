/*
 * Checks a login request against the configured user name and password. On a match it marks the
 * session logged in, stores the teacher name, replies with the primary screen's working-area size
 * and publishes a login CommandInfo. It is the only command shown without
 * LoggedInValidationFilter, and a failed match sends no reply.
 */
using Easy.MessageHub;
using Newtonsoft.Json;
using CalvaNex.PlatForm.Filters;
using CalvaNex.PlatForm.Models;
using CalvaNex.PlatForm.Service;
using CalvaNex.Strings;
using CalvaNex.Strings.Models;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using System;
using System.Windows.Forms;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    public class Login : SuperSocket.SocketBase.Command.CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "01"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            var body = requestInfo.Body;
            string json = Encoding.UTF8.GetString(body);

            LoginInfo login = JsonConvert.DeserializeObject<LoginInfo>(json);
            LoggerUtil.GetInstance().Info($"登录信息:{login?.UseName}");



            LoggerUtil.GetInstance().DebugFormat("Key:{0}-Page:{1}-PCount:{2}-Body:{3}",Name, requestInfo.CurrentBlockNo, requestInfo.TotalBlockCount, login?.UseName);

            var loginJson = JsonConvert.SerializeObject(requestInfo);

            // The user name is lowercased before comparing, so its case is ignored, while the
            // password must match exactly.
            if (login.UseName.ToLower().Equals(GlobalConfig.AppSettings.App.LoginUseName) && login.Password.Equals(GlobalConfig.AppSettings.App.LoginPassword))
            {
                session.IsLoggedIn = true;

                Memory.TeacherName = login.TeacherName;
                // The reply body is JSON built by hand: a 1920x1040 working area, for example,
                // gives {"ScreenWidth":1920,"ScreenHeight":1040}, sent under key "01".
                var buffer = PackageHelper.MessageToBytes(string.Format(@"{{""ScreenWidth"":{0},""ScreenHeight"":{1}}}", Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height), "01");
                session.Send(buffer, 0, buffer.Length);
                MessageHub.Instance.Publish(new CommandInfo { Name = this.Name});
            }
        }
    }
}
