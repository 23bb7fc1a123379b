/*
 * Callback through which an EORModel result is delivered to a listener.
 */
using MileLia.Model;

namespace MileLia.Droid.Interface
{
    public interface IEORListener
    {
        void NotifyEOR(EORModel eorData);
    }
}
