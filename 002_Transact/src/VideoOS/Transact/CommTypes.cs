using System.CodeDom.Compiler;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace VideoOS.Transact
{
	// type of the transaction data source
	[GeneratedCode ("System.Runtime.Serialization", "3.0.0.0")]
	[DataContract (Name = "CommTypes", Namespace = "http://schemas.datacontract.org/2004/07/VideoOS.Transact")]
	public enum CommTypes {
		[EnumMember] UDP, 
		[EnumMember] TCP
	}
}
