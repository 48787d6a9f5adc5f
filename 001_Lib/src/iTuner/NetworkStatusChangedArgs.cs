/*
 * Event data holding a single read-only flag, set once in the constructor, that tells whether the
 * network is available.
 */
using System;

namespace iTuner
{
    public class NetworkStatusChangedArgs : EventArgs
    {
        bool isAvailable;

       
        public NetworkStatusChangedArgs(bool isAvailable)
        {
            this.isAvailable = isAvailable;
        }

        
        public bool IsAvailable
        {
            get
            {
                return isAvailable;
            }
        }
        
    }
}
