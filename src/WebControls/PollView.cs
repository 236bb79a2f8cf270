/*
 * Builds a poll view from a template and turns its button clicks into events on the control
 * itself. CreateChildControls picks a template, builds it into a fresh PollViewContainer and adds
 * that to the control. It then wires the Back and Edit buttons and hands PollId to the PollBox.
 * The container finds each named child on first access and keeps it in a field. Edit buttons are
 * wired only when the Modify permission demand passes; otherwise both are hidden. A click on Back
 * or Edit is raised again as BackCommand or EditCommand, with this control as sender.
 */
namespace Telerik.Polls.WebControls
{
    using System;
    using System.IO;
    using System.Web.UI;    
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Telerik.Polls;
    using Telerik.Security.Permissions;
    using Telerik.Cms.Web.UI;
    using Telerik.Personalization;

    /// <summary>
    /// The empty RenderBeginTag and RenderEndTag overrides mean only the container's output is
    /// written, with no outer element of its own.
    /// </summary>
    public class PollView : CompositeControl
    {
        /// <summary>
        /// Handler lists behind the EditCommand and BackCommand events; they are changed only
        /// through those events' synchronized accessors.
        /// </summary>
        CommandEventHandler editCommand;
        CommandEventHandler backCommand;

        /// <summary>
        /// Once loaded, the template stays in this field, so later CreateChildControls calls reuse
        /// it without reading the path or file again.
        /// </summary>
        private ITemplate itemTemplate;
        private PollViewContainer cnt;
        private PollManager manager;

        /// <summary>
        /// Gets or sets the poll id.
        /// </summary>
        /// <value>The poll id.</value>
        public Guid PollId
        {
            // Falls back to Guid.Empty when no id has been set; the value lives in view state, so
            // it is kept across postbacks.
            get
            {
                if (this.ViewState["pollId"] != null)
                    return (Guid)this.ViewState["pollId"];

                return Guid.Empty;
            }
            set { this.ViewState["pollId"] = value; }
        }

        /// <summary>
        /// Gets / Sets the path to the template used in this control
        /// </summary>
        public virtual string ItemTemplatePath
        {
            get
            {
                string path = (string)this.ViewState["ItemTemplatePath"];
                // Null and empty both come back as an empty string, which CreateChildControls
                // takes to mean the provider's default view template.
                if (!string.IsNullOrEmpty(path))
                    return path;

                return string.Empty;
            }

            set
            {
                this.ViewState["ItemTemplatePath"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the item template.
        /// </summary>
        /// <value>The item template.</value>
        public ITemplate ItemTemplate
        {
            get { return this.itemTemplate; }
            set { this.itemTemplate = value; }
        }

        /// <summary>
        /// Gets the <see cref="PollManager"/> instance used internally by this object.
        /// </summary>
        /// <value>The Manager.</value>
        private PollManager Manager
        {
            get
            {
                // Made on first use with the parameterless constructor, so the view works against
                // whichever provider PollManager picks by default.
                if (this.manager == null)
                {
                    this.manager = new PollManager();
                }

                return manager;
            }
        }

        /// <summary>
        /// Overrides the <see cref="Control.RenderBeginTag"/> method in order to prevent the wrapping of additional span tag around control's native rendering.
        /// </summary>
        /// <param name="writer">A <see cref="HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // DO NOTHING BY PURPOSE
        }

        /// <summary>
        /// Overrides the <see cref="Control.RenderEndTag"/> method in order to prevent the wrapping of additional span tag around control's native rendering.
        /// </summary>
        /// <param name="writer">A <see cref="HtmlTextWriter"/> that represents the output stream to render HTML content on the client.</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // DO NOTHING BY PURPOSE
        }

        /// <summary>
        /// Overriden to make instantiantion of the control's template and controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // A new container is built on every call, and every child lookup below goes through
            // it.
            this.cnt = new PollViewContainer(this);

            if (this.itemTemplate == null)
            {
                if (this.Page != null)
                {
                    // Example: with ItemTemplatePath empty, the provider's ViewTemplate path is
                    // used. If neither path maps to an existing file, DefaultTemplate is used
                    // instead, and it adds no controls.
                    string template = string.IsNullOrEmpty(this.ItemTemplatePath)
                        ? Manager.Provider.ViewTemplate
                        : this.ItemTemplatePath;
                    
                    // The path is virtual; MapPath turns it into a physical path so the file's
                    // existence can be checked before LoadTemplate.
                    if(File.Exists(this.Page.MapPath(template)))
                    {
                        this.itemTemplate = this.Page.LoadTemplate(template);
                    }
                    else 
                    {
                        this.itemTemplate = new DefaultTemplate();
                    }
                }
            }

            // A template assigned from markup or code, or cached by an earlier call, is
            // instantiated into the new container too.
            this.itemTemplate.InstantiateIn(this.cnt);

            // The FAQ block is optional in the template; when it is present, it is shown unless
            // the global "showFaq" value says otherwise, which defaults to true.
            if (cnt.FaqSection != null)
            {
                cnt.FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);
            }

