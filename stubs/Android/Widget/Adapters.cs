// Stand-in for Android.Widget adapters and adapter views: lists materialise their adapter's item views when the adapter is set or notified.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    public class ArrayAdapter : BaseAdapter
    {
        internal readonly Context Ctx;
        internal readonly int Resource, TextViewId;
        internal readonly List<object> Items = new List<object>();
        public ArrayAdapter(Context context, int resource) : this(context, resource, 0) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId) { Ctx = context; Resource = resource; TextViewId = textViewResourceId; }
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(Items[position]);
        public override long GetItemId(int position) => position;
        public void Clear() { Items.Clear(); NotifyDataSetChanged(); }
        public void AddAll(ICollection collection) { Items.AddRange(collection.Cast<object>()); NotifyDataSetChanged(); }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? (StandIn.Res.Name("Layout", Resource)?.StartsWith("android:") == true
                ? new TextView(Ctx) { Id = Android.Resource.Id.Text1 }
                : LayoutInflater.From(Ctx).Inflate(Resource, parent, false));
            var text = TextViewId == 0 ? view as TextView : view.FindViewById<TextView>(TextViewId);
            if (text != null) text.Text = Items[position]?.ToString() ?? "";
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, textViewResourceId)
        { if (objects != null) Items.AddRange(objects.Cast<object>()); }
        public new T GetItem(int position) => (T)Items[position];
        public void AddAll(ICollection<T> collection) { Items.AddRange(collection.Cast<object>()); NotifyDataSetChanged(); }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        bool HasStableIds { get; }
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;
        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        internal bool HasItemClick => ItemClick != null;
        internal void RaiseItemClick(View v, int position, long id) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, v, position, id));

        View emptyView;
        public View EmptyView { get => emptyView; set { emptyView = value; UpdateEmpty(); } }
        internal abstract int ItemCount { get; }
        internal void UpdateEmpty()
        {
            if (emptyView == null) return;
            bool empty = ItemCount == 0;
            emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
            Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
        }

        // Rows are rebuilt on the UI looper after a change, as Android re-lays them out after notify.
        bool pending;
        internal void RequestRows()
        {
            if (pending) return;
            pending = true;
            StandIn.Device.PostLayout(this, () => { pending = false; Rebuild(); UpdateEmpty(); });
        }
        internal abstract void Rebuild();
        // Row n as the user sees it (list row, or expandable group/child row).
        internal abstract void ClickRow(int n);
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        IListAdapter adapter;
        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) old.Changed -= RequestRows;
                adapter = value;
                if (adapter is BaseAdapter b) b.Changed += RequestRows;
                RemoveAllViews(); // a new adapter gets no rows of the old one to recycle, as on Android
                RequestRows();
            }
        }
        internal int Selection;
        public void SetSelection(int position) => Selection = position;
        internal override int ItemCount => adapter?.Count ?? 0;

        internal override void Rebuild()
        {
            var old = ChildList.ToList();
            RemoveAllViews();
            if (adapter == null) return;
            for (int i = 0; i < adapter.Count; i++)
            {
                var v = adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v != null) AddView(v);
            }
        }

        internal override void ClickRow(int n)
        {
            var row = GetChildAt(n) ?? throw new ArgumentOutOfRangeException(nameof(n), "no row " + n);
            if (row.HasOnClickListeners) StandIn.Device.TapView(row);
            else RaiseItemClick(row, n, adapter.GetItemId(n));
        }
    }

    public class ExpandableListView : ListView
    {
        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            { Handled = handled; Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }
        public class GroupExpandEventArgs : EventArgs { public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; } public int GroupPosition { get; } }
        public class GroupCollapseEventArgs : EventArgs { public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; } public int GroupPosition { get; } }

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        IExpandableListAdapter exAdapter;
        readonly HashSet<int> expanded = new HashSet<int>();
        // Each row: (group, child or -1), in the order they show.
        readonly List<(int g, int c)> rows = new List<(int, int)>();

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (exAdapter is BaseExpandableListAdapter old) old.Changed -= RequestRows;
            exAdapter = adapter;
            expanded.Clear();
            if (adapter is BaseExpandableListAdapter b) b.Changed += RequestRows;
            RequestRows();
        }

        public bool ExpandGroup(int groupPos)
        {
            if (exAdapter == null || groupPos < 0 || groupPos >= exAdapter.GroupCount) return false;
            if (!expanded.Add(groupPos)) return false;
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPos));
            RequestRows();
            return true;
        }
        public bool CollapseGroup(int groupPos)
        {
            if (!expanded.Remove(groupPos)) return false;
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPos));
            RequestRows();
            return true;
        }

        // Packed position of flat row n: group in bits 32-62, child in bits 0-31, top bit set for a child.
        public long GetExpandableListPosition(int flatListPosition)
        {
            if (flatListPosition < 0 || flatListPosition >= rows.Count) return 0xFFFFFFFFL;
            var (g, c) = rows[flatListPosition];
            return c < 0 ? ((long)g & 0x7FFFFFFF) << 32 : long.MinValue | ((long)g & 0x7FFFFFFF) << 32 | (uint)c;
        }

        internal override int ItemCount => exAdapter?.GroupCount ?? 0;

        internal override void Rebuild()
        {
            var old = new Dictionary<(int, int), View>();
            for (int i = 0; i < rows.Count && i < ChildList.Count; i++) old[rows[i]] = ChildList[i];
            RemoveAllViews();
            rows.Clear();
            if (exAdapter == null) return;
            for (int g = 0; g < exAdapter.GroupCount; g++)
            {
                bool open = expanded.Contains(g);
                Add((g, -1), exAdapter.GetGroupView(g, open, old.GetValueOrDefault((g, -1)), this));
                if (!open) continue;
                int n = exAdapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++) Add((g, c), exAdapter.GetChildView(g, c, c == n - 1, old.GetValueOrDefault((g, c)), this));
            }
        }
        void Add((int, int) pos, View v) { if (v == null) return; rows.Add(pos); AddView(v); }

        internal override void ClickRow(int n)
        {
            if (n < 0 || n >= rows.Count) throw new ArgumentOutOfRangeException(nameof(n), "no row " + n);
            var (g, c) = rows[n];
            var v = ChildList[n];
            if (v.HasOnClickListeners) { StandIn.Device.TapView(v); return; }
            if (c >= 0)
            {
                if (ChildClick != null && exAdapter.IsChildSelectable(g, c)) ChildClick(this, new ChildClickEventArgs(true, this, v, g, c, exAdapter.GetChildId(g, c)));
                return;
            }
            if (expanded.Contains(g)) CollapseGroup(g); else ExpandGroup(g);
        }
    }
}
