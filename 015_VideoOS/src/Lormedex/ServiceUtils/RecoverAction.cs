/*
 * Lists the actions a service can take after it fails, with None as zero.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using VideoOS.CommonUtility;

namespace Lormedex.ServiceUtils
{
    public enum RecoverAction
    {
        None = 0,
        Restart          = 1,
        Reboot           = 2,
        RunCommand       = 3
    }
}
