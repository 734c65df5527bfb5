// Stand-in for the K12AnswerAdapter base-station library: the state codes it hands to its callers
// (base plugged in or out, kind of response from the base, result of building a command frame).
namespace K12AnswerAdapter
{
    public enum BaseStatus
    {
        INDEV,
        OUTDEV
    }

    public enum ResponseStatus
    {
        SUCCESS,
        ACKNO,
        ERROR
    }

    public enum BulidCmdStatus
    {
        SUCCESS,
        ERROR_NOTCON,
        ERROR_NOADD,
        ERROR_FORMAT
    }
}
