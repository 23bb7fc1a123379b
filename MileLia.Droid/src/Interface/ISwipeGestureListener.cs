/*
 * Single-method callback asking the implementer to open an activity.
 */
namespace MileLia.Droid.Interface
{
    public interface ISwipeGestureListener
    {
        void OpenActivity();
    }
}
