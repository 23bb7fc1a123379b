/*
 * Callback that dismisses a progress indicator and passes a closing message.
 */
using System;

namespace MileLia.Droid.Interface
{
    public interface IProgressDismissBarStatus
    {
        void DismissProgress(String msg);
    }
}
