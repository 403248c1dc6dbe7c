/*
 * Defines the recovery actions a service can take after a failure, and FailureAction, which pairs
 * one such action with a delay in milliseconds before it is taken.
 */
using System;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Lormedex.ServiceUtils
{
	#region Enumerations

	/// <summary>
	/// Enumerates the types of recovery actions that can be taken if defined failures are encountered by a service.
	/// </summary>
	public enum RecoverAction
	{
		/// <summary>
		/// No action (shut down the service).
		/// </summary>
		NONE              = 0,

		/// <summary>
		/// Restart the service.
		/// </summary>
		RESTART           = 1,

		/// <summary>
		/// Reboot the computer.
		/// </summary>
		REBOOT            = 2,

		/// <summary>
		/// Perform the action of the specified command program. 
		/// </summary>
		RUN_COMMAND       = 3
	}
	#endregion 

	#region FailureAction class
	/// <summary>
	/// Instances of theis class define the recovery actions to take if this service fails.
	/// </summary>
	public class FailureAction
	{
		#region Member Variables
		/// <summary>
		/// With the parameterless constructor this keeps the default enum value 0, which is NONE.
		/// </summary>
		private RecoverAction	type;
		/// <summary>
		/// Milliseconds to wait before the action; 0 by default and stored without a range check,
		/// so a negative value is kept as given.
		/// </summary>
		private int				delay;
		#endregion

		#region Constructor
		/// <summary>
		/// Default construcotr.
		/// </summary>
		public		FailureAction()	{}

		/// <summary>
		/// Creates a new instance of the <c>Lormedex.ServiceUtils.FailureAction></c> class.
		/// </summary>
		/// <param name="actionType">Indicates the type of recovery action to take.</param>
		/// <param name="actionDelay">Specifies how long (in milliseconds) to wait before performing the 
		/// recovery action.</param>
		public		FailureAction( RecoverAction actionType, int actionDelay )
		{
			// Both values are stored exactly as passed; an integer cast to RecoverAction outside 0
			// to 3 is accepted as well.
			type	= actionType;
			delay	= actionDelay;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Indicates the type of recovery action to take.
		/// </summary>
		public RecoverAction Type
		{
			get { return type; }
			set { type=value; }
		}

		/// <summary>
		/// Specifies how long to wait before taking the recovery action.
		/// </summary>
		public int Delay
		{
			get { return delay; }
			set { delay=value; }
		}
		#endregion
	}
}
#endregion
