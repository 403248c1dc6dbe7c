/*
 * The installation (licence) modes. The parts spell some modes in more than one way; the
 * spellings of one mode share its value.
 */
namespace VideoOS.Transact.Util
{
    /// <summary>
    /// The mode an installation runs in, as its licence code gives it.
    /// </summary>
    public enum InstallationMode
    {
        /// <summary>The licence code could not be validated.</summary>
        None = 0,
        /// <summary>Same as None.</summary>
        InstallationModeNone = None,
        /// <summary>The licence code is of no known mode.</summary>
        Undefined = 1,
        /// <summary>A customer installation.</summary>
        Customer = 2,
        /// <summary>A trial installation, which ends at the trial expiry date.</summary>
        Trial = 3,
        /// <summary>Same as Trial.</summary>
        TRIAL = Trial,
        /// <summary>Same as Trial.</summary>
        InstallationModeTrial = Trial,
        /// <summary>A demonstration installation.</summary>
        DEMO = 4,
        /// <summary>A full installation; its sources are counted by the connection licence key.</summary>
        Full = 5,
        /// <summary>An active installation.</summary>
        Active = 6,
        /// <summary>A host installation in normal mode.</summary>
        HosNormalMode = 7,
        /// <summary>A host installation in standby mode.</summary>
        HosStandbyMode = 8
    }
}
