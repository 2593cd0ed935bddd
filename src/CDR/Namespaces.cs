// Namespaces of the product that its files import without using a type of them; each needs
// one type to exist for the using line to compile.
namespace CDRCommon { internal static class NamespaceMarker { } }
namespace Welririx.CDR.Common { internal static class NamespaceMarker { } }
namespace Welririx.CDR.Fee { internal static class NamespaceMarker { } }
namespace Welririx.CDR.Accounting { internal static class NamespaceMarker { } }
namespace Welririx.CDR.DataAccessLib { internal static class NamespaceMarker { } }
namespace CDR { internal static class NamespaceMarker { } }
namespace Touchscape { internal static class NamespaceMarker { } }
namespace Welririx.CDR.Settings { internal static class NamespaceMarker { } }
namespace Touchscape.CdrApplications { internal static class NamespaceMarker { } }
namespace Touchscape.Ajax { internal static class NamespaceMarker { } }
namespace Welririx.CDR.Case.Extensions { internal static class NamespaceMarker { } }
namespace Welririx.CDR.Extensions { internal static class NamespaceMarker { } }
