using Welririx.Core.Business;

namespace Welririx.CDR
{
    /// <summary>What a filter group of a family groups (stored as its number).</summary>
    public enum CDRFilterCodeGroupType
    {
        None = 0,
        WorkGroup = 1
    }
}

namespace Welririx.CDR.Planning
{
    /// <summary>A filter group (work group, …) of Planning (CDR_PLANNING.FILTERGROUP).</summary>
    public class FilterGroup : Component
    {
    }

    public class FilterGroupCollection : ComponentCollection<FilterGroup>
    {
    }
}

namespace Welririx.CDR.Project
{
    /// <summary>A filter group (work group, …) of Project (CDR_PROJECT.FILTERGROUP).</summary>
    public class FilterGroup : Component
    {
    }

    public class FilterGroupCollection : ComponentCollection<FilterGroup>
    {
    }
}

namespace Welririx.CDR.Building
{
    /// <summary>A filter group (work group, …) of Building (CDR_BUILDING.FILTERGROUP).</summary>
    public class FilterGroup : Component
    {
    }

    public class FilterGroupCollection : ComponentCollection<FilterGroup>
    {
    }
}

namespace Welririx.CDR.Use
{
    /// <summary>A filter group (work group, …) of Use (CDR_USE.FILTERGROUP).</summary>
    public class FilterGroup : Component
    {
    }

    public class FilterGroupCollection : ComponentCollection<FilterGroup>
    {
    }
}