            // The container joins the control tree before its buttons are wired, and the view
            // itself writes no wrapper around it.
            this.Controls.Add(this.cnt);

            this.cnt.BackButton.Command += new CommandEventHandler(BackButton_Command);

            // The permission is checked each time the children are built, so a user without Modify
            // rights never gets handlers on the edit buttons.
            if (Manager.GetPermission( CrudRights.Modify ).CheckDemand())
            {
                this.cnt.EditButton.Command += new CommandEventHandler(EditButton_Command);
                this.cnt.DownEditButton.Command += new CommandEventHandler(EditButton_Command);
            }
            else
            {
                (this.cnt.EditButton as WebControl).Visible = false;
                (this.cnt.DownEditButton as WebControl).Visible = false;
            }

            // This runs after the template is built, because the PollBox only exists once the
            // template has been instantiated.
            this.cnt.PollBox.PollId = this.PollId;
        }

        /// <summary>
        /// Serves both the top and the lower edit button, so either one raises the same
        /// EditCommand.
        /// </summary>
        private void EditButton_Command(object sender, CommandEventArgs e)
        {
            OnEditCommand(e);
        }

        private void BackButton_Command(object sender, CommandEventArgs e)
        {
            OnBackCommand(e);
        }

        /// <summary>
        /// Passes the event on with this PollView as sender instead of the button; with no
        /// subscribers it does nothing.
        /// </summary>
        protected void OnEditCommand( CommandEventArgs e )
        {
            if ( editCommand != null )
            {
                editCommand.Invoke( this, e );
            }
        }

        protected void OnBackCommand( CommandEventArgs e )
        {
            if ( backCommand != null )
            {
                backCommand.Invoke( this, e );
            }
        }

        public event CommandEventHandler EditCommand
        {
            // Synchronized on an instance accessor locks the instance, so concurrent adds and
            // removes on either event cannot interleave.
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            add
            {
                editCommand += value;
            }
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            remove
            {
                editCommand -= value;
            }
        }

        public event CommandEventHandler BackCommand
        {
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            add
            {
                backCommand += value;
            }
            [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
            remove
            {
                backCommand -= value;
            }
        }
        
        /// <summary>
        /// Used when no template file is found; it leaves the container with no children.
        /// </summary>
        private class DefaultTemplate : ITemplate
        {
            public void InstantiateIn(Control container) { }
        }

        /// <summary>
        /// Each property looks up its control only when first read and keeps it. A null result is
        /// not stored, so the lookup runs again on the next read.
        /// </summary>
        private class PollViewContainer : GenericContainer<PollView>
        {
            private PollBox pollBox;
            private IButtonControl edtBtn;
            private IButtonControl downEditBtn;
            private IButtonControl backBtn;
            private HtmlGenericControl faqSection;

            public PollViewContainer(PollView owner) : base(owner) { }

            public IButtonControl BackButton
            {
                get
                {
                    if (backBtn == null)
                    {
                        // Found by type and the ID "backButton" inside the built template; the
                        // edit buttons use "editButton" and "downEdit".
                        backBtn = (IButtonControl)FindControl(typeof(IButtonControl), "backButton", true);
                    }

                    return backBtn;
                }
            }

            public IButtonControl EditButton
            {
                get
                {
                    if (edtBtn == null)
                    {
                        edtBtn = (IButtonControl)FindControl(typeof(IButtonControl), "editButton", true);
                    }

                    return edtBtn;
                }
            }

            public IButtonControl DownEditButton
            {
                get
                {
                    if (downEditBtn == null)
                    {
                        downEditBtn = (IButtonControl)FindControl(typeof(IButtonControl), "downEdit", true);
                    }

                    return downEditBtn;
                }
            }

            public PollBox PollBox
            {
                get
                {
                    if(pollBox == null)
                    {
                        // The template must contain a PollBox with ID "pollbox"; it is looked up
                        // with FindRequiredControl.
                        pollBox = FindRequiredControl<PollBox>("pollbox");
                    }

                    return pollBox;
                }
            }

            public HtmlGenericControl FaqSection
            {
                get
                {
                    if (faqSection == null)
                    {
                        // The optional lookup may return null, and CreateChildControls checks for
                        // that before setting the section's visibility.
                        faqSection = FindOptionalControl<HtmlGenericControl>("divFaq");
                    }

                    return faqSection;
                }
            }
        }
    }
}
