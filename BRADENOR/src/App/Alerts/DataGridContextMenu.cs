/*
 * Defines an attached ContextMenu property for DataGrid. Each time the property changes on a grid,
 * it hooks that grid's PointerReleased, so a right-button release opens the attached menu while
 * the grid has no items.
 */
using App.Localization2;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;

namespace App.Alerts;

public class DataGridContextMenu
{
    public static readonly AttachedProperty<ContextMenu> ContextMenuProperty =
        AvaloniaProperty.RegisterAttached<DataGrid, ContextMenu>(
            StringTable.ContextMenuPropertyName(), typeof(DataGridContextMenu), null, false, BindingMode.OneWay);

    static DataGridContextMenu()
    {
        ContextMenuProperty.Changed.AddClassHandler<DataGrid>((grid, _) => AttachEmptyGridHandler(grid));
    }

    public static ContextMenu GetContextMenu(DataGrid grid)
    {
        return grid.GetValue(ContextMenuProperty);
    }

    public static void SetContextMenu(DataGrid grid, ContextMenu menu)
    {
        grid.SetValue(ContextMenuProperty, menu);
    }

    private static void AttachEmptyGridHandler(DataGrid grid)
    {
        grid.PointerReleased += (_, e) =>
        {
            if (e.InitialPressMouseButton != MouseButton.Right)
                return;

            // An ItemsSource that is null or whose enumerator yields nothing counts as empty. A
            // grid with rows does not open the menu here.
            if (grid.ItemsSource == null || !grid.ItemsSource.GetEnumerator().MoveNext())
            {
                GetContextMenu(grid)?.Open(grid);
            }
        };
    }
}
