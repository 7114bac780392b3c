/*
 * Adds to an Android support fragment a way to bind menu item ids to ICommand objects, used both
 * for the action-bar options menu and for context menus on list views. Subclasses call
 * SetOptionsMenu and RegisterCommandForMenuItem, and RegisterContextMenuForView for lists. The
 * framework callbacks then inflate the menus, enable each item from its command's CanExecute and
 * run Execute when the item is selected. Options and context menus share one id-to-command table,
 * and context menu commands receive the long-pressed adapter item as their parameter. A command's
 * CanExecuteChanged invalidates the options menu so enabled states are recomputed, and OnDestroy
 * detaches those handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MySites.Android.Services;
using MySites.Android.Utils;

namespace MySites.Android.Fragments
{
    public class BaseFragment : Fragment
    {
        /// <summary>
        /// Maps each view registered for a context menu to the menu resource inflated for it.
        /// </summary>
        private readonly Dictionary<View, int> _contextMenuViewsDictionary = new Dictionary<View, int>();
        private readonly Dictionary<int, ICommand> _optionsMenuCommandsDictionary = new Dictionary<int, ICommand>();
        /// <summary>
        /// Optional per-item functions that build a context menu item's title from the long-pressed
        /// adapter item.
        /// </summary>
        private readonly Dictionary<int, Func<object, string>> _menuItemTitleGenerators = new Dictionary<int, Func<object, string>>();
        /// <summary>
        /// Zero, the default, means this class inflates no options menu.
        /// </summary>
        private int _menuId;

        protected void SetOptionsMenu(int menuId)
        {
            _menuId = menuId;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (_menuId > 0)
            {
                // Existing items are removed first so the menu shows only this fragment's
                // resource.
                menu.Clear();
                inflater.Inflate(_menuId, menu);
            }
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);
            // Only items that have a registered command are touched; a null command or a false
            // CanExecute disables the item.
            foreach (var keyValuePair in _optionsMenuCommandsDictionary)
            {
                var menuItem = menu.FindItem(keyValuePair.Key);
                if (menuItem == null)
                {
                    continue;
                }
                var command = keyValuePair.Value;
                if (command != null && command.CanExecute(null))
                {
                    menuItem.SetEnabled(true);
                }
                else
                {
                    menuItem.SetEnabled(false);
                }
            }
        }

        protected void RegisterCommandForMenuItem(int menuItemId, ICommand commandToExecute,
            Func<object, string> menuItemTitleGenerator = null)
        {
            ICommand prevCommand;
            // The handler is detached from a command that is being replaced, so each id keeps at
            // most one subscription.
            if (_optionsMenuCommandsDictionary.TryGetValue(menuItemId, out prevCommand))
            {
                prevCommand.CanExecuteChanged -= CommandToExecuteOnCanExecuteChanged;
            }
            _optionsMenuCommandsDictionary[menuItemId] = commandToExecute;
            // A null generator leaves any generator registered earlier for this id in place.
            if (menuItemTitleGenerator != null)
            {
                _menuItemTitleGenerators[menuItemId] = menuItemTitleGenerator;
            }
            // commandToExecute must not be null, since this subscription would throw; later
            // changes to its CanExecute invalidate the options menu.
            commandToExecute.CanExecuteChanged += CommandToExecuteOnCanExecuteChanged;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;
            ICommand command;
            if (_optionsMenuCommandsDictionary.TryGetValue(itemId, out command))
            {
                // When the command can't run, the selection falls through to the base class
                // instead of being reported as handled.
                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                    return true;
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        protected void RegisterContextMenuForView(View view, int menuId)
        {
            _contextMenuViewsDictionary[view] = menuId;
            RegisterForContextMenu(view);
        }

        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            base.OnCreateContextMenu(menu, v, menuInfo);
            // Views not registered through RegisterContextMenuForView get only what the base class
            // adds.
            if (!_contextMenuViewsDictionary.ContainsKey(v))
            {
                return;
            }
            var menuId = _contextMenuViewsDictionary[v];

            var activity = Activity;
            if (activity == null)
            {
                return;
            }

            activity.MenuInflater.Inflate(menuId, menu);
            // Assumes the view is a ListView and the menu info carries the long-pressed row
            // position; the casts throw otherwise.
            var itemPosition = ((AdapterView.AdapterContextMenuInfo)menuInfo).Position;
            var clickedView = (ListView)v;
            // Null when the list has no adapter; this item is what commands and title generators
            // receive.
            var adapterItem = clickedView.Adapter?.GetItem(itemPosition).Cast<object>();

            for (int i = 0; i < menu.Size(); i++)
            {
                var menuItem = menu.GetItem(i);
                var itemId = menuItem.ItemId;
                if (_optionsMenuCommandsDictionary.ContainsKey(itemId))
                {
                    var command = _optionsMenuCommandsDictionary[itemId];
                    menuItem.SetEnabled(command.CanExecute(adapterItem));
                }
                else
                {
                    // Items without a registered command stay disabled in the context menu.
                    menuItem.SetEnabled(false);
                }
                if (_menuItemTitleGenerators.ContainsKey(itemId))
                {
                    menuItem.SetTitle(_menuItemTitleGenerators[itemId].Invoke(adapterItem));
                }
            }
        }

        public override bool OnContextItemSelected(IMenuItem item)
        {
            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            // The row's parent is expected to be the ListView; otherwise the selection is left to
            // the base class.
            var clickedView = info.TargetView.Parent as ListView;
            if (clickedView == null)
            {
                return base.OnContextItemSelected(item);
            }
            var itemId = item.ItemId;
            if (_optionsMenuCommandsDictionary.ContainsKey(itemId))
            {
                var command = _optionsMenuCommandsDictionary[itemId];
                var adapterItem = clickedView.Adapter?.GetItem(info.Position).Cast<object>();
                if (command.CanExecute(adapterItem))
                {
                    command.Execute(adapterItem);
                    return true;
                }
            }
            return base.OnContextItemSelected(item);
        }

        public override void OnDestroy()
        {
            // Unsubscribing before the base teardown stops command changes from invalidating this
            // fragment's menu; both tables are emptied as well.
            UnregisterCommands();
            base.OnDestroy();
        }

        private void UnregisterCommands()
        {
            foreach (var command in _optionsMenuCommandsDictionary.Where(command => command.Value != null))
            {
                command.Value.CanExecuteChanged -= CommandToExecuteOnCanExecuteChanged;
            }
            _optionsMenuCommandsDictionary.Clear();
            _menuItemTitleGenerators.Clear();
        }

        private void CommandToExecuteOnCanExecuteChanged(object sender, EventArgs eventArgs)
        {
            // Invalidating makes the activity rebuild the menu, which calls OnPrepareOptionsMenu
            // to recompute enabled states; nothing happens once the fragment has no activity.
            Activity?.SupportInvalidateOptionsMenu();
        }
    }
}
