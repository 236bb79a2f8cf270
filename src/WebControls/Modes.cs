namespace Telerik.Polls.WebControls
{
	/// <summary>
	/// Tells a control whether it is adding a new item or changing one.
	/// </summary>
	public enum Modes
	{
        /// <summary>
        /// The Insert mode is on
        /// </summary>
		Insert,

        /// <summary>
        /// The Edit mode is on
        /// </summary>
		Edit
	}
}
