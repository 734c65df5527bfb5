/*
 * Handles command "12". It asks FlyweightPPTOperate whether the named presentation file can be
 * closed and replies to the same session with JSON holding FileName and IsCanClose, where
 * IsCanClose is the string "true" or "false".
 */
using CalvaNex.PlatForm.Filters;
using CalvaNex.Strings;
using CalvaNex.TransferServer;
using CalvaNex.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.SocketBase.Command;
using System.Text;

namespace CalvaNex.PlatForm.Command
{
    [LogTimeCommandFilter]
    [LoggedInValidationFilter]
    public class IsCanClosePPT : CommandBase<K12SocketSession, K12RequestInfo>
    {
        public override string Name
        {
            get { return "12"; }
        }

        public override void ExecuteCommand(K12SocketSession session, K12RequestInfo requestInfo)
        {
            byte[] body = requestInfo.Body;
            string body1 = Encoding.UTF8.GetString(body);
            JObject jObject = (JObject)JsonConvert.DeserializeObject(body1);

            string filename = (string)jObject["FileName"];
            // The returned string is compared with the names of the PPTOperate enum values
            // CanNotClose and CanClose.
            string bRet = FlyweightPPTOperate.CatchPPTOperate(filename);
            // If the result matches neither name, jsonstr stays empty and an empty message is
            // still sent under key "12".
            string jsonstr = string.Empty;
            if(bRet == Strings.Enums.PPTOperate.CanNotClose.ToString())
            {
                jsonstr = JsonConvert.SerializeObject(new { FileName = filename, IsCanClose = "false" });
            }
        
            if(bRet == Strings.Enums.PPTOperate.CanClose.ToString())
            {
                jsonstr = JsonConvert.SerializeObject(new { FileName = filename, IsCanClose = "true" });
            }

            //PPT判断控制
            var result = PackageHelper.MessageToBytes(jsonstr, "12");
            session.Send(result, 0, result.Length);
        }
    }
}
