/*
 * Holds one parent-to-node pair as two settable strings, both given at construction and changeable
 * afterwards; neither is checked, so null or empty values are kept as passed.
 */
using System.Web;
using System.Web.UI;

using System.Security;
using System.Data.SqlClient;
using System.Xml.XPath;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR
{
    public class ProjectHierarchyRelation
    {
        public ProjectHierarchyRelation(string parent, string node)
        {
            Parent = parent;
            CurrentNode = node;
        }
        public string Parent { get; set; }
        public string CurrentNode { get; set; }
    }
}
