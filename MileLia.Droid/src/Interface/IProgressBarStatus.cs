/*
 * Receives progress as a float, plus user-facing and tool-response messages for display.
 */
namespace MileLia.Droid.Interface
{
    public interface IProgressBarStatus
    {
        void UpdateProgress(float value);

        void UpdateUserMsg(string msg);

        void UpdateToolResponseMsg(string msg);
    }
}
