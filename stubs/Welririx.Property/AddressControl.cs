// Part of the replacement of the platform, written from its callers.
// Plain stand-in of the platform's address control: shows the address it is bound to.
namespace Welririx.Property
{
    public class AddressControl : Welririx.UI.Web.Controls.Label
    {
    }
}
