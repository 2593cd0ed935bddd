// Part of the replacement of the platform, written from its callers.
// Plain stand-ins of the platform's record viewers (escrow account, register transaction,
// journal, work order, service request, parcel, property, address): each shows the fields of the
// record it is given.
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
    public abstract class RecordViewerApplet : ChildVisualApplet
    {
        /// <summary>Loads the record of the moniker whose key (or the given property) has the value and shows its fields.</summary>
        protected Result Show(string moniker, object key, string title, string keyProperty = null)
        {
            MetaTable table = Metadata.FindTable(moniker);
            if (table == null)
                return new Result(-1L, ResultSeverity.Error, "No record viewer for " + moniker);
            var wheres = new Welririx.Core.Data.DBOperativeCollection();
            wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID(table.Family.Name, table.CommonId + "." + (keyProperty ?? table.PrimaryKey.CommonId),
                Welririx.Core.Data.ComparisonOperator.Equal, key));
            DataTable found = ComponentSearch.Search(table.Family.Name, table.CommonId, null, wheres, null, CurrentUser);
            if (found.Rows.Count == 0) return Result.NoDataFound;
            var fields = new DataTable();
            fields.Columns.Add("Property");
            fields.Columns.Add("Value");
            foreach (MetaColumn column in table.Columns)
                fields.Rows.Add(column.CommonId, Convert.ToString(found.Rows[0][table.CommonId + "." + column.CommonId]));
            var grid = new GridState("gRecord") { KeyColumn = "Property" };
            grid.AddData(fields);
            SetControlValue("gRecord", grid);
            return OpenModalWindow("~/RecordViewer.aspx", 600, 420, title);
        }

        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}

namespace Welririx.Resources.Escrow
{
    public class EscrowInformationViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int escrowAccountKey)
        {
            return Show("Welririx.Resources.EscrowAccount", escrowAccountKey, "Escrow Account");
        }
    }

    /// <summary>Plain stand-in of the platform's escrow account popup: pick an account.</summary>
    public class EscrowAccountsPopupApplet : Welririx.UI.Web.ChildVisualApplet
    {
        public Result InitView(bool modal, string accountNumber)
        {
            var wheres = new Welririx.Core.Data.DBOperativeCollection();
            wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("Resources", "EscrowAccount.EscrowAccountKey",
                Welririx.Core.Data.ComparisonOperator.Greater, 1));
            if (!string.IsNullOrEmpty(accountNumber))
                wheres.Add(new Welririx.Core.Data.IDOperativeByCommonID("Resources", "EscrowAccount.AccountNumber",
                    Welririx.Core.Data.ComparisonOperator.StartsWith, accountNumber));
            var grid = new GridState("gAccounts") { KeyColumn = "EscrowAccount.EscrowAccountKey" };
            grid.Columns.Add(new GridColumn { ID = "gcAccountNo", Bind = "EscrowAccount.AccountNumber", Header = "Account" });
            grid.Columns.Add(new GridColumn { ID = "gcDescription", Bind = "EscrowAccount.Description", Header = "Description" });
            grid.AddData(ComponentSearch.Search("Resources", "EscrowAccount", null, wheres, null, CurrentUser));
            SetControlValue("gAccounts", grid);
            return OpenModalWindow("~/Resources/Escrow/EscrowAccountsPopup.aspx", 500, 360, "Escrow Accounts");
        }

        public Result OnSelect()
        {
            var grid = (GridState)GetControlValue("gAccounts");
            return grid.SelectedKey == null ? OpenMessageBox("Select an account") : CloseModalView(grid);
        }

        public Result OnClose()
        {
            return CloseModalView();
        }
    }
}

namespace Welririx.WorkManagement
{
    public class WorkOrderViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int workOrderNumber, bool modal)
        {
            return Show("Welririx.WorkManagement.WorkOrder", workOrderNumber, "Work Order", "WorkOrderNumber");
        }
    }
}

namespace Welririx.CRM
{
    public class SRInfoViewerChildApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int serviceRequestNumber, bool modal)
        {
            return Show("Welririx.CRM.ServiceRequest", serviceRequestNumber, "Service Request", "ServiceRequestNumber");
        }
    }
}

namespace Welririx.Property
{
    public class ParcelViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int parcelKey)
        {
            return Show("Welririx.Property.Parcel", parcelKey, "Parcel");
        }

        public Result InitView(int parcelKey, bool modal)
        {
            return InitView(parcelKey);
        }
    }

    public class PropertyViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int propertyKey)
        {
            return Show("Welririx.Property.PropertyInformation", propertyKey, "Property");
        }

        public Result InitView(int propertyKey, bool modal)
        {
            return InitView(propertyKey);
        }
    }

    public class AddressViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int addressKey, bool modal)
        {
            return Show("Welririx.Property.Address", addressKey, "Address");
        }
    }
}

namespace Welririx.Cashiering
{
    public class RegTransactionViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        public Result InitView(int registerTransactionNumber)
        {
            return Show("Welririx.Cashiering.RegisterTransaction", registerTransactionNumber, "Register Transaction");
        }
    }
}

namespace Welririx.Resources
{
    public class JournalViewerApplet : Welririx.UI.Web.RecordViewerApplet
    {
        /// <summary>Shows the record the journal entry was made for; only CDR fee transactions have one here.</summary>
        public Result InitView(JournalOrigin origin, long key)
        {
            if (origin != JournalOrigin.FeeTx)
                return OpenMessageBox("No journal is kept for billing transactions.");
            return Show("Welririx.CDR.FeeTransaction", (int)key, "Journal");
        }
    }
}
