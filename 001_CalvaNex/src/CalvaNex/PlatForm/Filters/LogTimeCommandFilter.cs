/*
 * Measures how long each command takes on a session. It stamps the local time before the command
 * runs and reads it back afterwards, writing an Info log line only when the run took more than
 * five seconds.
 */
using System;
using SuperSocket.Common;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Command;
using SuperSocket.SocketBase.Metadata;

namespace CalvaNex.PlatForm.Filters
{
	public class LogTimeCommandFilter : CommandFilterAttribute
	{
		/// <summary>
		/// 指令在执行前的事件。
		/// </summary>
		/// <param name="commandContext">命令执行的上下文对象（CommandExecutingContext)。</param>
		public override void OnCommandExecuting(CommandExecutingContext commandContext)
		{
			// The stamp is kept in the session's Items under "StartTime", so OnCommandExecuted
			// must read the same key.
			commandContext.Session.Items["StartTime"] = DateTime.Now;
		}

		/// <summary>
		/// 指令在执行后的事件。
		/// </summary>
		/// <param name="commandContext">命令执行的上下文对象（CommandExecutingContext)。</param>
		public override void OnCommandExecuted(CommandExecutingContext commandContext)
		{
			var session = commandContext.Session;

			var startTime = session.Items.GetValue<DateTime>("StartTime");

			var executionTime = DateTime.Now.Subtract(startTime);

			// For example, a command that starts at 10:00:00 and ends at 10:00:07 takes 7 seconds
			// and is logged, but one that takes exactly 5 seconds is not.
			if (executionTime.TotalSeconds > 5)
			{
				if (session.Logger.IsInfoEnabled)
					session.Logger.InfoFormat("A command '{0}' took {1} seconds!", commandContext.CurrentCommand.Name, executionTime.ToString());
			}
		}
	}
}
