/*
 * Web page class with an empty load handler and no behaviour of its own.
 */
using System;

namespace Welririx.CDR
{
    public class FeeLibraryFeeTypeVersionEditPage : Welririx.UI.Web.Controls.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {

        }
    }
}
