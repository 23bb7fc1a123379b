/*
 * Drives fragment navigation for MainActivity. It pairs each FragmentTransaction on content_frame
 * with two lists the activity owns: mStackFrag, most recent fragment at index 0, and mStacks,
 * per-tag lists also most recent first. The push methods add or replace a fragment and record it,
 * while PopFragments drops the top of a tag's list and shows the entry below it. Each method casts
 * the activity to MainActivity, so any other BaseActivity throws InvalidCastException.
 */
using Android.Support.V4.App;
using MileLia.Droid.ViewController;
using System.Collections.Generic;
using System.Linq;

namespace MileLia.Droid.Utilities
{
	public class FragmentHelper
	{
		public static void PushFragmentsOnTop(BaseActivity activity, string tag, Android.Support.V4.App.Fragment fragment, bool shouldAdd)
		{
			Dictionary<string, List<Android.Support.V4.App.Fragment>> mStacks = null;
			var mStackFrag = ((MainActivity)activity).mStackFrag;
			mStacks = ((MainActivity)activity).mStacks;
			FragmentTransaction fragmentTransaction = activity.SupportFragmentManager.BeginTransaction();

			// Add layers the fragment over what content_frame already shows instead of replacing
			// it.
			fragmentTransaction.Add(Resource.Id.content_frame, fragment);
			mStackFrag.Insert(0, fragment);
			// mStacks must already hold this tag, or the indexer throws KeyNotFoundException.
			if (shouldAdd)
			{ mStacks[tag].Insert(0, fragment); }
			fragmentTransaction.Commit();
		}

		public static void PushFragments(BaseActivity activity, string tag, Android.Support.V4.App.Fragment fragment, bool shouldAdd)
		{
			Dictionary<string, List<Android.Support.V4.App.Fragment>> mStacks = null;
			List<Android.Support.V4.App.Fragment> mStackFrag = null;
			mStackFrag = ((MainActivity)activity).mStackFrag;
			mStacks = ((MainActivity)activity).mStacks;
			FragmentTransaction fragmentTransaction = activity.SupportFragmentManager.BeginTransaction();
			int index = -1;
			for (int i = 0; i < mStackFrag.Count; i++)
			{
				// This compares references, so only the same instance counts as found.
				if (mStackFrag[i] == fragment)
				{
					index = i;
					break;
				}
			}
			if (index > -1 && mStackFrag.Count > index)
			{
				// The found entry is the same instance as fragment, so it is shown again and moved
				// to the front of mStackFrag.
				fragmentTransaction.Replace(Resource.Id.content_frame, mStackFrag[index]);
				mStackFrag.Remove(mStackFrag[index]);
				mStackFrag.Insert(0, fragment);
			}
			else fragmentTransaction.Replace(Resource.Id.content_frame, fragment);
			// With shouldAdd true, a fragment found above is not inserted into mStackFrag again.
			if (shouldAdd)
			{
				// Only a fragment not already in mStackFrag is inserted, which avoids a duplicate
				// entry.
				if (index < 0) mStackFrag.Insert(0, fragment);
				mStacks[tag].Insert(0, fragment);
			}
			fragmentTransaction.Commit();
		}

		public static void PopFragments(BaseActivity activity, string fragmentTag)
		{
			Dictionary<string, List<Android.Support.V4.App.Fragment>> mStacks = null;
			List<Android.Support.V4.App.Fragment> mStackFrag = null;
			mStackFrag = ((MainActivity)activity).mStackFrag;
			mStacks = ((MainActivity)activity).mStacks;
			FragmentTransaction fragmentTransaction = activity.SupportFragmentManager.BeginTransaction();
			// The tag's list needs at least two entries. With only one, First() after RemoveAt
			// throws InvalidOperationException.
			mStacks[fragmentTag].First().OnPause();
			// destroy or remove current fragment from container list
			mStackFrag.Remove(mStacks[fragmentTag].First());
			// The top fragment is popped from mStacks, so First() then returns the previous one.
			var frag = mStacks[fragmentTag].First();
			mStacks[fragmentTag].RemoveAt(0);
			fragmentTransaction.Remove(frag);
			// OnPause and OnResume are invoked directly on the fragments, apart from the
			// transaction.
			mStacks[fragmentTag].First().OnResume();
			fragmentTransaction.Show(mStacks[fragmentTag].First());
			// Moves the fragment now shown to the front of mStackFrag, so it ends up listed once,
			// at index 0.
			mStackFrag.Remove(mStacks[fragmentTag].First());
			mStackFrag.Insert(0, mStacks[fragmentTag].First());
			fragmentTransaction.Commit();
		}
	}
}
