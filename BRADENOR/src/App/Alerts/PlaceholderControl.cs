/*
 * Templated control with no members of its own; its template decides what it shows.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia;

namespace App.Alerts;

public class PlaceholderControl : TemplatedControl
{
}
