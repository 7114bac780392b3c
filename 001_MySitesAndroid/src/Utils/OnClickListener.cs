/*
 * Lets a managed delegate act as an Android view click listener; each click passes the clicked
 * view to the delegate.
 */
using System;
using Android.Views;

namespace MySites.Android.Utils
{
    public class OnClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Action<View> _onClick;

        public OnClickListener(Action<View> onClick)
        {
            _onClick = onClick;
        }

        public void OnClick(View v)
        {
            _onClick(v);
        }
    }
}
