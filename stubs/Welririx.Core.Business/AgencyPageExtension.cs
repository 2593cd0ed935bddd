// Part of the replacement of the platform, written from its callers.
using System.Collections.Generic;

namespace Welririx.Core.Business
{
    /// <summary>
    /// An agency's extension of a product page: a component of its own linked to a product one.
    /// </summary>
    public class AgencyPageExtension
    {
        public IComponent ParentComponent { get; set; }
        public string ParentProperty { get; set; }
        public string ChildProperty { get; set; }
        public string ChildMoniker { get; set; }
    }

    /// <summary>The extensions of one page.</summary>
    public class AgencyPageExtensionColl : List<AgencyPageExtension>
    {
    }
}
