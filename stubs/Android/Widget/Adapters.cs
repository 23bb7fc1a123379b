// Stand-in for Android.Widget adapters and adapter views: lists materialise their adapter's item views when the adapter is set or notified.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        /// <summary>
        /// Treated as a plain change here, so rows are rebuilt rather than the list being reset as
        /// on Android.
        /// </summary>
        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context ctx;
        internal readonly List<object> Items = new List<object>();
        public ArrayAdapter(Context context, int resource) { ctx = context; }
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(Items[position]);
        public override long GetItemId(int position) => position;
        public void Clear() { Items.Clear(); NotifyDataSetChanged(); }
        public void AddAll(ICollection collection) { Items.AddRange(collection.Cast<object>()); NotifyDataSetChanged(); }
        // A row as Android's one-line item layouts show it: the item's text (the app's own adapters inflate theirs).
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(ctx) { Text = Items[position]?.ToString() ?? "" };
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        /// <summary>
        /// The items are copied, so later changes to the caller's list are not seen, unlike
        /// Android, which keeps the given list itself.
        /// </summary>
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource) { if (objects != null) Items.AddRange(objects.Cast<object>()); }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : this(context, resource, objects) { }
        public new T GetItem(int position) => (T)Items[position];
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object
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
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        internal void RaiseItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));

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
        internal void RequestRows() => StandIn.Device.PostLayout(this, () => { Rebuild(); UpdateEmpty(); });
        internal abstract void Rebuild();
        // Row n as the user sees it (list row, or expandable group/child row).
        internal abstract void ClickRow(int n);
        // Flat position of the row that holds view (the row or a view inside it).
        public int GetPositionForView(View view)
        {
            for (var v = view; v != null; v = v.ParentGroup) if (v.ParentGroup == this) return ChildList.IndexOf(v);
            return -1;
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        BaseAdapter adapter;
        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.Changed -= RequestRows;
                adapter = value;
                if (adapter != null) adapter.Changed += RequestRows;
                RemoveAllViews(); // a new adapter gets no rows of the old one to recycle, as on Android
                RequestRows();
            }
        }
        internal override int ItemCount => adapter?.Count ?? 0;
        /// <summary>
        /// Does nothing here; Android selects the item or scrolls to it.
        /// </summary>
        public void SetSelection(int position) { }

        internal override void Rebuild()
        {
            var old = ChildList.ToList();
            RemoveAllViews();
            if (adapter == null) return;
            // Every item gets a view, not only the rows that fit on screen as on Android, and an
            // old view is offered for reuse only by its position.
            for (int i = 0; i < adapter.Count; i++)
            {
                var v = adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (v != null) AddView(v);
            }
        }

        internal override void ClickRow(int n)
        {
            var row = GetChildAt(n) ?? throw new StandIn.DeviceException("no row " + n);
            if (row.HasOnClickListeners) StandIn.Device.TapView(row);
            else RaiseItemClick(n);
        }
    }

    public class ExpandableListView : ListView
    {
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>
        /// Carries none of the group, child, view, id or Handled values that Xamarin's
        /// ChildClickEventArgs give.
        /// </summary>
        public class ChildClickEventArgs : EventArgs { }
        public class GroupExpandEventArgs : EventArgs { internal GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; } public int GroupPosition { get; } }
        /// <summary>
        /// Carries no group position, unlike Xamarin's GroupCollapseEventArgs.
        /// </summary>
        public class GroupCollapseEventArgs : EventArgs { }

        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;

        BaseExpandableListAdapter exAdapter;
        readonly HashSet<int> expanded = new HashSet<int>();
        // Each row: (group, child or -1), in the order they show.
        readonly List<(int g, int c)> rows = new List<(int, int)>();

        public void SetAdapter(BaseExpandableListAdapter adapter)
        {
            if (exAdapter != null) exAdapter.Changed -= RequestRows;
            exAdapter = adapter;
            expanded.Clear();
            adapter.Changed += RequestRows;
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
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs());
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

        public static int GetPackedPositionGroup(long packedPosition) => packedPosition == 0xFFFFFFFFL ? -1 : (int)((packedPosition >> 32) & 0x7FFFFFFF);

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
            if (n < 0 || n >= rows.Count) throw new StandIn.DeviceException("no row " + n);
            var (g, c) = rows[n];
            var v = ChildList[n];
            if (v.HasOnClickListeners) { StandIn.Device.TapView(v); return; }
            if (c >= 0) { if (exAdapter.IsChildSelectable(g, c)) ChildClick?.Invoke(this, new ChildClickEventArgs()); }
            else if (expanded.Contains(g)) CollapseGroup(g); else ExpandGroup(g);
        }
    }
}
