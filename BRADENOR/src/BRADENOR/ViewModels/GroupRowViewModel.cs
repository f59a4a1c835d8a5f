namespace BRADENOR.ViewModels
{
    /// <summary>
    /// One row in the "Your Groups" Settings section. Immutable because every row is rebuilt
    /// whenever the group service reports that the groups changed.
    /// </summary>
    public class GroupRowViewModel
    {
        /// <summary>
        /// Initialises one "Your Groups" row. All values are carried as already-finished
        /// display strings so the XAML binds them directly rather than running converters.
        /// </summary>
        /// <param name="name">The group's name as reported by the API.</param>
        /// <param name="status">The row's status text, already localised.</param>
        public GroupRowViewModel(string name, string status)
        {
            // Rows are never edited after construction; any change in a group's name or status
            // replaces the whole row list.
            Name = name;
            Status = status;
        }
        public string Name { get; }
        public string Status { get; }
    }
}
