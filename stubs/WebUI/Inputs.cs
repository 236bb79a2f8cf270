// Stand-in for the third-party ajax panel, date picker and colour picker: plain HTML inputs.
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
    /// <summary>
    /// The ajax-updated region; here a plain panel.
    /// </summary>
    public class RadAjaxControl : Panel
    {
    }
}

namespace Telerik.Web.UI
{
    /// <summary>
    /// Posts a date; SelectedDate is null when the field is empty.
    /// </summary>
    public class RadDatePicker : WebControl, IPostBackDataHandler
    {
        public RadDatePicker() : base(HtmlTextWriterTag.Input) { }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)this.ViewState["SelectedDate"]; }
            set { this.ViewState["SelectedDate"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, this.UniqueID);
            if (this.SelectedDate != null)
                writer.AddAttribute(HtmlTextWriterAttribute.Value, this.SelectedDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            DateTime date;
            string value = postCollection[postDataKey];
            this.SelectedDate = DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
            // This always returns false, so ASP.NET never calls RaisePostDataChangedEvent. The
            // real picker raises SelectedDateChanged when the posted date changes, and this stub
            // has no such event.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }

    /// <summary>
    /// Posts a colour as #rrggbb.
    /// </summary>
    public class RadColorPicker : WebControl, IPostBackDataHandler
    {
        public RadColorPicker() : base(HtmlTextWriterTag.Input) { }

        public Color SelectedColor
        {
            get { return (Color)(this.ViewState["SelectedColor"] ?? Color.Empty); }
            set { this.ViewState["SelectedColor"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            Color color = this.SelectedColor;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "color");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, this.UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Format("#{0:x2}{1:x2}{2:x2}", color.R, color.G, color.B));
            base.AddAttributesToRender(writer);
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int rgb;
            string value = postCollection[postDataKey];
            if (value != null && value.Length == 7 && value[0] == '#' && int.TryParse(value.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                this.SelectedColor = Color.FromArgb(255, Color.FromArgb(rgb));
            // This also always returns false, and a value that is not "#" with six hex digits
            // keeps the old colour. The real picker's ColorChanged event has no counterpart here.
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }
    }
}
