// Stand-in for Android.App.Dialog, AlertDialog (+ Builder) and ProgressDialog (Mono.Android): a
// shown dialog is kept by the Phone for the host to show (with the view set into it), and its
// buttons and items are chosen through Click and ClickItem.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public bool Cancelable { get; private set; } = true;

        public bool IsShowing { get; private set; }

        public string Title { get; private set; }

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void SetTitle(string title) => Title = title;

        public void SetTitle(int titleId) => Title = Context.Resources.GetString(titleId);

        public void Show()
        {
            IsShowing = true;
            Phone.ShowDialog(this);
        }

        /// <summary>Closes the dialog; a second call does nothing.</summary>
        public void Dismiss()
        {
            if (!IsShowing)
            {
                return;
            }
            IsShowing = false;
            Phone.DismissDialog(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            if (IsShowing)
            {
                CancelEvent?.Invoke(this, EventArgs.Empty);
            }
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        private EventHandler<DialogClickEventArgs> _itemsHandler;

        public AlertDialog(Context context)
            : base(context)
        {
        }

        public string Message { get; private set; }

        public string[] Items { get; private set; }

        /// <summary>The view set into the dialog (SetView), for the host to show and reach.</summary>
        public View CustomView { get; private set; }

        /// <summary>The button texts by DialogButtonType, for the host to show.</summary>
        public IReadOnlyDictionary<DialogButtonType, string> Buttons
        {
            get
            {
                var result = new Dictionary<DialogButtonType, string>();
                foreach (var button in _buttons)
                {
                    result[(DialogButtonType)button.Key] = button.Value.Text;
                }
                return result;
            }
        }

        public void SetMessage(string message) => Message = message;

        public void SetView(View view) => CustomView = view;

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => _buttons[whichButton] = (text, handler);

        internal void SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
        {
            Items = items;
            _itemsHandler = handler;
        }

        /// <summary>The user presses a button: its handler runs and the dialog closes.</summary>
        public void Click(DialogButtonType which)
        {
            if (!_buttons.TryGetValue((int)which, out var button))
            {
                throw new ArgumentException("The dialog has no " + which + " button");
            }
            button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
            Dismiss();
        }

        /// <summary>The user picks a list item: the items handler gets its index and the dialog closes.</summary>
        public void ClickItem(int index)
        {
            _itemsHandler?.Invoke(this, new DialogClickEventArgs(index));
            Dismiss();
        }

        public class Builder
        {
            private readonly Context _context;
            private readonly AlertDialog _dialog;

            public Builder(Context context)
            {
                _context = context;
                // Every Builder setter writes straight into this one dialog.
                _dialog = new AlertDialog(context);
            }

            public Builder SetTitle(int titleId) => Set(() => _dialog.SetTitle(titleId));

            public Builder SetTitle(string title) => Set(() => _dialog.SetTitle(title));

            public Builder SetMessage(int messageId) => Set(() => _dialog.SetMessage(_context.Resources.GetString(messageId)));

            public Builder SetMessage(string message) => Set(() => _dialog.SetMessage(message));

            public Builder SetView(View view) => Set(() => _dialog.SetView(view));

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) => Set(() => _dialog.SetItems(items, handler));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _dialog.SetButton((int)DialogButtonType.Positive, text, handler));

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(_context.Resources.GetString(textId), handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _dialog.SetButton((int)DialogButtonType.Negative, text, handler));

            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(_context.Resources.GetString(textId), handler);

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Set(() => _dialog.SetButton((int)DialogButtonType.Neutral, text, handler));

            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(_context.Resources.GetString(textId), handler);

            public Builder SetCancelable(bool cancelable) => Set(() => _dialog.SetCancelable(cancelable));

            /// <summary>
            /// Create and Show return that same dialog on every call, whereas Android's Builder
            /// builds a new AlertDialog each time Create is called.
            /// </summary>
            public AlertDialog Create() => _dialog;

            public AlertDialog Show()
            {
                _dialog.Show();
                return _dialog;
            }

            private Builder Set(Action action)
            {
                action();
                return this;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context)
            : base(context)
        {
        }

        public ProgressDialogStyle Style { get; private set; }

        public int Progress { get; set; }

        public int Max { get; set; } = 100;

        public void SetProgressStyle(ProgressDialogStyle style) => Style = style;
    }

    public enum ProgressDialogStyle
    {
        Spinner = 0,
        Horizontal = 1,
    }
}
