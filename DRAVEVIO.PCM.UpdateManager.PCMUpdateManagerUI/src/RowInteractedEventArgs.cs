/*
 * Event data that carries the data item of the row the user interacted with; the item is set once,
 * at construction.
 */
using System;

namespace DRAVEVIO.PCM.UpdateManager.PCMUpdateManagerUI
{
    public class RowInteractedEventArgs : EventArgs
    {
        public object DataItem { get; private set; }

        public RowInteractedEventArgs(object dataItem)
        {
            DataItem = dataItem;
        }
    }
}
