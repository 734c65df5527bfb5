/*
 * Callback type taking one FlashDiskInfo and returning nothing.
 */
using CalvaNex.Strings.Models;

namespace CalvaNex.PlatForm.Service
{
    public delegate void FlashDiskDelegate(FlashDiskInfo FlashDiskInfo);
}
