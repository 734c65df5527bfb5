using System.Windows.Forms;

namespace CalvaNex.PlatForm.ProgrssBar
{
    public class LongTimeWork
    {
        //係外發佈事件 (發佈方)
        //1.自訂事件型別
        public event ValueChangedEventHandler ValueChanged;  //事件發生/成員命名

        /// <summary>
        /// Raises ValueChanged only when a handler is attached; with none, the value is dropped.
        /// </summary>
        public void OnValueChanged(ValueEventArgs e)  //事件發生呼叫/方法命名
        {
            //★檢查是有人登記事件 (委派(是否為 null))
            //☆是的話把事件發佈出去(觸發(等於發出聲音))
            if (ValueChanged != null)
                ValueChanged(this, e);
        }
    }
}
