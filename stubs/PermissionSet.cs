// Stand-in for the host CMS's permission editor: a check box per role of the site's users and right.
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Security.Permissions;

namespace Telerik.Security.WebControls
{
    /// <summary>
    /// Shows and saves the rights of each role on a secured object.
    /// </summary>
    public class PermissionSet : CompositeControl
    {
        private static readonly string[] rightNames = { "View", "Create", "Modify", "Delete", "ChangePermissions" };
        private static readonly int[] rightBits = { CrudRights.View, CrudRights.Create, CrudRights.Modify, CrudRights.Delete, CrudRights.ChangePermissions };

        private ISecured item;
        private Table table;

        public ISecured Item
        {
            get { return this.item; }
            set
            {
                this.item = value;
                this.ChildControlsCreated = false;
            }
        }

        public event CancelEventHandler Updating;

        public event EventHandler Updated;

        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            if (this.item == null)
                return;
            Rights rights = this.item.GetRights();
            this.table = new Table { CssClass = "permissions" };
            var header = new TableHeaderRow();
            header.Cells.Add(new TableHeaderCell { Text = "Role" });
            foreach (string name in rightNames)
                header.Cells.Add(new TableHeaderCell { Text = name });
            this.table.Rows.Add(header);
            string[] roles = SecurityManager.GetAllRoles();
            for (int r = 0; r < roles.Length; r++)
            {
                int held;
                rights.TryGetValue(roles[r], out held);
                var row = new TableRow();
                row.Cells.Add(new TableCell { Text = System.Web.HttpUtility.HtmlEncode(roles[r]) });
                for (int b = 0; b < rightBits.Length; b++)
                {
                    var cell = new TableCell();
                    cell.Controls.Add(new CheckBox { ID = "r" + r + "_" + b, Checked = (held & rightBits[b]) != 0, ToolTip = roles[r] + " " + rightNames[b] });
                    row.Cells.Add(cell);
                }
                this.table.Rows.Add(row);
            }
            this.Controls.Add(this.table);
            var save = new Button { ID = "save", Text = "Save permissions" };
            save.Click += this.Save_Click;
            this.Controls.Add(save);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.EnsureChildControls();
            foreach (Control control in this.Controls)
                if (control is WebControl)
                    ((WebControl)control).Enabled = this.Enabled;
        }

        private void Save_Click(object sender, EventArgs e)
        {
            var rights = new Rights();
            string[] roles = SecurityManager.GetAllRoles();
            for (int r = 0; r < roles.Length; r++)
            {
                int held = 0;
                for (int b = 0; b < rightBits.Length; b++)
                {
                    var box = (CheckBox)this.FindControl("r" + r + "_" + b);
                    if (box != null && this.Page.Request.Form[box.UniqueID] != null)
                        held |= rightBits[b];
                }
                rights[roles[r]] = held;
            }

            var args = new CancelEventArgs();
            if (this.Updating != null)
                this.Updating(this, args);
            if (args.Cancel)
                return;
            this.item.SetRights(rights);
            this.ChildControlsCreated = false;
            if (this.Updated != null)
                this.Updated(this, EventArgs.Empty);
        }
    }
}
