using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace VideoOS.Transact.Webservice
{
	// define some enums used by both, client/server

	// reasons for WSTransactFault exceptions
	[GeneratedCode ("System.Runtime.Serialization", "3.0.0.0")]
	[DataContract (Name = "WSTransactFaultState", Namespace = "http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
	public enum WSTransactFaultState {
		[EnumMember] Undefined,
		[EnumMember] Token,
		[EnumMember] CLC,
		[EnumMember] BadParameter
	}
	
	// the state of a Transact source
	[GeneratedCode ("System.Runtime.Serialization", "3.0.0.0")]
	[DataContract (Name = "WSTransactSourceState", Namespace = "http://schemas.datacontract.org/2004/07/VideoOS.Transact.Webservice")]
	public enum WSTransactSourceState {
		[EnumMember] Undefined,
		[EnumMember] Disabled,
		[EnumMember] Suspended,
		[EnumMember] Running
	}

}
