// Part of the replacement of the platform, written from its callers.
namespace Welririx.Core
{
    /// <summary>
    /// Links between an agency's components and the product's.
    /// </summary>
    public static class AgencyCompLinkManager
    {
        /// <summary>
        /// The parts of a moniker as { agency, family, table }: the table is the last part, the
        /// family the one before it, the agency all before that ("A.Billing.BillType" gives "A",
        /// "Billing", "BillType"; "Welririx.CDR.Building.BuildingApplication" gives "Welririx.CDR",
        /// "Building", "BuildingApplication"). Missing parts are "".
        /// </summary>
        public static string[] ParseMoniker(string moniker)
        {
            string text = moniker ?? "";
            int last = text.LastIndexOf('.');
            int before = last > 0 ? text.LastIndexOf('.', last - 1) : -1;
            string table = text.Substring(last + 1);
            string family = last < 0 ? "" : text.Substring(before + 1, last - before - 1);
            string agency = before < 0 ? "" : text.Substring(0, before);
            return new[] { agency, family, table };
        }
    }
}
