namespace Telerik.Polls.WebControls
{
    using System;
    using System.Text;
    using System.Web;
    using System.Globalization;

    /// <summary>
    /// Use this class to build filter string that the PollView accepts as a nice query
    /// string parameter. You can use the UrlHelper property of the oject to easily generated
    /// the URL to a page that shows RadPolls and according to the query string its behavior
    /// will be controlled.
    /// </summary>
    [Serializable()]
    public class PollsQueryFilter
    {
        /// <summary>
        /// Each field maps to one query-string key; ToString writes them and Deserialize reads them
        /// back.
        /// </summary>
        private string _title;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private CultureInfo _culture;
        private string _owner;
        private bool _showActive;
        private bool _active;

        /// <summary>
        /// Indicates the search criteria for Poll title.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Indicates a search criteria for start date
        /// </summary>
        public DateTime? StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        /// <summary>
        /// Indicates a search criteria for date till which to show Polls in the result
        /// </summary>
        public DateTime? EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }

        /// <summary>
        /// Indicates the search criteria for culture
        /// </summary>
        public CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }

        /// <summary>
        /// Indicates the search criteria for Poll owner. This will search for
        /// the specified string in the user name for the owner. For example search
        /// for "Admin" will find all Polls owned by users Admin, MyAdmin, etc
        /// </summary>
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// Gets / Sets whether to use active filter in the search
        /// </summary>
        public bool ShowActive
        {
            get { return _showActive; }
            set { _showActive = value; }
        }

        /// <summary>
        /// Gets / Sets whether to search for only polls that are active
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        /// <summary>
        /// Deserializes string to a PollsQueryFilter objects
        /// </summary>
        /// <param name="str"></param>
        public void Deserialize(string str)
        {
            // A string without '&' is ignored entirely, so a single pair such as "Title=x" leaves
            // every property unchanged; ToString always writes at least two pairs.
            if (str.IndexOf("&") == -1)
                return;
            if (str.IndexOf("=") == -1)
                return;

            // Values are unescaped after splitting, so an encoded '&' or '=' stays inside its
            // value.
            string[] pairs = str.Split('&');

            foreach (string rawPair in pairs)
            {
                // Only the text between the first and second '=' is used, so "Title=a=b" sets
                // Title to "a".
                string[] keyAndValue = rawPair.Split('=');

                if (keyAndValue.Length > 1)
                {
                    keyAndValue[1] = HttpUtility.UrlDecode(keyAndValue[1]);

                    // Keys match case-insensitively; unknown keys and pairs without '=' are
                    // skipped.
                    switch (keyAndValue[0].ToLower())
                    {
                        case "title":
                            this.Title = keyAndValue[1];
                            break;
                        case "culture":
                            // Throws for a culture name that is not recognised.
                            this.Culture = new CultureInfo(keyAndValue[1]);
                            break;
                        case "owner":
                            this.Owner = keyAndValue[1];
                            break;
                        case "startdate":
                            // Parsed with the current culture, matching the culture ToString used
                            // to format the date; a filter built under a different culture may
                            // fail to parse.
                            this.StartDate = DateTime.Parse(keyAndValue[1]);
                            break;
                        case "enddate":
                            this.EndDate = DateTime.Parse(keyAndValue[1]);
                            break;
                        case "showactive":
                            // bool.Parse accepts "True"/"False" in any case and throws for
                            // anything else.
                            this.ShowActive = bool.Parse(keyAndValue[1]);
                            break;
                        case "active":
                            this.Active = bool.Parse(keyAndValue[1]);
                            break;
                    } 
                }
            }        
        }

        /// <summary>
        /// Serializes a PollsQueryFilter object to a query string compatible string
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Empty text criteria are left out; for example Title "Vote" with both flags false
            // gives "Title=Vote&ShowActive=False&Active=False". Text criteria are URL-encoded.
            if (!string.IsNullOrEmpty(_title))
                AppendString(sb, "Title={0}", HttpUtility.UrlEncode(_title));

            if (_culture != null)
                AppendString(sb, "Culture={0}", _culture);
 
            if (!string.IsNullOrEmpty(_owner))
                AppendString(sb, "Owner={0}", HttpUtility.UrlEncode(_owner));

            if (_startDate != null)
                AppendString(sb, "StartDate={0}", _startDate);

            if (_endDate != null)
                AppendString(sb, "EndDate={0}", _endDate);

            // Both flags are always written, even when false, so the output is never empty.
            AppendString(sb, "ShowActive={0}", _showActive);
            AppendString(sb, "Active={0}", _active);

            return sb.ToString();
        }

        /// <summary>
        /// Puts '&amp;' before every pair except the first; values are not URL-encoded here, but
        /// the text criteria come encoded.
        /// </summary>
        private StringBuilder AppendString(StringBuilder str, string format, object arg)
        {
            if (str.Length > 0)
                str.Append(string.Format("&" + format, arg));
            else
                str.Append(string.Format(format, arg));

            return str;
        }
    }
}
