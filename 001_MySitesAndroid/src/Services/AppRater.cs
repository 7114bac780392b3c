/*
 * Decides on each call whether to offer the app-rating dialog, keeping its state in the private
 * "apprating" shared preferences. The finally block increments activations_count and saves it on
 * every return path. The dialog appears only when more than 14 earlier activations are stored and
 * at least 7 days have passed since the last_logged_exception timestamp. A Later answer restarts
 * both the count and the 7-day wait; any other answer sets dont_show_again.
 */
using Android.Content;
using MySites.Android.CustomControls;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MySites.Android.Services
{
	public class AppRater
	{
		const int DaysAfterLastException = 7;
		const int ActivationsCount = 14;

		public static async Task<AppRateDialogResult> ShowRateDialogIfPossible(Context context)
		{
			var now = DateTime.UtcNow;
			long nowTicks = now.Ticks;

			var prefs = context.GetSharedPreferences("apprating", FileCreationMode.Private);

			long activationsCount = prefs.GetLong("activations_count", 0);
			try
			{
				//не показываем, если dont_show_again == true
				bool dontShowAgain = prefs.GetBoolean("dont_show_again", false);
				if (dontShowAgain) return AppRateDialogResult.DontRate;

				//не показываем, если за последние DaysAfterLastException дней были ошибки
				DateTime lastLoggedException;
				// On the first run the timestamp is stamped with now, so the 7-day wait counts
				// from the first call.
				if (!prefs.Contains("last_logged_exception"))
				{
					var editor = prefs.Edit();
					editor.PutLong("last_logged_exception", nowTicks);
					editor.Commit();
					lastLoggedException = new DateTime(nowTicks, DateTimeKind.Utc);
				}
				else
				{
					long lastExceptionLong = prefs.GetLong("last_logged_exception", nowTicks);
					lastLoggedException = new DateTime(lastExceptionLong, DateTimeKind.Utc);
				}

				// The count is read before the increment, so on a fresh install the earliest offer
				// is the 16th call, which reads 15.
				if ((lastLoggedException.AddDays(DaysAfterLastException) < DateTime.UtcNow) && activationsCount > ActivationsCount)
				{
					var analytics = new Analytics(context);
					analytics.SendEvent("Оценка приложения", "Предложение оценки");

					var dialog = new AppRateDialog(context);
					var response = await dialog.ShowAsync();
					analytics.SendEvent("Оценка приложения", "Ответ пользователя", response.ToString());
					analytics.Dispose();

					switch (response)
					{
						case AppRateDialogResult.Later:
							var editor = prefs.Edit();
							editor.PutLong("last_logged_exception", nowTicks);
							editor.Commit();

							// The finally block saves this as 1, so 14 more calls pass before the
							// count exceeds 14 again.
							activationsCount = 0;

							break;
						default:
							var editor2 = prefs.Edit();
							editor2.PutBoolean("dont_show_again", true);
							editor2.Commit();

							break;
					}

					return response;
				}
				else
				{
					return AppRateDialogResult.Later;
				}
			}
			finally
			{
				// This also runs for the DontRate and Later returns.
				activationsCount++;
				var editor = prefs.Edit();
				editor.PutLong("activations_count", activationsCount);
				editor.Commit();
			}
		}
	}
}
