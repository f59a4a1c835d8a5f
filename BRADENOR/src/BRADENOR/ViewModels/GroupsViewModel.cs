using System;
using System.Collections.Generic;
using App.Configuration;
using App.Drives;
using App.Providers;
using Core;
using BRADENOR.ViewModels.Interfaces;
using ReactiveUI;

namespace BRADENOR.ViewModels
{
    /// <summary>
    /// Backs the Settings "Your Groups" section. Rows arrive as rebuilt, immutable
    /// <see cref="GroupRowViewModel"/> snapshots whenever the group service reports a change,
    /// and the keys status line tracks <see cref="AllKeysLoaded"/>/<see cref="IsLoadingKeys"/>.
    /// An empty list is surfaced through <see cref="HasGroups"/>.
    /// </summary>
    public class GroupsViewModel : ViewModelBase, IGroupsViewModel
    {
        private readonly IGroupService _groupService;
        private readonly IMessageBus _eventAggregator;

        private bool _groupsUnavailable;
        private IReadOnlyList<GroupRowViewModel> _groups = Array.Empty<GroupRowViewModel>();
        private bool _hasPublishedGroups;
        private bool _allKeysLoaded;
        private bool _isLoadingKeys;

        /// <summary>
        /// Initialises the "Your Groups" section and performs the initial group list build.
        /// Subscribes to group changes so later updates refresh the rows.
        /// </summary>
        /// <param name="groupService">Source of the signed-in user's groups and their key status.</param>
        /// <param name="eventAggregator">Source of the group change subscription that
        /// re-runs <see cref="Refresh"/>.</param>
        public GroupsViewModel(IGroupService groupService, IMessageBus eventAggregator)
        {
            _groupService = groupService;
            _eventAggregator = eventAggregator;

            eventAggregator.Subscribe<GroupsChanged>(OnGroupsChanged, null);

            Refresh();
        }

        /// <summary>
        /// The signed-in user's groups as immutable rows — see <see cref="GroupRowViewModel"/>.
        /// Each row's <c>Status</c> carries the group's public-key status; see
        /// <see cref="Status"/> for how it is derived.
        /// </summary>
        public IReadOnlyList<GroupRowViewModel> Groups
        {
            get => _groups;
            private set
            {
                this.RaiseAndSetIfChanged(ref _groups, value);
                // HasGroups is computed from _groups, so bindings only see a new value if the
                // change is raised here alongside Groups.
                this.RaisePropertyChanged(nameof(HasGroups));
            }
        }

        /// <summary>
        /// The keys status line, depending on whether every published group's key is loaded.
        /// </summary>
        public string KeysStatusText => _allKeysLoaded ? LocalizedStrings.KeysLoadedStatus() : LocalizedStrings.KeysNotLoadedStatus();

        /// <summary>True while <c>Groups</c> holds at least one group.</summary>
        public bool HasGroups => _groups.Count > 0;

        /// <summary>
        /// True when the group service reports the groups as unavailable.
        /// </summary>
        public bool GroupsUnavailable
        {
            get => _groupsUnavailable;
            private set => this.RaiseAndSetIfChanged(ref _groupsUnavailable, value);
        }

        /// <summary>True when at least one listed group has a published key.</summary>
        public bool HasPublishedGroups
        {
            get => _hasPublishedGroups;
            private set => this.RaiseAndSetIfChanged(ref _hasPublishedGroups, value);
        }

        /// <summary>
        /// True once every published group has its public key loaded.
        /// </summary>
        public bool AllKeysLoaded
        {
            get => _allKeysLoaded;
            private set
            {
                this.RaiseAndSetIfChanged(ref _allKeysLoaded, value);
                // KeysStatusText is derived from _allKeysLoaded and has no setter of its own, so
                // its change must be raised whenever AllKeysLoaded is set.
                this.RaisePropertyChanged(nameof(KeysStatusText));
            }
        }

        /// <summary>True while a Load Keys pass is in flight.</summary>
        public bool IsLoadingKeys
        {
            get => _isLoadingKeys;
            private set => this.RaiseAndSetIfChanged(ref _isLoadingKeys, value);
        }

        /// <summary>
        /// Asks the group service to load the published groups' public keys. When the load
        /// does not complete, a notice is published. Ignored while a load is already running.
        /// </summary>
        public async void LoadKeys()
        {
            // A second call while a load is running returns at once, so overlapping Load Keys
            // clicks start only one service call.
            if (IsLoadingKeys)
            {
                return;
            }

            IsLoadingKeys = true;
            bool complete;

            // The finally block clears the busy flag even when the service call throws, so the
            // section never stays stuck in its loading state.
            try
            {
                complete = await _groupService.LoadGroupPublicKeysAsync();
            }
            finally
            {
                IsLoadingKeys = false;
            }

            // The notice is published only after the busy flag is cleared and only when the
            // service reports an incomplete load; an exception skips it and escapes this async
            // void method.
            if (!complete)
            {
                _eventAggregator.Publish<LocalizedNotice>(new LocalizedNotice(LocalizedStrings.SomeKeysNotLoadedNotice()));
            }
        }

        /// <summary>
        /// Handler for the group change message. Marshals <see cref="Refresh"/> onto the UI thread
        /// via <c>Dispatcher.UIThread.Post</c>, since it touches bound view-model state.
        /// </summary>
        private void OnGroupsChanged(GroupsChanged groupsChangedEvent)
        {
            // The change message may arrive off the UI thread; Refresh is queued instead of run
            // inline, so rows update on a later dispatcher pass.
            Avalonia.Threading.Dispatcher.UIThread.Post(Refresh);
        }

        private void Refresh()
        {
            var rows = new List<GroupRowViewModel>();
            var anyPublished = false;
            // Starts true so that, with no published groups, the loop leaves it true; line 192
            // still reports not loaded in that case.
            var allLoaded = true;

            foreach (var group in _groupService.ListGroups())
            {
                var keyLoaded = _groupService.HasPublicKeyLoaded(group);
                // Only groups with a published key count towards the keys status, so unpublished
                // groups never block AllKeysLoaded.
                if (group.KeyPublished)
                {
                    anyPublished = true;
                    allLoaded &= keyLoaded;
                }
                rows.Add(new GroupRowViewModel(group.Name, Status(group, keyLoaded)));
            }

            // A fresh list is assigned on every refresh, so the reference always changes and
            // Groups and HasGroups are raised each time.
            Groups = rows;
            GroupsUnavailable = _groupService.AreGroupsUnavailable();
            HasPublishedGroups = anyPublished;
            // With no published groups this is false. For example, two published groups with one
            // key loaded give false, and both loaded give true.
            AllKeysLoaded = anyPublished && allLoaded;
        }

        // Maps a group to its row status: no published key, published but not loaded,
        // or published and loaded.
        private static string Status(Models.Group group, bool keyLoaded)
        {
            if (!group.KeyPublished)
            {
                return LocalizedStrings.GroupStatusPending();
            }

            return keyLoaded ? LocalizedStrings.GroupStatusKeyLoaded() : LocalizedStrings.GroupStatusKeyRegistered();
        }
    }
}
