/*
 * Exposes group rows with flags for presence, unavailability and published groups, plus
 * key-loading progress, a status text and a LoadKeys trigger.
 */
using System.Collections.Generic;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface IGroupsViewModel
    {
        IReadOnlyList<GroupRowViewModel> Groups { get; }
        bool HasGroups { get; }

        bool GroupsUnavailable { get; }
        bool HasPublishedGroups { get; }

        bool AllKeysLoaded { get; }
        string KeysStatusText { get; }

        bool IsLoadingKeys { get; }
        void LoadKeys();
    }
}
