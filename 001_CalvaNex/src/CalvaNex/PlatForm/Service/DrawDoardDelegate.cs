/*
 * Callback type taking an integer flag and a CurveObject list.
 */
using CalvaNex.Strings.Models;
using System.Collections.Generic;

namespace CalvaNex.PlatForm.Service
{
    public delegate void DrawDoardDelegate(int flag, List<CurveObject> list);
}
