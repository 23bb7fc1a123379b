namespace MileLia.Droid.Interface
{
    /// <summary>
    /// This interface is used to nofiy the frgament or activity with the bundle.
    /// </summary>
    public interface INotifyFragmentChangeListner
    {
        /// <summary>
        /// Hands a title and a list position to the tool settings screen.
        /// </summary>
        void PassdataToToolSettings(string title,int position);
    }
}
