using System;
using System.Web;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Cms.Web.UI;
using Telerik.Security.Permissions;
using Telerik.Polls.Security;
using Telerik.Polls.Resources;
using Telerik.Personalization;

namespace Telerik.Polls.WebControls.Admin
{
	/// <summary>
	/// Represents a view for displaying a poll item within a webpage. This view is used when <see cref="P:Telerik.Polls.WebControls.PollItemsView.ParameterKey" /> is recived.
	/// </summary>
	/// <typeparam name="THost">The host control that contains this view.</typeparam>
	public class PollItemPreview<THost> : ViewModeControl<THost> where THost : PollItemsView
	{
		/// <summary>
		/// Name of the template that will be loaded.
		/// </summary>
		public const string TemplateNameConst = "Telerik.Polls.Resources.ControlTemplates.Backend.PollItemPreview.ascx";

		private IPollItem poll;

		#region Overrides

		/// <summary>
		/// Path of the template that will be loaded. Can be an embedded resource (e.g. Telerik.Polls.Resources.ControlTemplates.Backend.PollItemPreview.ascx) or virtual path (e.g. ~/Polls/PollLocation/PollItemPreviewCustom.ascx). Attribute inherited from BaseControl&lt;THost&gt;.
		/// </summary>
		/// <value>The layout template path.</value>
		[WebSysTemplate(TemplateNameConst, "PollItemPreview_Template_Desc", "/Polls/", false, "2009-01-15")]
		public override string LayoutTemplatePath
		{
			get
			{
				return base.LayoutTemplatePath;
			}
			set
			{
				base.LayoutTemplatePath = value;
			}
		}

		/// <summary>
		/// Gets the name of the template that will be loaded. This is used only if <see cref="P:Telerik.Cms.Web.UI.BaseControl`1.LayoutTemplatePath" /> is not defined.
		/// </summary>
		/// <value>The name of the layout template.</value>
		protected override string LayoutTemplateName
		{
			get
			{
				return TemplateNameConst;
			}
		}


		/// <summary>
		/// Gets the parameter key that denotes that this control will be displayed.
		/// </summary>
		/// <value>The parameter key.</value>
		public override string ParameterKey
		{
			get
			{
				// The preview answers to the same query parameter as its host view.
				return Host.ParameterKey;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the manager.
		/// </summary>
		/// <value>The manager.</value>
		public virtual PollManager Manager
		{
			get
			{
				return Host.Manager;
			}
		}

		/// <summary>
		/// Gets the name of the polls provider.
		/// </summary>
		/// <value>The name of the polls provider.</value>
		public virtual string ProviderName
		{
			get
			{
				return Manager.Provider.Name;
			}
		}
		
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public override string Title
		{
			get
			{
				// Without a poll, for example when DataItemId is empty or the poll does not exist,
				// the base title stands.
				return Poll != null ? Poll.Title : base.Title;
			}
			set
			{
				base.Title = value;
			}
		}

		/// <summary>
		/// Gets the poll item this view displays.
		/// </summary>
		/// <value>The poll item.</value>
		private IPollItem Poll
		{
			get
			{
				if (poll == null)
				{
					// An empty id means no poll is loaded and Poll stays null.
					if (DataItemId != Guid.Empty)
					{
						poll = Manager.GetPollById(DataItemId);
					}
				}

				return poll;
			}
		}

		#endregion

		#region Child Control Properties

		/// <summary>
		/// Gets the back button.
		/// </summary>
		/// <value>The back button.</value>
		protected HyperLink BackButton
		{
			get
			{
				return Container.GetControl<HyperLink>("backButton", false);
			}
		}

		/// <summary>
		/// Gets the edit button.
		/// </summary>
		/// <value>The edit button.</value>
		protected HyperLink EditButton
		{
			get
			{
				return Container.GetControl<HyperLink>("editButton", true);
			}
		}

		/// <summary>
		/// Gets the down edit button.
		/// </summary>
		/// <value>The down edit button.</value>
		protected HyperLink DownEditButton
		{
			get
			{
				return Container.GetControl<HyperLink>("downEdit", true);
			}
		}

		/// <summary>
		/// Gets the PollBox control. This is the control with the poll.
		/// </summary>
		/// <value>The poll box.</value>
		protected PollBox PollBox
		{
			get
			{
				return Container.GetControl<PollBox>("pollbox", true);
			}
		}

		/// <summary>
		/// Gets the FAQ section.
		/// </summary>
		/// <value>The FAQ section.</value>
		protected HtmlGenericControl FaqSection
		{
			get
			{
				return Container.GetControl<HtmlGenericControl>("divFaq", false);
			}
		}
		#endregion

		/// <summary>
		/// Gets the key of dynamic user control with additional layout.
		/// </summary>
		/// <value>The additional template key.</value>
		protected override string AdditionalTemplateKey
		{
			get
			{
				return Host.Manager.Provider.Name;
			}
		}

		#region Methods

		/// <summary>
		/// Initializes the child controls.
		/// </summary>
		/// <param name="viewContainer">The view container.</param>
		protected override void InitializeControls(Control viewContainer)
		{
			base.InitializeControls(viewContainer);

			if (BackButton != null)
				BackButton.NavigateUrl = this.CreateHostViewCommand<PollItemsList<PollItemsView>>();

            if (FaqSection != null)
				FaqSection.Visible = PersonalizationManager.DefaultInstance.GetGlobalValue<bool>("showFaq", true);

			// The Modify check is made against the provider in general, not this poll, so the
			// links show for anyone with general modify rights.
			if (Manager.GetPermission(CrudRights.Modify).CheckDemand())
			{
                // The edit view receives the poll id as its argument, which makes IsNewItem false
                // there.
                EditButton.NavigateUrl = this.CreateHostViewCommand<PollItemEdit<PollItemsView>>(DataItemId.ToString());
                DownEditButton.NavigateUrl = this.CreateHostViewCommand<PollItemEdit<PollItemsView>>(DataItemId.ToString());
			}
			else
			{
				EditButton.Visible = false;
				DownEditButton.Visible = false;
			}

			// The embedded poll box renders the same poll, from the same provider, that this view
			// previews.
			PollBox.ProviderName = this.ProviderName;
			PollBox.PollId = this.DataItemId;
		}

		#endregion
	}

}
