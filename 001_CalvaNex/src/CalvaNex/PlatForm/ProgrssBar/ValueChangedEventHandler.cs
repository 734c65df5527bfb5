namespace CalvaNex.PlatForm.ProgrssBar
{
    /// <summary>
    /// 值改变
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ValueChangedEventHandler(object sender,ValueEventArgs e);
}
