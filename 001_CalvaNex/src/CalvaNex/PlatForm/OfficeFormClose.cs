/*
 * Declares OfficeFormClose, a callback that takes no arguments and returns nothing.
 */
namespace CalvaNex.PlatForm
{
    public delegate void OfficeFormClose();
}
