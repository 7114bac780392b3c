/*
 * Binds a list of sites to rows that each show a name, a delete button and a settings button, and
 * lets the user reorder rows by dragging through IDraggableListAdapter. Each row's holder
 * publishes button clicks as site ids. The adapter subscribes on the current synchronization
 * context, finds the site by id and runs the delete or settings command, and neither command can
 * run while the model is loading. Delete asks for confirmation, removes the site through the model
 * and pops the back stack once the list is empty. During a drag, SwapItems exchanges two items and
 * moves MobileCellPosition, and GetView hides the row at that position.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MySites.Android.CustomControls;
using MySites.Core.Entities;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using MySites.Android.Utils;
using MySites.Android.ViewModels;
using System.Reactive;
using MySites.Android.Fragments;

namespace MySites.Android.Fragments
{
    public class DraggableListViewAdapter : BaseListViewAdapter<SiteModel, DraggableListViewAdapter.ViewHolder>, IDraggableListAdapter
    {
        /// <summary>
        /// Position of the row being dragged; int.MinValue matches no position, so no row is
        /// hidden.
        /// </summary>
        public int MobileCellPosition { get; set; } = int.MinValue;
        private readonly SitesListModel _model;
        private DelegateCommand _deleteSiteCommand;
        private DelegateCommand _siteSettingsCommand;
        private string _deleteMsgQuestion;

        /// <summary>
        /// Only this constructor sets the model, the delete prompt text and the two commands.
        /// </summary>
        public DraggableListViewAdapter(Context context, SitesListModel model, int itemLayoutId, ListView listView) : base(context, model.Items, itemLayoutId, listView)
        {
            _model = model;
            _deleteMsgQuestion = context.Resources.GetString(Resource.String.question_delete);
            _deleteSiteCommand = new DelegateCommand(
                                async param =>
                                {
                                    var site = (param as SiteModel);
                                    // The site's host name is passed as the first format argument
                                    // of the prompt resource.
                                    var answer = await new QuestionDialog(Context, string.Format(_deleteMsgQuestion, site.Site.HostName)).ShowAsync();
                                    if (answer == DialogResult.Yes)
                                    {
                                        await _model.RemoveSite(site);
                                        // The count is checked after removal, so deleting the last
                                        // site pops the hosting activity's fragment back stack.
                                        if (Count == 0)
                                        {
                                            ((BaseActivity)context).SupportFragmentManager.PopBackStack();
                                        }
                                    }
                                },
                                param => !_model.IsLoading);

            _siteSettingsCommand = new DelegateCommand(siteModel => ((BaseActivity)Context).NavigateTo<SiteEntity>(typeof(Views.SiteSettingsView),((SiteModel)siteModel).Site), param => !_model.IsLoading);
        }

        #region BaseListViewAdapter overrides

        public DraggableListViewAdapter(Context context, System.Collections.ObjectModel.ObservableCollection<SiteModel> items, int itemLayoutId, ListView listView) : base(context, items, itemLayoutId, listView)
        {
        }

        public override long GetItemId(int position)
        {
            // The id is the position, so it belongs to the slot rather than the site when items
            // are swapped.
            return position;
        }

        public override void UpdateViewHolder(SiteModel item, ViewHolder viewHolder)
        {
            // The holder records the id of the site it currently shows, so a click reports the
            // site now bound to a recycled row.
            viewHolder.ItemId = item.Site.Id;
            viewHolder.SetSiteDisplayName(item.Site.DisplayName);
        }

        protected override ViewHolder GenerateHolder(View view)
        {
            var holder = new ViewHolder(view);
            // The site is looked up by id in the current items when the click arrives, so a site
            // removed in the meantime is ignored; the command runs on the synchronization context
            // captured when the holder was created.
            holder.RemoveSiteClick.ObserveOn(SynchronizationContext.Current).Subscribe(siteId =>
            {
                var site = _items.FirstOrDefault(x => x.Site.Id == siteId);
                if (site != null && _deleteSiteCommand.CanExecute(null))
                {
                    _deleteSiteCommand.Execute(site);
                }
            });
            holder.SiteSettingsClick.ObserveOn(SynchronizationContext.Current).Subscribe(siteId =>
            {
                var site = _items.FirstOrDefault(x => x.Site.Id == siteId);
                if (site != null && _siteSettingsCommand.CanExecute(null))
                {
                    _siteSettingsCommand.Execute(site);
                }
            });
            return holder;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            // The dragged item's slot is drawn invisible to leave a gap, and the translation is
            // reset so a recycled row keeps no drag offset; row views must be TranslatableView.
            view.Visibility = (MobileCellPosition == position) ? ViewStates.Invisible : ViewStates.Visible;
            ((TranslatableView)view).YTranslation = 0;
            return view;
        }

        #endregion

        #region IDraggableListAdapter methods
        /// <summary>
        /// Dragging row 2 onto row 3 calls SwapItems(2, 3): the two items swap, MobileCellPosition
        /// becomes 3 so the hidden gap follows the dragged item, and the list redraws.
        /// </summary>
        public void SwapItems(int indexOne, int indexTwo)
        {
            var item = _items[indexOne];
            _items[indexOne] = _items[indexTwo];
            _items[indexTwo] = item;
            MobileCellPosition = indexTwo;
            this.NotifyDataSetChanged();
        }
        #endregion

        #region Internal classes
        public class ViewHolder : ListItemViewHolder
        {
            private readonly TextView _siteDisplayNameControl;
            /// <summary>
            /// The subjects turn button clicks into streams, and only their observable side is
            /// exposed.
            /// </summary>
            private readonly Subject<int> _removeSiteClickSubject = new Subject<int>();
            private readonly Subject<int> _siteSettingsClickSubject = new Subject<int>();

            public IObservable<int> RemoveSiteClick => _removeSiteClickSubject.AsObservable();
            public IObservable<int> SiteSettingsClick => _siteSettingsClickSubject.AsObservable();

            public int ItemId { get; set; }

            public ViewHolder(View view) : base(view)
            {
                var deleteSiteButton = view.FindViewById<ImageView>(Resource.Id.deleteSiteButton);
                var siteSettingsButton = view.FindViewById<ImageView>(Resource.Id.siteSettingsButton);


                _siteDisplayNameControl = view.FindViewById<TextView>(Resource.Id.siteDisplayName);

                // The button's boolean Tag marks that a click listener is already attached, so a
                // second holder built on the same view does not attach another one.
                if (!(bool) deleteSiteButton.Tag)
                {
                    deleteSiteButton.SetOnClickListener(
                        new OnClickListener(v => _removeSiteClickSubject.OnNext(ItemId)));
                    deleteSiteButton.Tag = true;
                }

                if (!(bool) siteSettingsButton.Tag)
                {
                    siteSettingsButton.SetOnClickListener(
                        new OnClickListener(v => _siteSettingsClickSubject.OnNext(ItemId)));
                    siteSettingsButton.Tag = true;
                }
            }

            public void SetSiteDisplayName(string displayName)
            {
                // A layout without the name view skips setting the text.
                if (_siteDisplayNameControl != null)
                {
                    _siteDisplayNameControl.Text = displayName;
                }
            }
        }
        #endregion
    }
}
