/*
 * Extension helpers for the Android UI layer. They turn PropertyChanged and CanExecuteChanged
 * events into Rx observables that deliver on the subscriber's synchronization context, and bind a
 * view's clicks to a DelegateCommand. They also format dates for "en" and "ru", show toasts pinned
 * to the top centre, and apply an optional relative font size to text. OnPropertyChanges depends
 * on GetPropertyInfo to turn the lambda into a property name, and SetCommand builds on
 * GetCanExecuteObserver; both date formatters share the two culture fields.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reactive.Linq;
using Android.Content;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using MySites.Android.Utils;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Android.Views;
using MySites.Android.Utils.Html;
using MySites.Android.ViewModels;
using MySites.Core.Entities;
using Java.Lang;
using Application = Android.App.Application;

namespace MySites.Android
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Created once and reused by both date formatters, so month names come out in Russian or
        /// English whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo RuCultureInfo = new CultureInfo("ru-RU");
        private static readonly CultureInfo EnCultureInfo = new CultureInfo("en-US");

        /// <summary>
        /// Emits the property's value each time source raises PropertyChanged with this property's
        /// name, and emits nothing on subscribe. The lambda must be a plain property access such as
        /// x =&gt; x.Title, otherwise GetPropertyInfo throws.
        /// </summary>
        public static IObservable<TProperty> OnPropertyChanges<T, TProperty>(this T source, Expression<Func<T, TProperty>> property)
            where T : INotifyPropertyChanged
        {
            string propertyName = property.GetPropertyInfo().Name;
            Func<T, TProperty> propertySelector = property.Compile();

            // Observable.Create defers hooking PropertyChanged until subscription, and disposing
            // the subscription unhooks it. SynchronizationContext.Current is read inside the
            // lambda, so values are delivered on the context current at subscription time.
            return Observable.Create<TProperty>(o =>
                Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    h => source.PropertyChanged += h, 
                    h => source.PropertyChanged -= h)
                .Where(e => e.EventArgs.PropertyName == propertyName)
                .Select(e => propertySelector(source)).ObserveOn(SynchronizationContext.Current).Subscribe(o));
        }

        /// <summary>
        /// A field access passes the MemberExpression check but fails the PropertyInfo cast. A
        /// method call, or a conversion such as boxing a value type to object, fails the first
        /// check.
        /// </summary>
        private static PropertyInfo GetPropertyInfo<TSource, TValue>(this Expression<Func<TSource, TValue>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            var memberExpression = property.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Expression is not a property", "property");
            }

            var propertyInfo = memberExpression.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException("Expression is not a property", "property");
            }

            return propertyInfo;
        }

        /// <summary>
        /// Returns null for any language other than exactly "en" or "ru", and the match is
        /// case-sensitive. In the English pattern 'a' is not a format specifier and 't' is quoted,
        /// so both print literally as "at". The "в" in the Russian pattern and the dot after MMM
        /// are literals too.
        /// </summary>
        public static string ToShortString(this DateTime dateTime, string language)
        {
            switch (language)
            {
                case "en":
                    return dateTime.ToString("MMM. dd, yyyy a't' HH:mm", EnCultureInfo);
                case "ru":
                    return dateTime.ToString("dd MMM. yyyy в HH:mm", RuCultureInfo);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same rules as ToShortString, but with full month names; the hour is always 24-hour HH.
        /// </summary>
        public static string ToLongString(this DateTime dateTime, string language)
        {
            switch (language)
            {
                case "en":
                    return dateTime.ToString("MMMM dd, yyyy a't' HH:mm", EnCultureInfo);
                case "ru":
                    return dateTime.ToString("dd MMMM yyyy в HH:mm", RuCultureInfo);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Emits CanExecute(param) only when CanExecuteChanged fires and never an initial value, so
        /// a caller needing the current state must query it, as SetCommand does.
        /// </summary>
        public static IObservable<bool> GetCanExecuteObserver(this DelegateCommand command, object param = null)
        {
            return
                Observable.FromEventPattern(
                    (EventHandler ev) => command.CanExecuteChanged += ev,
                    (EventHandler ev) => command.CanExecuteChanged -= ev)
                    .Select(x => command.CanExecute(param));
        }

        public static void ShowToast(this Context context, int stringId)
        {
            var toast = Toast.MakeText(context, stringId, ToastLength.Long);
            toast.SetGravity(GravityFlags.Top | GravityFlags.CenterHorizontal, 0, 0);
            toast.Show();
        }

        public static void ShowToast(this Context context, string message, ToastLength toastLength = ToastLength.Long)
        {
            var toast = Toast.MakeText(context, message, toastLength);
            toast.SetGravity(GravityFlags.Top | GravityFlags.CenterHorizontal, 0, 0);
            toast.Show();
        }

        /// <summary>
        /// Clicks run the command only if CanExecute(param) is true at click time, so a view that
        /// stays clickable still can't run a disabled command. The callback gets the current state
        /// immediately and later changes on the captured context.
        /// </summary>
        public static IDisposable SetCommand(this View view, DelegateCommand command, object param = null, Action<bool> canExecuteChangedCallback = null)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            var commandExecuteChangedObserver = 
                command.GetCanExecuteObserver(param).ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        if (canExecuteChangedCallback != null)
                        {
                            canExecuteChangedCallback(x);
                        }
                    });
            // Needed because GetCanExecuteObserver emits only on change, so without this the
            // callback would not see the state until the first CanExecuteChanged.
            if (canExecuteChangedCallback != null)
            {
                canExecuteChangedCallback(command.CanExecute(param));
            }

            return 
                Observable.FromEventPattern(
                    (EventHandler ev) => view.Click += ev,
                    (EventHandler ev) =>
                    {
                        view.Click -= ev;
                        // Disposing the CanExecute subscription inside the Click remove handler
                        // lets a single Dispose of the returned object release both subscriptions.
                        commandExecuteChangedObserver.Dispose();
                    }).ObserveOn(SynchronizationContext.Current)
                    .Subscribe(x =>
                    {
                        if (command.CanExecute(param))
                        {
                            command.Execute(param);
                        }
                    });
        }

        /// <summary>
        /// Reads a property literally named "Instance" by reflection on the runtime type. Returns
        /// null if no such property exists or its value is not a T.
        /// </summary>
        public static T Cast<T>(this Java.Lang.Object obj) where T : class
        {
            var property = obj.GetType().GetProperty("Instance");
            return property == null ? null : property.GetValue(obj, null) as T;
        }

        /// <summary>
        /// A null span sets plain text. Otherwise the span covers the whole text, from 0 to its
        /// length.
        /// </summary>
        public static void SetTextWithRelativeSize(this TextView textView, string text, RelativeSizeSpan sizeSpan)
        {
            if (sizeSpan != null)
            {
                var spannable = new SpannableStringBuilder(text);
                spannable.SetSpan(sizeSpan, 0, spannable.Length(), SpanTypes.ExclusiveExclusive);
                textView.TextFormatted = spannable;
            }
            else
            {
                textView.Text = text;
            }
        }
    }
}
