// Part of the replacement of the platform, written from its callers.
// Namespaces the product's files import without using a type of them; each needs one type to
// exist for the using line to compile.
namespace Welririx.Common { internal static class NamespaceMarker { } }
namespace Welririx.Components.Address { internal static class NamespaceMarker { } }
namespace Welririx.Core.Bulk { internal static class NamespaceMarker { } }
namespace Welririx.Core.Collections { internal static class NamespaceMarker { } }
namespace Welririx.Core.Reflection { internal static class NamespaceMarker { } }
namespace Welririx.Core.Validation { internal static class NamespaceMarker { } }
namespace Welririx.MetaData { internal static class NamespaceMarker { } }
namespace Welririx.ObjectAttributes { internal static class NamespaceMarker { } }
namespace Welririx.ObjectEditor { internal static class NamespaceMarker { } }
namespace Welririx.RelationshipEditor.BMP { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Sessions { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.XMLFeedBacks { internal static class NamespaceMarker { } }
namespace Welririx.Users.NET { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.WebControls { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.ServerControls { internal static class NamespaceMarker { } }
namespace Welririx.Core.Usertype { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Factory { internal static class NamespaceMarker { } }
namespace Welririx.Web { internal static class NamespaceMarker { } }
namespace Welririx.Web.Page { internal static class NamespaceMarker { } }
namespace Welririx.Web.Controls { internal static class NamespaceMarker { } }
namespace Welririx.Core.ServerExtensions { internal static class NamespaceMarker { } }
namespace Welririx.Interfaces { internal static class NamespaceMarker { } }
namespace Welririx.UI.Web.Attributes { internal static class NamespaceMarker { } }
namespace Welririx.Core.RDM { internal static class NamespaceMarker { } }
namespace Welririx.Core.Security { internal static class NamespaceMarker { } }
namespace Welririx.Security { internal static class NamespaceMarker { } }
namespace Welririx.Core.Cache { internal static class NamespaceMarker { } }
namespace Welririx.Touchscape { internal static class NamespaceMarker { } }
namespace Welririx.Core.Data.Connection { internal static class NamespaceMarker { } }
namespace Welririx.Core.Util.TableParser { internal static class NamespaceMarker { } }
namespace Welririx.Framework { internal static class NamespaceMarker { } }
namespace Welririx.Core.Converters { internal static class NamespaceMarker { } }
namespace Welririx.A4W { internal static class NamespaceMarker { } }
