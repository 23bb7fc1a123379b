namespace MileLia.Droid.Interface
{
    /// <summary>
    /// This interface is used to notify the activity with the warning message
    /// </summary>
    public interface IUpdateWarningListener
    {
        /// <summary>
        /// Passes a warning text for the activity to show to the user.
        /// </summary>
        void NotifyUserWarning(string msg);
    }
}
