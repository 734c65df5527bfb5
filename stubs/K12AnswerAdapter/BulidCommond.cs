// Stand-in for the K12AnswerAdapter base-station library: the builders of the command frames sent
// to the base. A stand-in frame is UTF-8 text: the 4-letter command name, then each argument after
// a '|' (strings as they are, numbers in decimal, byte arrays as upper-case hex without spaces,
// null as nothing), e.g. "WKDL|FFFFFFFF|Work1|0001|0|4". RSCM carries the repeated frame as it is
// after the address: "RSCM|FFFFFFFF|WKDL|...". Building fails with ERROR_NOTCON (and no frame)
// while the simulated base is not open.
using System;
using System.Globalization;
using System.Text;

namespace K12AnswerAdapter
{
    public static class ConstantManager
    {
        /// <summary>The broadcast address: a command to every keypad.</summary>
        public static readonly byte[] Baddress = { 0xFF, 0xFF, 0xFF, 0xFF };
    }

    public static class BulidCommond
    {
        public const char Separator = '|';

        /// <summary>Get base info.</summary>
        public static byte[] Bulid_CMD_GTBI(out BulidCmdStatus status)
        {
            return Frame(out status, "GTBI");
        }

        /// <summary>Sign-in reply to a keypad: the base's address, name and channel, and the sign-in status.</summary>
        public static byte[] Bulid_CMD_CSRS(out BulidCmdStatus status, byte[] address, byte[] baseAddress, string baseName, int channel, int signStatus)
        {
            return Frame(out status, "CSRS", address, baseAddress, baseName, channel, signStatus);
        }

        /// <summary>Student number and name to a keypad.</summary>
        public static byte[] Bulid_CMD_STNO(out BulidCmdStatus status, byte[] address, string studentNumber, string remark, string name)
        {
            return Frame(out status, "STNO", address, studentNumber, remark, name);
        }

        /// <summary>One character of the student's name to a keypad.</summary>
        public static byte[] Bulid_CMD_DLHZ(out BulidCmdStatus status, byte[] address, string character)
        {
            return Frame(out status, "DLHZ", address, character);
        }

        /// <summary>Binding done.</summary>
        public static byte[] Bulid_CMD_BDOK(out BulidCmdStatus status, byte[] address)
        {
            return Frame(out status, "BDOK", address);
        }

        /// <summary>Homework (old keypads): one type byte per question, starting after startGroup.</summary>
        public static byte[] Bulid_CMD_WKDL(out BulidCmdStatus status, byte[] address, string workName, byte[] questionTypes, int flag, int startGroup)
        {
            return Frame(out status, "WKDL", address, workName, questionTypes, flag, startGroup);
        }

        /// <summary>Homework (new keypads): 3 bytes per question group.</summary>
        public static byte[] Bulid_CMD_WKDL_NEW_NEW(out BulidCmdStatus status, byte[] address, int course, string workName, int questionCount, byte[] groups)
        {
            return Frame(out status, "WKDL", address, course, workName, questionCount, groups);
        }

        /// <summary>Grading of several questions (old keypads).</summary>
        public static byte[] Bulid_CMD_GDDL(out BulidCmdStatus status, byte[] address, string workName, byte[] questionTypes, int flag, int startGroup)
        {
            return Frame(out status, "GDDL", address, workName, questionTypes, flag, startGroup);
        }

        /// <summary>Grading of several questions (new keypads): 3 bytes per question group.</summary>
        public static byte[] Bulid_CMD_GDDL_NEW_NEW(out BulidCmdStatus status, byte[] address, int course, string workName, int questionCount, byte[] groups)
        {
            return Frame(out status, "GDDL", address, course, workName, questionCount, groups);
        }

        /// <summary>A single question to the whole class.</summary>
        public static byte[] Bulid_CMD_EXDL(out BulidCmdStatus status, byte[] address, byte attribute, int number, string examDay)
        {
            return Frame(out status, "EXDL", address, attribute, number, examDay);
        }

        /// <summary>A single question to grade.</summary>
        public static byte[] Bulid_CMD_CMDL(out BulidCmdStatus status, byte[] address, byte attribute, int number, string examDay)
        {
            return Frame(out status, "CMDL", address, attribute, number, examDay);
        }

        /// <summary>Grading of homework (old keypads).</summary>
        public static byte[] Bulid_CMD_CLWK(out BulidCmdStatus status, byte[] address, string workName)
        {
            return Frame(out status, "CLWK", address, workName);
        }

        /// <summary>Grading of homework (new keypads).</summary>
        public static byte[] Bulid_CMD_CLWK_NEW(out BulidCmdStatus status, byte[] address, int course, string workName)
        {
            return Frame(out status, "CLWK", address, course, workName);
        }

        /// <summary>Daily work (old keypads).</summary>
        public static byte[] Bulid_CMD_RCGD(out BulidCmdStatus status, byte[] address, string workName)
        {
            return Frame(out status, "RCGD", address, workName);
        }

        /// <summary>Daily work (new keypads).</summary>
        public static byte[] Bulid_CMD_RCGD_NEW(out BulidCmdStatus status, byte[] address, int course, string workName)
        {
            return Frame(out status, "RCGD", address, course, workName);
        }

        /// <summary>Keypads back to their home screen.</summary>
        public static byte[] Bulid_CMD_HOME(out BulidCmdStatus status, byte[] address)
        {
            return Frame(out status, "HOME", address);
        }

        /// <summary>Repeat of an earlier frame, carried as it is.</summary>
        public static byte[] Bulid_CMD_RSCM(out BulidCmdStatus status, byte[] address, byte[] command)
        {
            byte[] head = Frame(out status, "RSCM", address, string.Empty);
            if (head == null || command == null)
                return head;
            var data = new byte[head.Length + command.Length];
            Buffer.BlockCopy(head, 0, data, 0, head.Length);
            Buffer.BlockCopy(command, 0, data, head.Length, command.Length);
            return data;
        }

        private static byte[] Frame(out BulidCmdStatus status, string name, params object[] args)
        {
            if (!BaseManager.GetInstance().IsOpen)
            {
                status = BulidCmdStatus.ERROR_NOTCON;
                return null;
            }
            var sb = new StringBuilder(name);
            foreach (object arg in args)
            {
                sb.Append(Separator);
                var bytes = arg as byte[];
                if (bytes != null)
                    sb.Append(BitConverter.ToString(bytes).Replace("-", string.Empty));
                else
                    sb.Append(Convert.ToString(arg, CultureInfo.InvariantCulture));
            }
            status = BulidCmdStatus.SUCCESS;
            return Encoding.UTF8.GetBytes(sb.ToString());
        }
    }
}
