using System;

namespace DorvaTia.Extras.DependencyServices
{
    public class SizeChangedEventArgs : EventArgs
    {
        public double NewWidth { get; set; }
    }
}
