// Part of the replacement of the platform, written from its callers.
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;

namespace Welririx.UI.Web.Navigation
{
    /// <summary>An item a bulk update did not change, and why.</summary>
    public class BulkUpdateError
    {
        public BulkUpdateError(Result result, IComponent item)
        {
            Result = result;
            Item = item;
        }

        public Result Result { get; private set; }
        public IComponent Item { get; private set; }
    }

    /// <summary>
    /// A screen that changes many items at once: the values filled in on a template component
    /// go to every item chosen.
    /// </summary>
    public abstract class BulkUpdateApplet : ChildVisualApplet
    {
        /// <summary>
        /// Sets the original's value at each applicable bind path on every item of the list and
        /// saves it; an item that fails gets an error, the others count in itemsUpdated. Failures
        /// go only to errors: the result stays a success.
        /// </summary>
        public virtual Result Update(IComponent original, IList<IComponent> list, IList<string> applicableBinds,
            IList<BulkUpdateError> errors, ref int itemsUpdated)
        {
            foreach (IComponent item in list)
            {
                Result result = Result.Success;
                foreach (string bind in applicableBinds)
                    result += item.SetProperty(bind, original.GetProperty(bind));
                if (result.IsSuccess)
                    result += item.Update();
                if (result.IsSuccess)
                    itemsUpdated++;
                else
                    errors.Add(new BulkUpdateError(result, item));
            }
            return Result.Success;
        }
    }
}
