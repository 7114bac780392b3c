using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace MySites.Android.CustomControls
{
    /// <summary>
    /// A Yes/No question. The answer is Undefined when the dialog is dismissed without one (Back).
    /// </summary>
    public class QuestionDialog
    {
        private readonly Context _context;
        private readonly string _message;

        public QuestionDialog(Context context, string message)
        {
            _context = context;
            _message = message;
        }

        public QuestionDialog(Context context, int messageResId)
            : this(context, context.Resources.GetString(messageResId))
        {
        }

        public Task<DialogResult> ShowAsync()
        {
            // The awaiting code continues after the click has closed the dialog.
            var answer = new TaskCompletionSource<DialogResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            var dialog = new AlertDialog.Builder(_context)
                .SetMessage(_message)
                .SetPositiveButton(Resource.String.Yes, (sender, args) => answer.TrySetResult(DialogResult.Yes))
                .SetNegativeButton(Resource.String.No, (sender, args) => answer.TrySetResult(DialogResult.No))
                .SetCancelable(true)
                .Create();
            dialog.DismissEvent += (sender, args) => answer.TrySetResult(DialogResult.Undefined);
            dialog.Show();
            return answer.Task;
        }
    }
}
