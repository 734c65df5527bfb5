using System;

namespace CalvaNex.PlatForm.ProgrssBar
{
    //最基本類別
    //一定要繼承 EventArgs，原型為 class EventArgs {… …}
    //自訂 EventArgs 交換數值，名稱習慣以「類別 EventArgs」做命名
    public class ValueEventArgs : EventArgs
    {
        //用於傳值的變數及屬性
        public int Value { get; set; }
    }
}
