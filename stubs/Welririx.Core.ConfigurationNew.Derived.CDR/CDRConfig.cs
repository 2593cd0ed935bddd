// Part of the replacement of the platform, written from its callers.
using Welririx.CDR;

namespace Welririx.Core.ConfigurationNew.Derived.CDR
{
    /// <summary>The CDR configuration; this installation keeps none (GetConfig("CDR") is null).</summary>
    public class CDRConfig
    {
        /// <summary>A transfer of all account transactions needs approval in every family.</summary>
        public bool TransferAllAccountRequiresApproval(CDRProductFamily family)
        {
            return true;
        }
    }
}
