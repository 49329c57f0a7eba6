namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// 当Value值得到改变时，派发这个Delegate。
    /// </summary>
    /// <param name="Value">改变后的值</param>
    public delegate void ValueChangedEventHandler ( int Value ) ;
}
