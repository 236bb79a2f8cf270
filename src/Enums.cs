namespace Telerik.Polls
{	
	/// <summary>
	/// SecurityRootID is zero, the first enum value.
	/// </summary>
	public enum Variables
	{
		SecurityRootID = 0
	}
    /// <summary>
    /// Represents the layout of the poll question
    /// </summary>
	public enum QuestionLayout
	{
        /// <summary>
        /// Radio buttons are shown next to the poll answers
        /// </summary>
		RadioButton,

        /// <summary>
        /// Check boxes are shown next to the poll answers
        /// </summary>
        Checkbox,

        /// <summary>
        /// The answers are shown in a drop down list
        /// </summary>
		DropDownList
	}
}
