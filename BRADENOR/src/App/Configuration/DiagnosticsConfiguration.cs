/*
 * Gives NetSparkle a configuration whose installed version comes from StringTable.Bo() instead of
 * the assembly, set at construction and again on each Reload.
 */
using NetSparkleUpdater;
using NetSparkleUpdater.AssemblyAccessors;
using NetSparkleUpdater.Configurations;
using App.Localization2;

namespace App.Configuration;

internal class DiagnosticsConfiguration : NetSparkleUpdater.Configurations.Configuration
{
    public DiagnosticsConfiguration() : base(new AssemblyDiagnosticsAccessor(null))
    {
        InstalledVersion = StringTable.Bo();
    }

    public override void Reload()
    {
        InstalledVersion = StringTable.Bo();
    }
}
