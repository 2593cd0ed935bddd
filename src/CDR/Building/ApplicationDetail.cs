using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR.Building
{
    /// <summary>
    /// A detail type of a building application type (CDR_BUILDING.APPLDETAILTYPE): whether the start
    /// screen shows it, whether it is effective, the process state it is added on (key 1: blank),
    /// its condition formula (handler key 1: none) and the class of its agency page. The formula
    /// reads as the event handler it points to.
    /// </summary>
    public class ApplicationDetailType : Component
    {
        public override object GetProperty(string path)
        {
            return path == "AddOnConditionFormula" ? GetRef<Welririx.Core.EventHandler>(path) : base.GetProperty(path);
        }
    }

    /// <summary>Detail types; ApplicationType limits Load to one application type.</summary>
    public class ApplicationDetailTypeCollection : ComponentCollection<ApplicationDetailType>
    {
    }

    /// <summary>
    /// A detail of a building application (CDR_BUILDING.APPLICATIONDETAIL): its type, effective
    /// date, value and comments. Its type reads as the detail type and may be set to one.
    /// </summary>
    public class ApplicationDetail : Component
    {
        private const string m_Type = "ApplicationDetailType";

        public override object GetProperty(string path)
        {
            return path == m_Type ? GetRef<ApplicationDetailType>(path) : base.GetProperty(path);
        }

        public override Result SetProperty(string name, object value)
        {
            if (name != m_Type || !(value is IComponent))
                return base.SetProperty(name, value);
            SetRef(name, (IComponent)value);
            return Result.Success;
        }
    }

    /// <summary>Details; BuildingApplication limits Load to one application's.</summary>
    public class ApplicationDetailCollection : ComponentCollection<ApplicationDetail>
    {
    }
}
