// Part of the replacement of the platform, written from its callers.
using System.Collections;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;

namespace Welririx.Property
{
    /// <summary>
    /// Plain stand-in of the platform's address search: its view holds the address edit boxes
    /// ebHouseNumber, ebStreetName, ebCity and ebZipCode (ids may carry a prefix), and
    /// GetSearchParams turns the ones filled into criteria on the address the given key path
    /// reaches (path + ".HouseNumber" equal, the others starting with the value).
    /// </summary>
    public class AddressSearchApplet : ContainedVisualApplet
    {
        private static readonly string[][] m_Fields =
        {
            new[] { "ebHouseNumber", "HouseNumber" },
            new[] { "ebStreetName", "StreetName" },
            new[] { "ebCity", "City" },
            new[] { "ebZipCode", "ZipCode" }
        };

        protected override string PageUrl
        {
            get { return "~/Property/AddressSearch.ascx"; }
        }

        public override Result GetSearchParams(IDictionaryEnumerator controlValues, string family, string path, object table,
            DBOperativeCollection wheres, object extra, bool substitute)
        {
            if (controlValues == null || wheres == null)
                return Result.Success;
            while (controlValues.MoveNext())
            {
                string id = controlValues.Key as string;
                string value = controlValues.Value == null ? "" : controlValues.Value.ToString().Trim();
                if (id == null || value.Length == 0)
                    continue;
                foreach (string[] field in m_Fields)
                {
                    if (!id.EndsWith(field[0]))
                        continue;
                    bool exact = field[1] == "HouseNumber";
                    wheres.Add(new IDOperativeByCommonID(family, path + "." + field[1],
                        exact ? ComparisonOperator.Equal : ComparisonOperator.StartsWith, value));
                    break;
                }
            }
            return Result.Success;
        }
    }
}
