/*
 * Description attribute whose constructor argument is a resource key, replaced by the matching
 * Messages resource string on the first read of Description.
 */
using System;

using Telerik.Polls.Resources;

namespace Telerik.Polls
{		
	[AttributeUsage(AttributeTargets.All)]
	internal class WebSysDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{	
		internal WebSysDescriptionAttribute(string key) : base(key)
		{}

		private bool replaced = false;
		
		public override string Description
		{
			get
			{
				if(!this.replaced)
				{
					// Set before the lookup, so later reads return the stored text without looking
					// it up again.
					this.replaced = true;
					this.DescriptionValue = Messages.ResourceManager.GetString(base.Description);
				}

				return base.Description;
			}
		}

		public override object TypeId
		{
			get
			{
				return typeof(System.ComponentModel.DescriptionAttribute);
			}
		}
	}
}
