/*
 * Looks up a CDR record of a given family by its number and gathers what sits below it in the
 * project hierarchy. FindApplication creates the family's application component from its moniker,
 * sets the number and loads it. LoadNode wraps the loaded record in a CDRProduct.
 * LoadAllRelationships takes the record's common application key and uses it for three loads in
 * turn: related links, then work orders, then service requests, adding each result to the caller's
 * lists. Every component and collection the service creates is given UserInfo.
 */
using System;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.CRM;
using Welririx.WorkManagement;

namespace Welririx.CDR
{
    /// <summary>The records of other products a project hierarchy shows below a CDR record.</summary>
    public enum ProjectExtension
    {
        /// <summary>
        /// None is what TranslateProjectExtension returns for a null extension; the constructors of
        /// ProjectHierarchyExtension only ever set WO or SR.
        /// </summary>
        None = 0,
        WO = 1,
        SR = 2
    }

    /// <summary>A CDR record as a node of the project hierarchy.</summary>
    public interface ICDRProduct
    {
        /// <summary>
        /// TranslateCDRProduct returns this, or CDRProductFamily.NoData when the product is null.
        /// </summary>
        CDRProductFamily Family { get; }

        /// <summary>Its common application (CDR.APPLICATION key).</summary>
        int ApplicationKey { get; }
        string ApplicationNumber { get; }
        string ApplicationName { get; }

        /// <summary>Its type code.</summary>
        string ApplicationType { get; }
        string CurrentMilestone { get; }
    }

    /// <summary>A work order or service request of a CDR record, a leaf of the project hierarchy.</summary>
    public interface IProjectHierarchyExtension
    {
        ProjectExtension Extension { get; }

        /// <summary>The work order or service request number.</summary>
        string ApplicationNumber { get; }

        /// <summary>A work order's activity ("" for a service request).</summary>
        string ActivityCode { get; }
        string CurrentMilestone { get; }

        /// <summary>A service request's type ("" for a work order).</summary>
        string ApplicationType { get; }
    }

    /// <summary>
    /// Reads the project hierarchy: a CDR record by family and number, and what hangs below it
    /// (the records related to it by application related links, in either direction, and its work
    /// orders and service requests). Resolved with ServerApplication.Resolve.
    /// </summary>
    public interface IProjectHierarchyService
    {
        /// <summary>
        /// Passed to every component and collection the service creates, so it should be set before
        /// any Load call.
        /// </summary>
        IAccessUser UserInfo { get; set; }

        /// <summary>The record of that family and number; NoDataFound (prod null) when there is none.</summary>
        Result LoadNode(CDRProductFamily family, string applicationNumber, ref ICDRProduct prod);

        /// <summary>
        /// The related records and the work orders and service requests of the record; Success
        /// with both lists empty when it has none, NoDataFound when the record does not exist.
        /// </summary>
        Result LoadAllRelationships(CDRProductFamily family, string applicationNumber,
            ref IList<ICDRProduct> products, ref IList<IProjectHierarchyExtension> extensions);

        CDRProductFamily TranslateCDRProduct(ICDRProduct prod);
        ProjectExtension TranslateProjectExtension(IProjectHierarchyExtension extension);
    }

    /// <summary>
    /// Copies the application's values once, in the constructor; the setters are private, so later
    /// changes to the application are not seen here.
    /// </summary>
    public class CDRProduct : ICDRProduct
    {
        public CDRProduct(IFamilyApplication application)
        {
            Family = application.CDRProductFamily;
            // The key of the common application that links and extensions hang on, not the family
            // record's own key.
            ApplicationKey = application.Application.ApplicationKey;
            ApplicationNumber = application.ApplicationNumber;
            ApplicationName = application.ApplicationName;
            ApplicationType = application.TypeCode;
            CurrentMilestone = application.CurrentMilestone;
        }

        public CDRProductFamily Family { get; private set; }
        public int ApplicationKey { get; private set; }
        public string ApplicationNumber { get; private set; }
        public string ApplicationName { get; private set; }
        public string ApplicationType { get; private set; }
        public string CurrentMilestone { get; private set; }
    }

    public class ProjectHierarchyExtension : IProjectHierarchyExtension
    {
        /// <summary>
        /// A work order has no type, so ApplicationType is empty; its number is an integer turned
        /// into text.
        /// </summary>
        public ProjectHierarchyExtension(IWorkOrder workOrder)
        {
            Extension = ProjectExtension.WO;
            ApplicationNumber = workOrder.WorkOrderNumber.ToString();
            ActivityCode = workOrder.ActivityCode;
            CurrentMilestone = workOrder.CurrentMilestone;
            ApplicationType = "";
        }

        /// <summary>
        /// A service request carries no activity or milestone here, so both are empty strings.
        /// </summary>
        public ProjectHierarchyExtension(IServiceRequest request)
        {
            Extension = ProjectExtension.SR;
            ApplicationNumber = request.ServiceRequestNumber.ToString();
            ActivityCode = "";
            CurrentMilestone = "";
            ApplicationType = request.RequestType;
        }

        public ProjectExtension Extension { get; private set; }
        public string ApplicationNumber { get; private set; }
        public string ActivityCode { get; private set; }
        public string CurrentMilestone { get; private set; }
        public string ApplicationType { get; private set; }
    }

