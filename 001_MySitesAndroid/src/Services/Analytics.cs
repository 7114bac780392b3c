/*
 * Reports screen views, events and exceptions to Google Analytics through one tracker built from
 * the global_tracker XML resource. Each Send method builds a hit with HitBuilders and passes it to
 * that shared tracker. Dispose releases the tracker and sets it to null, so no Send method may be
 * called afterwards.
 */
namespace MySites.Android.Services
{
    using System;
    using global::Android.Content;
    using global::Android.Gms.Analytics;

    internal sealed class Analytics : IDisposable
    {
        private Tracker _tracker;
        private bool _disposed;

        public Analytics(Context context)
        {
            _tracker = GoogleAnalytics.GetInstance(context).NewTracker(Resource.Xml.global_tracker);
        }

        public void SendView(string viewTitle)
        {
            _tracker.SetScreenName(viewTitle);
            var builder = new HitBuilders.ScreenViewBuilder();
            _tracker.Send(builder.Build());
        }

        /// <summary>
        /// Each call sends two hits: the event, then a plain screen view.
        /// </summary>
        public void SendEvent(string category, string action, string label = null, int value = 0)
        {
            var eventHit = new HitBuilders.EventBuilder()
                .SetCategory(category)
                .SetAction(action)
                .SetLabel(label)
                .SetValue(value)
                .Build();
            var builder = new HitBuilders.ScreenViewBuilder();
            _tracker.Send(eventHit);
            _tracker.Send(builder.Build());
        }

        public void SendException(Exception exceptionToSend, bool isFatal, string tag = null)
        {
            string exceptionDetail;
            var eol = Environment.NewLine;

            // The tag only adds a first line. Because these are verbatim strings, each line after
            // the first keeps the source indentation before its label.
            if (tag != null)
            {
                exceptionDetail = $@"Tag: {tag}{eol}
                    Exception: {exceptionToSend.GetType()}{eol}
                    Message: {exceptionToSend.Message}{eol}
                    Source: {exceptionToSend.Source}{eol}
                    Target site: {exceptionToSend.TargetSite}{eol}
                    Stack trace: {exceptionToSend.StackTrace}";
            }
            else
            {
                exceptionDetail = $@"Exception: {exceptionToSend.GetType()}{eol}
                    Message: {exceptionToSend.Message}{eol}
                    Source: {exceptionToSend.Source}{eol}
                    Target site: {exceptionToSend.TargetSite}{eol}
                    Stack trace: {exceptionToSend.StackTrace}";
            }

            var exceptionHit = new HitBuilders.ExceptionBuilder()
            .SetFatal(isFatal)
            .SetDescription(exceptionDetail)
            .Build();
            _tracker.Send(exceptionHit);
        }

        private void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                // The finalizer passes false, so it leaves the managed tracker alone, since that
                // object may already have been finalized.
                if (disposing)
                {
                    _tracker?.Dispose();
                    _tracker = null;
                }

                _disposed = true;
            }
        }

        ~Analytics()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup is already done, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
