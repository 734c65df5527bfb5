namespace CalvaNex.Strings.Models
{
    /// <summary>
    /// 答题器基站信息（由基站的SDBI回应填入）
    /// </summary>
    public class BaseStationInfo
    {
        public bool IsConnect { get; set; }

        public int Channel { get; set; }

        public string BaseSN { get; set; }

        public byte[] MacAddress { get; set; }

        public string BaseName { get; set; }
    }
}
