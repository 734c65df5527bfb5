// Stand-in for the K12AnswerAdapter base-station library: the models it decodes from the frames a
// base or keypad sends. Each model starts with the command code K12DeviceManager dispatches on, and
// Status true (a frame decoded without error); a test fills in the rest and hands it to
// BaseManager.Receive.
using System.Collections.Generic;

namespace K12AnswerAdapter
{
    /// <summary>Any frame from the base. Cmd 0x26 (keypad heartbeat) comes as a plain BaseModel.</summary>
    public class BaseModel
    {
        public BaseModel()
        {
            Status = true;
        }

        protected BaseModel(int cmd)
        {
            Cmd = cmd;
            Status = true;
        }

        public int Cmd { get; set; }
        public bool Status { get; set; }
        public string ErrorMsg { get; set; }
        public byte[] MacAddress { get; set; }

        public override string ToString()
        {
            return $"{GetType().Name} Cmd=0x{Cmd:X2} Status={Status} Mac={Common.ByteConvertToHexStr(MacAddress, ' ')}";
        }
    }

    /// <summary>Acknowledgement of a command; Cmd is the code of the acknowledged command.</summary>
    public class ACKOModel : BaseModel
    {
        /// <summary>The character acknowledged by a DLHZ ack.</summary>
        public string Name { get; set; }
    }

    /// <summary>0x22: a keypad signs in.</summary>
    public class CNSGModel : BaseModel
    {
        public CNSGModel() : base(0x22) { }

        public string DeviceSN { get; set; }
        public string StudentNum { get; set; }
    }

    /// <summary>0x0E: the base's own information (answer to GTBI).</summary>
    public class SDBIModel : BaseModel
    {
        public SDBIModel() : base(0x0E) { }

        public string BaseSN { get; set; }
        public string BaseName { get; set; }
        public int Channel { get; set; }
    }

    /// <summary>0x30: a keypad reports its volume.</summary>
    public class DVOLModel : BaseModel
    {
        public DVOLModel() : base(0x30) { }
    }

    /// <summary>0x03: one page of a keypad's homework answers.</summary>
    public class SDWKModel : BaseModel
    {
        public SDWKModel() : base(0x03) { }

        public string WorkName { get; set; }
        public int WorkCount { get; set; }
        public int AllPage { get; set; }
        public int Page { get; set; }
        /// <summary>Answers as text, one per question (old keypads).</summary>
        public List<string> Answers { get; set; } = new List<string>();
        /// <summary>Answers as raw bytes, one per question (new keypads; see AnalyzeCommond).</summary>
        public List<byte> Result { get; set; } = new List<byte>();
    }

    /// <summary>0x06: one page of a keypad's grading of several questions.</summary>
    public class SDGDModel : BaseModel
    {
        public SDGDModel() : base(0x06) { }

        public string WorkName { get; set; }
        public int WorkCount { get; set; }
        public int AllPage { get; set; }
        public int Page { get; set; }
        /// <summary>Number of the graded student (page 0).</summary>
        public string StudentNum { get; set; }
        /// <summary>Results as text, one per question (old keypads).</summary>
        public List<string> CorrectResult { get; set; } = new List<string>();
        /// <summary>Results as raw bytes, one per question (new keypads).</summary>
        public List<byte> Result { get; set; } = new List<byte>();
    }

    /// <summary>0x08: a keypad's grading of a single question.</summary>
    public class SDCMModel : BaseModel
    {
        public SDCMModel() : base(0x08) { }

        public string StudentNum { get; set; }
        public int QuestionNo { get; set; }
        public string CorrectResult { get; set; }
        /// <summary>The result as a raw byte (new keypads; see AnalyzeCommond).</summary>
        public byte Result { get; set; }
    }

    /// <summary>0x0A: a keypad's answer to a single question.</summary>
    public class SDEXModel : BaseModel
    {
        public SDEXModel() : base(0x0A) { }

        /// <summary>The answer as text (old keypads).</summary>
        public string Answer { get; set; }
        /// <summary>The answer as a raw byte (new keypads; see AnalyzeCommond).</summary>
        public byte Result { get; set; }
    }
}
