/*
 * Two enumerations: Office applications numbered 1 to 5, and Office releases keyed by their
 * internal major version numbers.
 */
using Microsoft.Win32;

namespace CalvaNex.PlatForm.EnvironmentSet
{
    public enum OfficeComponents
    {
        Word = 1,
        PowerPoint = 2,
        Excel = 3,
        Access = 4,
        Outlook = 5
    }
    public enum OfficeVersion
    {
        Office2003 = 11,
        Office2007 = 12,
        Office2010 = 14,
        Office2013 = 15,
        Office2016 = 16
    }
}
