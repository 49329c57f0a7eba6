using System;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// UpdateNotityEventArgs的Delegate。
    /// </summary>
    public delegate void UpdateNotityEventHandler ( Object sender, UpdateNotifyEventArgs e ) ;
}
