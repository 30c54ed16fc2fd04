/*
 * A text view that holds a checked flag and reports it to Android as the checked drawable state,
 * so state-list backgrounds and colors can follow it. A click flips the flag before the base click
 * handling runs, and every change rebuilds the drawable state.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Frontend.Helpers;

namespace Frontend.Customviews
{
    internal class CustomCheckableTextView : StyledTextView, ICheckable
    {
        bool _mChecked;
        private static readonly int[] CHECKED_STATE_SET = { Android.Resource.Attribute.StateChecked };

        protected CustomCheckableTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomCheckableTextView(Context context) : base(context)
        {
        }

        public CustomCheckableTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomCheckableTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }


        public override bool PerformClick()
        {
            Toggle();
            // Toggle runs first, so click listeners called by the base method already see the new
            // Checked value.
            return base.PerformClick();
        }

        public void Toggle() {
            _mChecked = !_mChecked;
            RefreshDrawableState ();
        }

        public bool Checked {
            get { return _mChecked; }
            set {
                // Skips the refresh when the value does not change.
                if (_mChecked != value) {
                    _mChecked = value;
                    RefreshDrawableState ();
                }
            }
        }

        protected override int[] OnCreateDrawableState(int extraSpace)
        {
            // One extra slot is requested so MergeDrawableStates has room for the checked state.
            var drawableState = base.OnCreateDrawableState (extraSpace + 1);
            if (Checked)
                MergeDrawableStates (drawableState, CHECKED_STATE_SET);
            return drawableState;
        }
    }
}
