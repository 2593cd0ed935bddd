using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>
    /// A fee library type as a product family applies it to one of its application (license,
    /// case) types: a row of the family's FEETYPE table. Each family's FeeType adds its type.
    /// </summary>
    public abstract class FamilyFeeType : Component
    {
        /// <summary>The fee library type (CDR.FEETYPE) applied, loaded.</summary>
        public IFeeType FeeLibraryType
        {
            get { return GetRef<IFeeType>("FeeLibraryType"); }
        }
    }

    /// <summary>
    /// A family's fee types; setting FeeLibraryType makes Load read those of that fee library type.
    /// </summary>
    public abstract class FamilyFeeTypeCollection<T> : ComponentCollection<T> where T : FamilyFeeType
    {
        public int FeeLibraryType
        {
            set { SetProperty("FeeLibraryType", value); }
        }
    }
}
