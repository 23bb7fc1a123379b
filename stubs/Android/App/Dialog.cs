// Stand-in for Android.App.Dialog: its own window of views; Show/Dismiss make it visible to the host.
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context) { Context = context; Window = new Window(context); }
        public Context Context { get; }
        public Window Window { get; }
        internal bool Cancelable = true;

        public void SetContentView(int layoutResID) => Window.SetContent(LayoutInflater.From(Context).Inflate(layoutResID, null));
        public void SetContentView(View view) => Window.SetContent(view);
        public View FindViewById(int id) => Window.Decor.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Empty here, whereas on Android this decides whether a touch outside the window cancels
        /// the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void Show() => StandIn.Device.ShowDialog(this);
        public void Dismiss() => StandIn.Device.DismissDialog(this);
    }
}
