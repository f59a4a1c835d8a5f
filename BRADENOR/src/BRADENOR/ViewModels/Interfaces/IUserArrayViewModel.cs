/*
 * Exposes user connection view models as an observable collection whose setter lets the whole
 * collection be replaced.
 */
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using DynamicData;
using System.Reactive.Subjects;
using System.Reactive.Linq;

namespace BRADENOR.ViewModels.Interfaces
{
    public interface IUserArrayViewModel
    {
        ObservableCollection<UserConnectionViewModel> UserConnections { get; set; }
    }
}
