using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.CDR
{
    public abstract partial class BaseApplicationGroupAddApplet
    {
        /// <summary>
        /// Copies the data of a source detail into a destination detail: every column value except
        /// the key and the references (the detail type and the parent stay the destination's), then
        /// the agency page extensions of the detail class, pairwise in order.
        /// </summary>
        private Welririx.Core.Result CopyDetailData(IComponent destDetail, IComponent sourceDetail, string detailClassName)
        {
            Welririx.Core.Result lnResult = Welririx.Core.Result.Success;
            if (destDetail == null || sourceDetail == null)
                return lnResult;

            Component dest = destDetail as Component;
            if (dest != null && dest.Table != null)
            {
                foreach (MetaColumn column in dest.Table.Columns)
                {
                    if (column.IsPrimaryKey || column.References != null)
                        continue;
                    lnResult = destDetail.SetProperty(column.CommonId, sourceDetail.GetProperty(column.CommonId));
                    if (!lnResult.IsSuccess)
                        return lnResult;
                }
            }

            ArrayList destComps;
            ArrayList sourceComps;
            lnResult = GetEnhancedCompFromDetail(out destComps, destDetail, detailClassName ?? "");
            if (lnResult.IsSuccess)
                lnResult = GetEnhancedCompFromDetail(out sourceComps, sourceDetail, detailClassName ?? "");
            else
                sourceComps = new ArrayList();
            for (int i = 0; lnResult.IsSuccess && i < destComps.Count && i < sourceComps.Count; i++)
            {
                IEnhancedComponent destComp = destComps[i] as IEnhancedComponent;
                IEnhancedComponent sourceComp = sourceComps[i] as IEnhancedComponent;
                if (destComp != null && sourceComp != null)
                {
                    lnResult = destComp.CopyFrom(sourceComp);
                    if (lnResult.IsSuccess && destComp is IComponent)
                        lnResult = ((IComponent)destComp).Update();
                }
            }
            return lnResult;
        }
    }
}
