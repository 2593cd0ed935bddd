using System;
using Welririx.Core.Business;

namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>The key and number of a Case (CDR_CODEENFORCEMENT.CECASE).</summary>
    public interface ICaseBase : IFamilyApplication
    {
        int CaseKey { get; set; }
        string CaseNumber { get; set; }
    }

    /// <summary>
    /// A Case (CDR_CODEENFORCEMENT.CECASE): key, number, type, status and the detail fields of IFamilyApplication;
    /// its common application (Application) is what related links and plan copies hang on.
    /// </summary>
    public interface ICase : ICaseBase
    {
        ICaseType CaseType { get; }
        ICodeDescription CaseInfoStatus { get; }
        string CaseGroup { get; }
    }

    public class Case : FamilyApplication, ICase
    {
        protected override CDRProductFamily Family
        {
            get { return CDRProductFamily.CodeEnforcement; }
        }

        protected override string StatusColumn
        {
            get { return "CaseInfoStatus"; }
        }

        protected override Type ApplicationTypeInterface
        {
            get { return typeof(ICaseType); }
        }

        protected override string NumberColumn
        {
            get { return "CaseNumber"; }
        }

        protected override string TypeColumn
        {
            get { return "CaseType"; }
        }

        public int CaseKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public string CaseNumber
        {
            get { return ApplicationNumber; }
            set { ApplicationNumber = value; }
        }

        public ICaseType CaseType
        {
            get { return Kept<ICaseType>("CaseType"); }
        }

        public ICodeDescription CaseInfoStatus
        {
            get { return Status; }
        }

        public string CaseGroup
        {
            get { return Category; }
        }
    }
}
