using System.Web.UI;

// The edit screens register this script by its resource name.
[assembly: WebResource("Telerik.Polls.Resources.polls.js", "text/javascript")]
