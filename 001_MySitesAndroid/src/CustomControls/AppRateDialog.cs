/*
 * ShowAsync returns a task that the three buttons and the dismiss event race to complete through
 * one TaskCompletionSource; the first TrySetResult wins and later ones do nothing.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// Asks the user to rate the app: rate now, later, or never. Dismissing it without an answer
    /// counts as Later.
    /// </summary>
    public class AppRateDialog
    {
        private readonly Context _context;

        public AppRateDialog(Context context)
        {
            _context = context;
        }

        public Task<AppRateDialogResult> ShowAsync()
        {
            // Continuations run asynchronously, so the awaiting code resumes after the click
            // handler returns rather than inside it.
            var answer = new TaskCompletionSource<AppRateDialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = new AlertDialog.Builder(_context)
                .SetTitle(Resource.String.Rate)
                .SetMessage(Resource.String.RateMsg)
                .SetPositiveButton(Resource.String.Rate, (sender, args) => answer.TrySetResult(AppRateDialogResult.RateNow))
                .SetNeutralButton(Resource.String.Later, (sender, args) => answer.TrySetResult(AppRateDialogResult.Later))
                .SetNegativeButton(Resource.String.NoThanks, (sender, args) => answer.TrySetResult(AppRateDialogResult.DontRate))
                .SetCancelable(true)
                .Create();
            // A button click also dismisses the dialog, but its result is already set, so Later
            // comes only from Back or a touch outside.
            dialog.DismissEvent += (sender, args) => answer.TrySetResult(AppRateDialogResult.Later);
            dialog.Show();
            return answer.Task;
        }
    }
}
