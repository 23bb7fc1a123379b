/*
 * Backs a ViewPager with fragments and their tab titles, kept in two parallel lists so that each
 * index maps a page to its title.
 */
using System;
using System.Collections.Generic;
using Android.Support.V4.App;

namespace MileLia.Droid.Adapters
{
    public class ToolCalibrationAdapter : FragmentPagerAdapter
    {
        List<Android.Support.V4.App.Fragment> fragments = new List<Android.Support.V4.App.Fragment>();
        List<string> fragmentTitles = new List<string>();

        public ToolCalibrationAdapter(Android.Support.V4.App.FragmentManager fm) : base(fm)
        {
        }

        /// <summary>
        /// Adding a fragment and its title together keeps both lists the same length, which
        /// GetItem, Count and GetPageTitleFormatted rely on.
        /// </summary>
        public void AddFragment(Android.Support.V4.App.Fragment fragment, string title)
        {
            fragments.Add(fragment);
            fragmentTitles.Add(title);
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            return fragments[position];
        }

        public override int Count
        {
            get { return fragments.Count; }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(fragmentTitles[position]);
        }
    }
}
