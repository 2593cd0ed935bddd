namespace Welririx.CDR
{
    /// <summary>
    /// The CDR product families, stored as their numbers. The code writes several families in
    /// more than one form (Building, Bld, BLD, Construction, …); each form of a family has that
    /// family's number. None (0) is no family, also written NoData, NotApplicable and Unknown.
    /// Admin and Rental are families of their own that no screen here uses.
    /// </summary>
    /// <remarks>
    /// Under Mono, which runs the site, ToString() of a number that several names share returns
    /// the name that a binary search over all the names, sorted by number in declaration order,
    /// lands on. The canonical name of each family (Building, BusinessLicense, CodeEnforcement, Planning,
    /// Project, TradeLicense, Use), which the fee library turns into "CDR.Building", stands at
    /// exactly that place. Adding, removing or reordering a member moves those places: check that
    /// ToString() still gives the canonical names afterwards.
    /// </remarks>
    public enum CDRProductFamily
    {
        NoData = 0,
        NotApplicable = 0,
        Unknown = 0,
        None = 0,

        Bld = 1,
        BLD = 1,
        Construction = 1,
        Building = 1,
        Permit = 1,
        CDRBuildingApplication = 1,

        BL = 2,
        BusinessLicense = 2,
        BusLicense = 2,
        Business = 2,

        Code = 3,
        Case = 3,
        CodeEnforcement = 3,

        Plan = 4,
        PLN = 4,
        CDRPlanningApplication = 4,
        Planning = 4,

        Proj = 5,
        PROJ = 5,
        CDRProjectApplication = 5,
        Project = 5,

        TL = 6,
        TradeLicense = 6,
        License = 6,

        Use = 7,
        USE = 7,
        CDRUseApplication = 7,

        Admin = 8,
        Rental = 9
    }
}
