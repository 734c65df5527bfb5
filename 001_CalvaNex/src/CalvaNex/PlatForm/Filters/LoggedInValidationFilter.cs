/*
 * Stops commands from running on sessions that have not logged in by cancelling them before they
 * execute. A reply is sent to the client only when the session is a K12SocketSession; the
 * after-execution hook does nothing.
 */
using SuperSocket.SocketBase.Metadata;
using SuperSocket.SocketBase;
using CalvaNex.TransferServer;

namespace CalvaNex.PlatForm.Filters
{
    public class LoggedInValidationFilter : CommandFilterAttribute
    {
        /// <summary>
        /// 指令在执行前的事件。
        /// </summary>
        /// <param name="commandContext">命令执行的上下文对象（CommandExecutingContext)。</param>
        public override void OnCommandExecuting(CommandExecutingContext commandContext)
        {
            var k12socketSession = commandContext.Session as K12SocketSession;
            // A session of any other type is cancelled silently, with no reply sent.
            if (k12socketSession == null)
            {
                commandContext.Cancel = true;
                return;
            }
            // A session that is logged in passes through with Cancel left unchanged, so its
            // command runs normally.
            if (k12socketSession.IsLoggedIn == false)
            {
                commandContext.Cancel = true;
                k12socketSession.Send("Not Login");
                return;
            }
        }

        /// <summary>
        /// 指令在执行后的事件。
        /// </summary>
        /// <param name="commandContext">命令执行的上下文对象（CommandExecutingContext)。</param>
        public override void OnCommandExecuted(CommandExecutingContext commandContext)
        {
            
        }
    }
}