    public class ProjectHierarchyService : IProjectHierarchyService
    {
        public IAccessUser UserInfo { get; set; }

        public Result LoadNode(CDRProductFamily family, string applicationNumber, ref ICDRProduct prod)
        {
            // Cleared first so that on failure or no data the caller gets null rather than the
            // value it passed in.
            prod = null;
            IFamilyApplication application;
            Result result = FindApplication(family, applicationNumber, out application);
            // Both checks are needed: for an empty number FindApplication returns NoDataFound with
            // application null, and CDRProduct would then dereference null.
            if (result.IsSuccess && !result.IsNoDataFound)
                prod = new CDRProduct(application);
            return result;
        }

        public Result LoadAllRelationships(CDRProductFamily family, string applicationNumber,
            ref IList<ICDRProduct> products, ref IList<IProjectHierarchyExtension> extensions)
        {
            // A null list is replaced by a new one; given lists are appended to, not cleared, so
            // passing the same lists twice duplicates entries.
            products = products ?? new List<ICDRProduct>();
            extensions = extensions ?? new List<IProjectHierarchyExtension>();
            IFamilyApplication application;
            Result result = FindApplication(family, applicationNumber, out application);
            // Errors and NoDataFound are returned unchanged, leaving the lists as they were.
            if (!result.IsSuccess || result.IsNoDataFound)
                return result;
            int key = application.Application.ApplicationKey;
            // A key at or below Application.None means there is no common application to link
            // from, so the lists stay unchanged and the result is Success.
            if (key <= Application.None)
                return Result.Success;

            // Application1 is set to this record's key, and LoadSpecial is given the family codes
            // from AllFamilies.
            ApplicationRelatedLinkCollection links = (ApplicationRelatedLinkCollection)ComponentFactory.Create(typeof(ApplicationRelatedLinkCollection), UserInfo);
            links.Application1 = key;
            result = links.LoadSpecial(AllFamilies());
            if (result.HasFailed)
                return result;
            foreach (IApplicationRelatedLink link in links)
            {
                // The link's far end is taken: with key 42, a link (42, 57) gives 57, and so does
                // a link (57, 42).
                IApplication other = link.Application1.ApplicationKey == key ? link.Application2 : link.Application1;
                // A linked application with no family application record gives null here and is
                // skipped.
                IFamilyApplication related = other.FamilyApplication as IFamilyApplication;
                if (related != null)
                    products.Add(new CDRProduct(related));
            }

            DBOperativeCollection where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("WorkManagement", "WorkOrder.Application", ComparisonOperator.Equal, key));
            ComponentCollection<WorkOrder> workOrders = new ComponentCollection<WorkOrder>(UserInfo);
            result = workOrders.Load(where);
            // A failure here returns with products already filled, so callers can receive partial
            // lists along with the failed result.
            if (result.HasFailed)
                return result;
            foreach (WorkOrder workOrder in workOrders)
                extensions.Add(new ProjectHierarchyExtension(workOrder));

            where = new DBOperativeCollection();
            where.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.Application", ComparisonOperator.Equal, key));
            ComponentCollection<ServiceRequest> requests = new ComponentCollection<ServiceRequest>(UserInfo);
            // Service requests are matched on their Application column against the same key,
            // exactly as work orders were.
            result = requests.Load(where);
            if (result.HasFailed)
                return result;
            foreach (ServiceRequest request in requests)
                extensions.Add(new ProjectHierarchyExtension(request));
            return Result.Success;
        }

        public CDRProductFamily TranslateCDRProduct(ICDRProduct prod)
        {
            // Null-tolerant: a null product maps to NoData instead of throwing.
            return prod == null ? CDRProductFamily.NoData : prod.Family;
        }

        public ProjectExtension TranslateProjectExtension(IProjectHierarchyExtension extension)
        {
            return extension == null ? ProjectExtension.None : extension.Extension;
        }

        /// <summary>
        /// A new array of the seven family codes listed here, cast to int for LoadSpecial.
        /// </summary>
        private static int[] AllFamilies()
        {
            return new[]
            {
                (int)CDRProductFamily.Building, (int)CDRProductFamily.BusinessLicense, (int)CDRProductFamily.CodeEnforcement,
                (int)CDRProductFamily.Planning, (int)CDRProductFamily.Project, (int)CDRProductFamily.TradeLicense,
                (int)CDRProductFamily.Use
            };
        }

        /// <summary>
        /// The checks run in order: an unknown family is an error (8903999) even when the number is
        /// empty, then an empty number gives NoDataFound without creating a component, then a
        /// component that is not an IFamilyApplication fails. Only after that does LoadByID's own
        /// result come back.
        /// </summary>
        private Result FindApplication(CDRProductFamily family, string applicationNumber, out IFamilyApplication application)
        {
            application = null;
            // Null means the family has no application component; application is still null when
            // the method returns here.
            string moniker = Application.FamilyApplicationMoniker(family);
            if (moniker == null)
                return new Result(8903999, ResultSeverity.Error, "Invalid CDR Product Family " + family);
            if (string.IsNullOrEmpty(applicationNumber))
                return Result.NoDataFound;
            application = ComponentFactory.Create(moniker, UserInfo) as IFamilyApplication;
            if (application == null)
                return Result.Fail("No component " + moniker + ".");
            application.ApplicationNumber = applicationNumber;
            return application.LoadByID();
        }
    }
}
