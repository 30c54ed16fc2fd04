/*
 * Shows an untitled pop-up with a transparent background that announces points from a server
 * message, closed by tapping its panel. NewInstance stores only the message id. OnCreate fetches
 * the ServerMessage and copies its points and text, and OnCreateView shows them and wires the tap
 * to an exit animation. When that animation ends, the message's OK callback runs and the fragment
 * is dismissed. ShowMessage adds the fragment directly, skipping it when the activity can't show
 * dialogs or the fragment is already added.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.Utils.Messages;
using Android.Support.V4.App;
using System;
using Android.Views.Animations;
using BackendLibrary.LogFolder;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Support.V4.View;
using Frontend.Activities;

namespace Frontend.Fragments
{
	public class SuperPointsDialogFragment : Android.Support.V4.App.DialogFragment, IMessageWithPoints
	{
		private int _pointsValue;
		private string _pointsText;

		private ServerMessage _message;

		public static SuperPointsDialogFragment NewInstance(long messageId)
		{
			SuperPointsDialogFragment f = new SuperPointsDialogFragment();
			Bundle b = new Bundle();
			b.PutLong("MESSAGE_ID", messageId);
			f.Arguments = b;

			return f;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			try
			{
				base.OnCreate(savedInstanceState);

				// If no message is found or it isn't a ServerMessage, the exception is logged.
				// _message may then stay null, which the later null checks allow for.
				_message = (ServerMessage)LpBackend.Instance.GetMessageById(Arguments.GetLong("MESSAGE_ID"));
				_pointsValue = _message.Points;
				_pointsText = _message.Text;

				SetStyle((int)DialogFragmentStyle.NoTitle, Android.Resource.Style.ThemeBlackNoTitleBar);
			}
			catch (Exception ex)
			{
				LpLogger.LOG_W("Super error in OnCreate of SuperPointsDialogFragment ", ex);
				if (this.Dialog != null)
				{
					Dialog.Cancel();
				}
			}
		}


		public override void OnDetach()
		{
			base.OnDetach();
			if (_message != null)
			{
				LpBackend.Instance.OnMessageEndShowing(_message.Id);
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			if (_message != null)
			{
				LpBackend.Instance.OnMessageStartShowing(_message.Id);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			try
			{
				View view = inflater.Inflate(Resource.Layout.Dialog_fragment_share_points, null);


				var pointsValueTextView = view.FindViewById<TextView>(Resource.Id.dialogFragmentSharePointsValue);
				// For example, 25 points shows as "+25 ".
				pointsValueTextView.Text = "+" + this._pointsValue + " ";

				TextView pointsTextView = view.FindViewById<TextView>(Resource.Id.dialogFragmentSharePointsTextView);
				if (!string.IsNullOrEmpty(_pointsText))
				{
					pointsTextView.Text = _pointsText;
					pointsTextView.Visibility = ViewStates.Visible;
				}
				else
				{
					// Invisible rather than Gone, so the empty text still keeps its space in the
					// layout.
					pointsTextView.Visibility = ViewStates.Invisible;
				}

				var panel = view.FindViewById<ViewGroup>(Resource.Id.dialogFragmentSharePointsViewGroup);

				Animation exitAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.ExitAnimation);
				// When the exit animation ends, the end-of-showing call is made here as well as in
				// OnDetach. The OK callback and Dismiss follow.
				exitAnimation.AnimationEnd += (sender, args) =>
				{
					if (_message != null)
					{
						LpBackend.Instance.OnMessageEndShowing(_message.Id);
						_message.OkButtonClicked();
					}
					else
					{
						LpLogger.LOG_E("Cant find message with id "+ Arguments.GetLong("MESSAGE_ID"));
					}
					Dismiss();
				};

				panel.Click += (sender, args) =>
				{
					panel.StartAnimation(exitAnimation);
				};

				Dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

				Animation enterAnimation = AnimationUtils.LoadAnimation(Activity, Resource.Animation.EnterAnimation);

				panel.StartAnimation(enterAnimation);
				return view;
			}
			catch (Exception ex)
			{
				LpLogger.LOG_E("Super error in OnCreateView of SuperPointsDialogFragment ", ex);
				Dialog.Cancel();
				return null;
			}
		}

		/// <summary>
		/// Shows nothing unless the current frontend context is a BaseActivity that isn't finishing
		/// and allows dialogs. It returns early if this instance is already the tagged fragment or
		/// is in the manager's fragment list, so a second call doesn't add it again.
		/// </summary>
		public void ShowMessage()
		{
			BaseActivity context = LpFrontend.Context as BaseActivity;

			if (context != null && !context.IsFinishing && context.CanShowDialog)
			{
				Android.Support.V4.App.Fragment prev = context.SupportFragmentManager.FindFragmentByTag(Class.Name);
				if (this.Equals(prev)) 
				{
					return;
				}
				if (context.SupportFragmentManager.Fragments != null)
				{
					foreach (var fragment in context.SupportFragmentManager.Fragments)
					{
						if (this.Equals(fragment))
						{
							return;	
						}	
					}
				}

				Android.Support.V4.App.FragmentTransaction ft = context.SupportFragmentManager.BeginTransaction();

				ft.SetCustomAnimations(Resource.Animation.fade_in, Resource.Animation.fade_out);

				ft.Add(this, this.Class.Name);

				// This commit still goes through after the activity has saved its state.
				ft.CommitAllowingStateLoss();
			}
		}

	}
}
