using VideoOS.Transact.StreamInput;

namespace VideoOS.Transact.Providers.TroyBox
{
    ///<summary>
    /// Listener class for TroyBox. This is base assembly class logic for TroyBox devices
    /// </summary>	
    public class TroyBoxListener: StreamInputListener
    {
        /// <summary>
        /// TroyBoxListener constructor
        /// </summary>
        /// <param name="provider">Provider instance</param>
        public TroyBoxListener(ITransactProvider provider) : base(provider)
        {
        }
    }
}
