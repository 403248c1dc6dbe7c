namespace VideoOS.Transact.StreamInput {
    /// <summary>
    /// Delegate type for when the receiver recieves ata and wants to send it on to a listener
    /// </summary>
    /// <param name="args">The received data</param>
    public delegate void DataReceivedCallBack (DataReceivedEventArgs args);

	// Interface for the data receiver class
    // Used to separate the two driven lines: one for Listing and one for capture
    public interface IDataReceiver {
        // Required methods
        event DataReceivedCallBack DataReceived;
        IProperties Props { get; set; }
        /// <summary>
        /// Called by both the listener and the capture path before Start; returns false if the
        /// input cannot be set up.
        /// </summary>
        bool Init(IProperties props);
        bool Start();
        void Stop();

		// Protperty services
		void SetProperty(string propertyName, string propertyValue);
		/// <summary>
		/// Returns 0 for a missing or unparsable value.
		/// </summary>
		int GetIntProperty(string propertyName);
		void SetProperty(string propertyName, int propertyValue);
	}
}
