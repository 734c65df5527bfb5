// Stand-in for the K12AnswerAdapter base-station library: decoding of the answer bytes new keypads
// send. Each question's answer is one byte; its meaning follows the question type:
//   0 single choice, 1 multiple choice: bit i set gives option letter 'A' + i (0x05 gives "AC");
//   2 true/false, 3 right/wrong: bit 0 gives "Y", bit 1 gives "N" (what the pad is sent for A/B);
//   any other type: the byte as a number.
// A zero byte is no answer ("") for the letter and Y/N types.
using System.Text;

namespace K12AnswerAdapter
{
    public static class AnalyzeCommond
    {
        /// <summary>One answer per byte; byte i is decoded with types[i] (type 0 past its end).</summary>
        public static string[] AnalyzeAnswer(byte[] data, int[] types)
        {
            if (data == null)
                return new string[0];
            var answers = new string[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                int type = types != null && i < types.Length ? types[i] : 0;
                answers[i] = AnalyzeAnswer(data[i], type);
            }
            return answers;
        }

        public static string AnalyzeAnswer(byte value, int type)
        {
            switch (type)
            {
                case 0:
                case 1:
                    var sb = new StringBuilder();
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if ((value & (1 << bit)) != 0)
                            sb.Append((char)('A' + bit));
                    }
                    return sb.ToString();
                case 2:
                case 3:
                    if ((value & 0x01) != 0)
                        return "Y";
                    if ((value & 0x02) != 0)
                        return "N";
                    return string.Empty;
                default:
                    return value.ToString();
            }
        }
    }
}
