/*
 * Pager adapter over a fixed list of fragments, with optional page titles shown in upper case.
 */
using System.Collections.Generic;
using Android.Support.V4.App;
using Java.Lang;
using Java.Lang.Ref;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Java.Lang;

namespace MySites.Android.Views
{
    //наследовать от FragmentStatePagerAdapter плохо, т.к. фрагменты в этом адаптере не кэшируются и при каждом обращении уже есть  переинициализация списков в фрагментах.
    public class SectionsPagerAdapter : FragmentPagerAdapter
    {
        private readonly List<Fragment> _fragments;
        private readonly List<string> _pageTitles;

        public SectionsPagerAdapter( FragmentManager supportFragmentManager, List<Fragment> fragments, List<string> pageTitles = null )
            : base( supportFragmentManager )
        {
            // Both lists are kept by reference, not copied.
            _fragments = fragments;

            _pageTitles = pageTitles;

        }

        public override ICharSequence GetPageTitleFormatted( int position )
        {
            // Titles are optional: with no title list, or a position past its end, the base
            // adapter's title is used.
            if (_pageTitles != null && position < _pageTitles.Count)
                return new String(_pageTitles[ position ].ToUpperInvariant());

            return base.GetPageTitleFormatted( position );
        }

        public override int Count
        {
            get { return _fragments.Count; }
        }

        /// <summary>
        /// Returns the same instance each time for a position; a position outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override Fragment GetItem( int position )
        {
            return _fragments[ position ];
        }
    }
}
