/*
 * Stand-in for the service manager (a host program): the states it reports for a service.
 */
namespace VideoOS.CommonUtility
{
	/// <summary>
	/// State of a service.
	/// </summary>
	public enum ServiceStatus
	{
		/// <summary>
		/// The service is not installed on this machine.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// The service is not running.
		/// </summary>
		Stopped = 1,

		/// <summary>
		/// The service was asked to stop and has not ended yet.
		/// </summary>
		StopPending = 3,

		/// <summary>
		/// The service is running.
		/// </summary>
		Running = 4
	}
}
