// Stand-in for Android (Android.Views.Animations): an animation runs on the main looper for its duration
// (from code, or the longest startOffset+duration in its res/anim file) and then reports its end; one that
// repeats forever never ends. Nothing moves on screen.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views.Animations
{
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }

    public partial class Animation : Java.Lang.Object
    {
        int _run;

        public Animation() { }

        public virtual long Duration { get; set; }
        public bool FillAfter { get; set; }
        internal bool RepeatsForever { get; set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        internal void Start(View view)
        {
            int run = ++_run;
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            if (RepeatsForever) return;
            view.PostDelayed(() =>
            {
                if (run != _run) return;
                // The animation is cleared even when FillAfter is set; Android leaves a fill-after
                // animation on the view when it ends.
                if (view.Animation == this) view.ClearAnimationQuietly();
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            }, Duration);
        }

        // A cancelled animation does not report its end.
        public void Cancel() { _run++; }

        public partial class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; private set; }
        }

        public partial class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; private set; }
        }
    }

    public partial class ScaleAnimation : Animation
    {
        /// <summary>
        /// Every argument is ignored; Android's ScaleAnimation keeps them to scale the view.
        /// </summary>
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public static partial class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            var file = Android.Content.Res.ResourceTable.File("anim", Android.Content.Res.ResourceTable.NameOf(id));
            var root = XDocument.Load(file).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var animation = new Animation();
            foreach (var e in root.DescendantsAndSelf())
            {
                long offset, duration;
                long.TryParse((string)e.Attribute(android + "startOffset"), out offset);
                if (long.TryParse((string)e.Attribute(android + "duration"), out duration))
                    animation.Duration = Math.Max(animation.Duration, offset + duration);
                var repeat = (string)e.Attribute(android + "repeatCount");
                if (repeat == "infinite" || repeat == "-1") animation.RepeatsForever = true;
            }
            return animation;
        }
    }
}
