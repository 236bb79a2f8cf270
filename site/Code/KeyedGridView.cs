using System.Collections;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ExampleSite
{
    /// <summary>
    /// The site maps every GridView to this one (Web.config, tagMapping): Mono's GridView adds a row's
    /// data key only after the row is created and bound, so a RowCreated handler that reads
    /// DataKeys while the grid binds finds nothing. This grid has the key ready when the row is
    /// created, as ASP.NET on .NET Framework does.
    /// </summary>
    public class KeyedGridView : GridView
    {
        private ArrayList bindingKeys;

        public override DataKeyArray DataKeys
        {
            get { return this.bindingKeys != null ? new DataKeyArray(this.bindingKeys) : base.DataKeys; }
        }

        protected override int CreateChildControls(IEnumerable dataSource, bool dataBinding)
        {
            this.bindingKeys = dataBinding ? new ArrayList() : null;
            try
            {
                return base.CreateChildControls(dataSource, dataBinding);
            }
            finally
            {
                this.bindingKeys = null;
            }
        }

        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            if (this.bindingKeys != null && e.Row.RowType == DataControlRowType.DataRow)
            {
                var values = new OrderedDictionary();
                foreach (string name in this.DataKeyNames)
                    values[name] = DataBinder.Eval(e.Row.DataItem, name);
                this.bindingKeys.Add(new DataKey(values, this.DataKeyNames));
            }
            base.OnRowCreated(e);
        }
    }
}
